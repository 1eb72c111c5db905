namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// PPE sizes sent when the crew member edits them.
    /// </summary>
    public class PPEUpdateRequest
    {
        public int BoilerSuitSize { get; set; }

        public int ShoeSize { get; set; }
    }
}
