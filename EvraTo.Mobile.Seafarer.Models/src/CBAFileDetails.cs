namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// The collective bargaining agreement document of an assignment.
    /// </summary>
    public class CBAFileDetails
    {
        public string ETT_ID { get; set; }

        public string ETT_FILENAME { get; set; }
    }
}
