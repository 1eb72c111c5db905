using Prism.Mvvm;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// Document details response.
    /// </summary>
    public class DocumentDetailsResponse : BindableBase
    {
        /// <summary>
        /// Every public property raises change notification through SetProperty, and only when the
        /// value actually changes.
        /// </summary>
        private string _id;
        private string _name;
        private bool _docRequiresIssuedBy;
        private bool _docRequiresPlace;
        private bool _docRequiresExpiry;
        public bool? _docValidationCheckExpiry;
        private bool _docRequiresIssueDates;
        private bool _docRequiresCountry;
        private string _docGuidelines;
        private int _docMaxImage;
        /// <summary>
        /// Nullable fields let "not sent" stay distinct from false or 0.
        /// </summary>
        private int? _docRequiresNumber;
        private bool? _docNumberCheck;
        private bool _isGlobal;
        private string _countryId;
        private bool _isAbbyySupported;
        private string _documentStatus;
        public bool _docRequiresScan;
        public bool _hasCMSGuidance;

        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        public string Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }
        /// <summary>
        /// Gets or sets the doc requires issued by.
        /// </summary>
        /// <value>The doc requires issued by.</value>
        public bool DocRequiresIssuedBy
        {
            get { return _docRequiresIssuedBy; }
            set { SetProperty(ref _docRequiresIssuedBy, value); }
        }
        /// <summary>
        /// Gets or sets the doc requires place.
        /// </summary>
        /// <value>The doc requires place.</value>
        public bool DocRequiresPlace
        {
            get { return _docRequiresPlace; }
            set { SetProperty(ref _docRequiresPlace, value); }
        }
        /// <summary>
        /// Gets or sets the doc requires expiry.
        /// </summary>
        /// <value>The doc requires expiry.</value>
        public bool DocRequiresExpiry
        {
            get { return _docRequiresExpiry; }
            set { SetProperty(ref _docRequiresExpiry, value); }
        }
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="T:EvraTo.Mobile.Seafarer.Models.DocumentDetailsResponse"/> doc validation check expiry.
        /// </summary>
        /// <value><c>true</c> if doc validation check expiry; otherwise, <c>false</c>.</value>
        public bool? DocValidationCheckExpiry
        {
            // Null here means the reply gave no expiry check setting, which is different from
            // false.
            get { return _docValidationCheckExpiry; }
            set { SetProperty(ref _docValidationCheckExpiry, value); }
        }
        /// <summary>
        /// Gets or sets the doc requires issue dates.
        /// </summary>
        /// <value>The doc requires issue dates.</value>
        public bool DocRequiresIssueDates
        {
            get { return _docRequiresIssueDates; }
            set { SetProperty(ref _docRequiresIssueDates, value); }
        }
        /// <summary>
        /// Gets or sets the doc requires country.
        /// </summary>
        /// <value>The doc requires country.</value>
        public bool DocRequiresCountry
        {
            get { return _docRequiresCountry; }
            set { SetProperty(ref _docRequiresCountry, value); }
        }
        /// <summary>
        /// Gets or sets the doc guidelines.
        /// </summary>
        /// <value>The doc guidelines.</value>
        public string DocGuidelines
        {
            get { return _docGuidelines; }
            set { SetProperty(ref _docGuidelines, value); }
        }
        /// <summary>
        /// Gets or sets the doc max image.
        /// </summary>
        /// <value>The doc max image.</value>
        public int DocMaxImage
        {
            // This is a non-nullable int, so when the reply omits it, it reads as 0.
            get { return _docMaxImage; }
            set { SetProperty(ref _docMaxImage, value); }
        }
        /// <summary>
        /// Gets or sets the doc requires number.
        /// </summary>
        /// <value>The doc requires number.</value>
        public int? DocRequiresNumber
        {
            // This is a nullable int, unlike the bool flags beside it, so null means no value was
            // given.
            get { return _docRequiresNumber; }
            set { SetProperty(ref _docRequiresNumber, value); }
        }
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="T:EvraTo.Mobile.Seafarer.Models.DocumentDetailsResponse"/> doc number check.
        /// </summary>
        /// <value><c>true</c> if doc number check; otherwise, <c>false</c>.</value>
        public bool? DocNumberCheck
        {
            // Null means no number check setting was given, which is different from false.
            get { return _docNumberCheck; }
            set { SetProperty(ref _docNumberCheck, value); }
        }
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="T:EvraTo.Mobile.Seafarer.Models.DocumentDetailsResponse"/> is global.
        /// </summary>
        /// <value><c>true</c> if is global; otherwise, <c>false</c>.</value>
        public bool IsGlobal
        {
            get { return _isGlobal; }
            set { SetProperty(ref _isGlobal, value); }
        }
        /// <summary>
        /// Gets or sets the country identifier.
        /// </summary>
        /// <value>The country identifier.</value>
        public string CountryId
        {
            get { return _countryId; }
            set { SetProperty(ref _countryId, value); }
        }
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="T:EvraTo.Mobile.Seafarer.Models.DocumentDetailsResponse"/> is abbyy supported.
        /// </summary>
        /// <value><c>true</c> if is abbyy supported; otherwise, <c>false</c>.</value>
        public bool IsAbbyySupported
        {
            get { return _isAbbyySupported; }
            set { SetProperty(ref _isAbbyySupported, value); }
        }
        /// <summary>
        /// Gets or sets the document status.
        /// </summary>
        /// <value>The document status.</value>
        public string DocumentStatus
        {
            // The status is plain text as received; no set of allowed values is enforced here.
            get { return _documentStatus; }
            set { SetProperty(ref _documentStatus, value); }
        }
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="T:EvraTo.Mobile.Seafarer.Models.DocumentDetailsResponse"/>
        /// doc requires scan.
        /// </summary>
        /// <value><c>true</c> if doc requires scan; otherwise, <c>false</c>.</value>
        public bool DocRequiresScan
        {
            get { return _docRequiresScan; }
            set { SetProperty(ref _docRequiresScan, value); }
        }
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="T:EvraTo.Mobile.Seafarer.Models.DocumentDetailsResponse"/>
        /// has CMS guidance.
        /// </summary>
        /// <value><c>true</c> if has CMS guidance; otherwise, <c>false</c>.</value>
        public bool HasCMSGuidance
        {
            get { return _hasCMSGuidance; }
            set { SetProperty(ref _hasCMSGuidance, value); }
        }
    }
}
