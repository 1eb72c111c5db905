// Stand-in for Android.App notification channels and the system services of Mono.Android.
using System.Collections.Generic;

namespace Android.App
{
    public enum NotificationImportance
    {
        None = 0,
        Min = 1,
        Low = 2,
        Default = 3,
        High = 4,
        Max = 5,
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; }

        public string Name { get; }

        public NotificationImportance Importance { get; }

        public string Description { get; set; }

        public bool LightsEnabled { get; private set; }

        public bool VibrationEnabled { get; private set; }

        public void EnableLights(bool lights) => LightsEnabled = lights;

        public void EnableVibration(bool vibration) => VibrationEnabled = vibration;
    }

    public class NotificationManager : Java.Lang.Object
    {
        private readonly Dictionary<string, NotificationChannel> _channels = new Dictionary<string, NotificationChannel>();

        /// <summary>
        /// Adds the channel; a channel whose id exists already is kept as it is.
        /// </summary>
        public void CreateNotificationChannel(NotificationChannel channel)
        {
            // An id that is already present leaves the kept channel wholly unchanged here, whereas
            // Android updates that channel's name and description from the new one.
            if (!_channels.ContainsKey(channel.Id))
                _channels[channel.Id] = channel;
        }

        public NotificationChannel GetNotificationChannel(string channelId) => _channels.TryGetValue(channelId, out var channel) ? channel : null;
    }

    internal static class SystemServices
    {
        private static readonly NotificationManager Notifications = new NotificationManager();
        private static readonly Android.Views.WindowManager Window = new Android.Views.WindowManager();
        private static readonly Android.Hardware.Fingerprints.FingerprintManager Fingerprint = new Android.Hardware.Fingerprints.FingerprintManager();
        private static readonly Android.Content.ClipboardManager Clipboard = new Android.Content.ClipboardManager();

        public static Java.Lang.Object Get(string name)
        {
            switch (name)
            {
                case Android.Content.Context.NotificationService:
                    return Notifications;
                case Android.Content.Context.WindowService:
                    return Window;
                case Android.Content.Context.FingerprintService:
                    return Fingerprint;
                case Android.Content.Context.ClipboardService:
                    return Clipboard;
                default:
                    return null;
            }
        }
    }
}
