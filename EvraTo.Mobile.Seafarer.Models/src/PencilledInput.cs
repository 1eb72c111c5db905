namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// Status filter of the pencilled assignment list, sent in the POST body.
    /// </summary>
    public class PencilledInput
    {
        public string status { get; set; }
    }
}
