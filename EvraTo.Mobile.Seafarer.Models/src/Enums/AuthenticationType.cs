namespace EvraTo.Mobile.Seafarer.Models.Enums
{
    public enum AuthenticationType
    {
        /// <summary>
        /// Implicit values are Face 0, Finger 1 and None 2, so inserting a member shifts them.
        /// </summary>
        Face,
        Finger,
        None,

        /// <summary>
        /// The name the Android biometric service reports a fingerprint check under.
        /// </summary>
        TouchId = Finger
    }
}
