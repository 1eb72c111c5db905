namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// A contract document of an assignment, downloaded by its file name.
    /// </summary>
    public class ContractFileDetail
    {
        public string ETT_ID { get; set; }

        public string ETT_DESC { get; set; }

        public string ETT_FILENAME { get; set; }
    }
}
