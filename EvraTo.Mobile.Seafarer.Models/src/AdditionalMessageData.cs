namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// Extra data attached to a message; Data holds JSON whose shape depends on Type.
    /// </summary>
    public class AdditionalMessageData
    {
        public int Type { get; set; }

        public object Data { get; set; }
    }
}
