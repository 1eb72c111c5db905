namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// Registers (or unregisters) this app installation for push messages.
    /// </summary>
    public class RegisterPushNotificationRequest
    {
        public string ACU_ClientId { get; set; }

        public string ACU_Email { get; set; }

        public string SFR_DeviceOS { get; set; }

        public string SFR_InstallationID { get; set; }

        public bool SFR_IsUserLoggedIn { get; set; }
    }
}
