/*
 * Reports whether a biometric check succeeded, with an error message for a failed check.
 */
namespace EvraTo.Mobile.Seafarer.Utility
{
    public class BiometricResult
    {
        public bool Authenticated { get; set; }
        public string ErrorMessage { get; set; }
        public BiometricResult()
        {
        }

    }
}
