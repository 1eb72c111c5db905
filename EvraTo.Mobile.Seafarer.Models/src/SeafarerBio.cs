/*
 * A large aggregate of one seafarer's data. It holds identity and status scalars plus nested
 * objects and lists for assignments, documents, tasks, availability, travel, menu entries and
 * profile. Scalars are plain auto-properties with no change event. Every nested object and list
 * goes through Prism's SetProperty, so a bound view refreshes when one is replaced. Because the
 * lists are List<T>, adding or removing items inside them raises nothing.
 */
using Prism.Mvvm;
using System;
using System.Collections.Generic;

namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// SQLITE + REST : Aggregation summary of the the seafarer data.
    /// This is backed up locally as LoginBio and is used heavily throughout the app.
    /// This object is quite large as it contains lots things such as the crews basic details
    /// their most recent assignment, documents summary etc.
    /// </summary>
    public class SeafarerBio : BindableBase
    {
        /// <summary>
        /// The prefixed names, such as CRW_ID and STS_Onboard, are kept as they stand because other
        /// code may bind or map by these exact names.
        /// </summary>
        public string CRW_ID { get; set; }
        public string CRW_ForeName { get; set; }
        public string STS_Desc { get; set; }
        public string STS_FriendlyName { get; set; }
        /// <summary>
        /// STS_Onboard is an int, not a bool. This class attaches no meaning to its values.
        /// </summary>
        public int STS_Onboard { get; set; }
        public int AttachmentCount { get; set; }
        public bool ShowAvailibitity { get; set; }

        /// <summary>
        /// Replacing CurrentAssignment raises PropertyChanged. Changing members of the existing
        /// Assignment object does not raise it here.
        /// </summary>
        Assignment _currentAssignment;
        public Assignment CurrentAssignment
        {
            get => _currentAssignment;
            set => SetProperty(ref _currentAssignment, value);
        }

        AcceptedNextAssignment _nextAssignment;
        public AcceptedNextAssignment NextAssignment
        {
            get => _nextAssignment;
            set => SetProperty(ref _nextAssignment, value);
        }

        DocumentSummary _documentSummary;
        public DocumentSummary DocumentSummary
        {
            get => _documentSummary;
            set
            {
                SetProperty(ref _documentSummary, value);
            }
        }


        /// <summary>
        /// The backing field name differs in case from the property. SetProperty takes the name
        /// from the property, so change events report NANSummaryList.
        /// </summary>
        List<PencilledAssignments> _nANSummaryList;
        public List<PencilledAssignments> NANSummaryList
        {
            get => _nANSummaryList;
            set => SetProperty(ref _nANSummaryList, value);
        }

        List<TaskSummary> _taskSummary;
        public List<TaskSummary> TaskSummary
        {
            get => _taskSummary;
            set => SetProperty(ref _taskSummary, value);
        }

        CrewAvailabilityNotification _availabilityResponse;
        public CrewAvailabilityNotification AvailabilityResponse
        {
            get => _availabilityResponse;
            set => SetProperty(ref _availabilityResponse, value);
        }
        public string PCN { get; set; }
        public string CRW_SurName { get; set; }

        /// <summary>
        /// Only assigning a new list notifies. Editing the existing list in place leaves bound
        /// views stale.
        /// </summary>
        List<TravelResponse> _travelMainList;
        public List<TravelResponse> TravelMainList
        {
            get => _travelMainList;
            set => SetProperty(ref _travelMainList, value);
        }

        /// <summary>
        /// An opaque string this class only stores. Nothing here reads or compares it.
        /// </summary>
        public string DocumentListCacheToken { get; set; }

        public int NotificationUnreadCount { get; set; }

        /// <summary>
        /// Nullable, so a seafarer with no availability date holds null rather than a default
        /// DateTime.
        /// </summary>
        public DateTime? AvailabilityDate { get; set; }

        public string Nationality { get; set; }
        public string NationalityId { get; set; }

        /// <summary>
        /// The field name drops the List suffix, but change events report CrewDynamicMenuList
        /// because SetProperty uses the calling property's name.
        /// </summary>
        List<LookupDto> _crewDynamicMenu;
        public List<LookupDto> CrewDynamicMenuList
        {
            get => _crewDynamicMenu;
            set => SetProperty(ref _crewDynamicMenu, value);
        }

        CrewProfile _crewProfile;
        public CrewProfile CrewProfile
        {
            get => _crewProfile;
            set => SetProperty(ref _crewProfile, value);
        }

    }
}
