namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// One named value in a message's additional data, for example the policy access code and its
    /// due date.
    /// </summary>
    public class Paramater
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }
}
