/*
 * Carries the texts and options for a biometric prompt, and the constructor sets only the title
 * and the reason.
 */
namespace EvraTo.Mobile.Seafarer.Utility
{
    public class BiometricRequestConfiguration
    {
        public string CancelTitle { get; set; }
        public string Reason { get; set; }
        public bool AllowAlternativeAuthentication { get; set; }
        public string Title { get; set; }
        public string FallbackTitle { get; set; }

        public BiometricRequestConfiguration(string title, string message)
        {
            // A null, empty or whitespace title falls back to "Sign In", while the message is kept
            // as given, even when it is null.
            Title = title.IsNotNullOrWhiteSpace() ? title : "Sign In";
            Reason = message;
        }
    }
}
