namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// The password rule of the client: a regular expression and its description for the user.
    /// </summary>
    public class PasswordRegExResponse
    {
        public string RegEx { get; set; }

        public string Description { get; set; }
    }
}
