using SQLite;

namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// An in-app message shown on the home page, kept locally so it is shown once.
    /// </summary>
    [Table("mobileappmessageresponse")]
    public class MobileAppMessageResponse
    {
        [PrimaryKey]
        public string MessageGuid { get; set; }

        public string Title { get; set; }

        public string Message { get; set; }

        public bool IsRead { get; set; }
    }
}
