/*
 * Holds one accepted assignment for binding in a Prism view: vessel, dates, rank, contract, policy
 * and guidance data. Properties with a private backing field go through BindableBase.SetProperty,
 * which stores the value and raises PropertyChanged only when it differs from the old one. The
 * many auto-properties raise no notice, so a bound view sees changes to them only when it reads
 * them again. Loc and IsEmbark are computed on every read from other properties and raise no
 * notice of their own.
 */
using System;
using System.Collections.Generic;
using Prism.Mvvm;
using Newtonsoft.Json;

namespace EvraTo.Mobile.Seafarer.Models
{
    public class AcceptedNextAssignment : BindableBase
    {
        /// <summary>
        /// Backing fields for the notifying properties; assign through the properties, because
        /// writing a field directly skips PropertyChanged.
        /// </summary>
        private DateTime? _startDate;
        private DateTime? _endDate;
        private string _vesselName;
        private string _vesId;
        private string _vesselType;
        private string _rankDescription;
        private DateTime? _acceptedDate;
        private string _additionalInfo;
        private string _clientName;
        private int _startIn;
        private string _lineUpCommment;
        /// <summary>
        /// Backs ShowAttachmentCount; the count itself, AttachmentCount, is a plain auto-property
        /// with no change notice.
        /// </summary>
        private bool showAttachmentCount;
        private List<ContractFileDetail> _contractList;
        private int _contractCount;
        private string _sVL_JobCode;
        private string _sVL_CostCentre;
        private string _contractDuration;
        private List<Policy> _policies;
        private MobilisationGuidance _mobilisationGuidance;
        private bool? _showCBA;
        private CBAFileDetails _cba;
        private bool _isRunwayAvailable;

        public DateTime? StartDate
        {
            get
            {
                return _startDate;
            }

            set
            {
                // SetProperty compares with the default equality comparer, so assigning the same
                // date again raises nothing.
                SetProperty(ref _startDate, value);
            }
        }
        public DateTime? EndDate
        {
            get
            {
                return _endDate;
            }

            set
            {
                SetProperty(ref _endDate, value);
            }
        }
        public string VesselName
        {
            get
            {
                return _vesselName;
            }

            set
            {
                SetProperty(ref _vesselName, value);
            }
        }
        public string VesId
        {
            get
            {
                return _vesId;
            }

            set
            {
                SetProperty(ref _vesId, value);
            }
        }
        public string VesselType
        {
            get
            {
                return _vesselType;
            }

            set
            {
                SetProperty(ref _vesselType, value);
            }
        }
        public string RankDescription
        {
            get
            {
                return _rankDescription;
            }

            set
            {
                SetProperty(ref _rankDescription, value);
            }
        }
        /// <summary>
        /// From here through CompanyTelephone the values are auto-properties and raise no
        /// PropertyChanged when set.
        /// </summary>
        public string AssignedStatusId { get; set; }
        /// <summary>
        /// Read by IsEmbark; setting it does not notify a view bound to IsEmbark.
        /// </summary>
        public string AssignedStatusDescripton { get; set; }
        public string EmbarkationPortId { get; set; }
        public string EmbarkationPortName { get; set; }
        public string AgentName { get; set; }
        public string AgentEmail { get; set; }
        public string AgentAddress { get; set; }
        public string CompanyTelephone { get; set; }

        public DateTime? AcceptedDate
        {
            get
            {
                return _acceptedDate;
            }

            set
            {
                SetProperty(ref _acceptedDate, value);
            }
        }

        public string SetId { get; set; }

        public string AdditionalInfo
        {
            get
            {
                return _additionalInfo;
            }

            set
            {
                SetProperty(ref _additionalInfo, value);
            }
        }
        public string ClientName
        {
            get
            {
                return _clientName;
            }

            set
            {
                SetProperty(ref _clientName, value);
            }
        }

        /// <summary>
        /// Stored as given; nothing in this class derives it from StartDate.
        /// </summary>
        public int StartIn
        {
            get
            {
                return _startIn;
            }

            set
            {
                SetProperty(ref _startIn, value);
            }
        }

        public string LineUpComment
        {
            get
            {
                return _lineUpCommment;
            }

            set
            {
                SetProperty(ref _lineUpCommment, value);
            }
        }

        /// <summary>
        /// Inclusive day count: whole days from StartDate to EndDate plus one. Example: a start on
        /// the 1st at 08:00 and an end on the 10th at 08:00 give 9 days, so Loc is 10.
        /// TimeSpan.Days drops partial days, so 08:00 to 07:00 the next day gives 0 + 1 = 1, and an
        /// end three days before the start gives -2. If either date is null, the lifted subtraction
        /// yields null and Loc is null.
        /// </summary>
        public int? Loc
        {
            get
            {
                var duration = EndDate - StartDate;
                return duration ?.Days + 1;
            }
        }
        public bool IsEmbark
        {
            get
            {
                // Exact, case-sensitive match on two strings; "approved", null or any other text
                // gives false.
                return AssignedStatusDescripton == "Approved" || AssignedStatusDescripton == "Ready";
            }
        }
        public int AttachmentCount { get; set; }
        public bool ShowAttachmentCount
        {
            get => showAttachmentCount;
            set => SetProperty(ref showAttachmentCount, value);
        }

        /// <summary>
        /// SetProperty compares list references, so adding items to the current list raises
        /// nothing; assign a new list to notify. ContractCount is set separately and is not derived
        /// from this list.
        /// </summary>
        public List<ContractFileDetail> ContractList
        {
            get
            {
                return _contractList;
            }

            set
            {
                SetProperty(ref _contractList, value);
            }
        }
        public int ContractCount
        {
            get
            {
                return _contractCount;
            }

            set
            {
                SetProperty(ref _contractCount, value);
            }
        }

        public string SVL_JobCode
        {
            get
            {
                return _sVL_JobCode;
            }

            set
            {
                SetProperty(ref _sVL_JobCode, value);
            }
        }

        public string SVL_CostCentre
        {
            get
            {
                return _sVL_CostCentre;
            }

            set
            {
                SetProperty(ref _sVL_CostCentre, value);
            }
        }

        public string ContractDuration
        {
            get
            {
                return _contractDuration;
            }

            set
            {
                SetProperty(ref _contractDuration, value);
            }
        }

        public List<Policy> Policies
        {
            get
            {
                return _policies;
            }

            set
            {
                SetProperty(ref _policies, value);
            }
        }

        /// <summary>
        /// Like ContractList, this notifies only when a new reference is assigned, not when the
        /// object's contents change.
        /// </summary>
        public MobilisationGuidance MobilisationGuidance
        {
            get
            {
                return _mobilisationGuidance;
            }

            set
            {
                SetProperty(ref _mobilisationGuidance, value);
            }
        }
        /// <summary>
        /// Left null until set; code that needs a plain bool has to decide how to treat null.
        /// </summary>
        public bool? ShowCBA
        {
            get
            {
                return _showCBA;
            }

            set
            {
                SetProperty(ref _showCBA, value);
            }
        }

        public CBAFileDetails CBA
        {
            get
            {
                return _cba;
            }

            set
            {
                SetProperty(ref _cba, value);
            }
        }

        public bool IsRunwayAvailable
        {
            get
            {
                return _isRunwayAvailable;
            }

            set
            {
                SetProperty(ref _isRunwayAvailable, value);
            }
        }

        /// <summary>
        /// The remaining values are plain auto-properties. Some repeat notifying ones under other
        /// names, such as AcceptedDateUTC beside AcceptedDate and VesselId beside VesId; nothing in
        /// this class keeps these pairs in step.
        /// </summary>
        public string LetterOfGuaranteeId { get; set; }
        /// <summary>
        /// Non-nullable DateTime values here are DateTime.MinValue when never set, unlike the
        /// nullable StartDate and EndDate.
        /// </summary>
        public DateTime AcceptedDateUTC { get; set; }
        public string ResponseStatus { get; set; }
        public string STS_FriendlyName { get; set; }
        public string RejectReasonDescription { get; set; }
        public string RejectReasonId { get; set; }
        public string AssignmentNotificationId { get; set; }
        public string AssignmentNotificationNotes { get; set; }
        public DateTime ServiceEndDate { get; set; }
        public string VesselId { get; set; }
        public string ServiceId { get; set; }
        public string ContractLengthUnit { get; set; }
        public int ContractLength { get; set; }
        public string ServiceRankDescription { get; set; }
        public string ServiceRankId { get; set; }
        public string VesselClient { get; set; }
        public string VesselRegOwner { get; set; }
        public string ApiClientUserId { get; set; }
        public DateTime PreferedOnboard { get; set; }
        public DateTime AvailableFrom { get; set; }
        public string NationalityDescription { get; set; }
        public string NationalityId { get; set; }
        public string CrewId { get; set; }
        public string UpdatedBy { get; set; }
        public DateTime UpdatedOn { get; set; }
        public string CrewRankShortCode { get; set; }
        public DateTime JoiningDate { get; set; }
        public DateTime LOIExpiryDate { get; set; }
        public DateTime ResponseDate { get; set; }
        public string ResponseStatusId { get; set; }
        public string LastName { get; set; }
        public string MiddleName { get; set; }
        public string FirstName { get; set; }
        public int NANExpiryDays { get; set; }
        public string ContractRate { get; set; }
        public string EmergencyContact { get; set; }
        public string EmergencyPerson { get; set; }
        public string LineupId { get; set; }
        public DateTime EstimatedDepartureDateTime { get; set; }
        public DateTime CallDateTime { get; set; }
        public String VES_IMOnumber { get; set; }

        /// <summary>
        /// All fields start at their defaults: references are null, StartIn is 0 and
        /// IsRunwayAvailable is false, so a new instance has Loc null and IsEmbark false.
        /// </summary>
        public AcceptedNextAssignment()
        {

        }
    }
}
