// Stand-in for the Azure Notification Hubs Android SDK (push hub): the installation is kept on the device
// only, as the hub can't be reached; a push message comes in from the launcher ("push ...") or a test
// (NotificationHub.Receive) and goes to the app's listener on the main thread.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace WindowsAzure.Messaging.NotificationHubs
{
    public interface INotificationMessage
    {
        string Title { get; }

        string Body { get; }

        IDictionary<string, string> Data { get; }
    }

    public interface INotificationListener : IJavaObject
    {
        void OnPushNotificationReceived(Context context, INotificationMessage message);
    }

    public static class NotificationHub
    {
        private static readonly HashSet<string> TagSet = new HashSet<string>();
        private static INotificationListener _listener;

        public static bool IsStarted { get; private set; }

        public static string HubName { get; private set; }

        public static string InstallationId { get; private set; }

        public static string PushChannel { get; private set; }

        public static bool IsEnabled { get; private set; } = true;

        public static IEnumerable<string> Tags
        {
            get
            {
                lock (TagSet)
                    return new List<string>(TagSet);
            }
        }

        /// <summary>
        /// Registers the device's installation (its id and push channel) with the hub. The hub is never
        /// reached, so its connection string (a secret the app is built with) is not checked.
        /// </summary>
        public static void Start(Android.App.Application application, string hubName, string connectionString)
        {
            if (string.IsNullOrEmpty(hubName))
                throw new ArgumentException("A hub name is required.");
            HubName = hubName;
            InstallationId = InstallationId ?? Guid.NewGuid().ToString();
            PushChannel = PushChannel ?? Guid.NewGuid().ToString("N");
            IsStarted = true;
        }

        public static void SetListener(INotificationListener listener) => _listener = listener;

        public static void SetEnabled(bool enabled) => IsEnabled = enabled;

        public static bool AddTag(string tag)
        {
            lock (TagSet)
                return TagSet.Add(tag);
        }

        public static bool AddTags(IEnumerable<string> tags)
        {
            bool added = false;
            foreach (var tag in tags)
                added |= AddTag(tag);
            return added;
        }

        public static bool RemoveTag(string tag)
        {
            lock (TagSet)
                return TagSet.Remove(tag);
        }

        public static void ClearTags()
        {
            lock (TagSet)
                TagSet.Clear();
        }

        /// <summary>
        /// A push message from the hub (a stand-in addition): it reaches the listener when the app has
        /// started the hub and notifications are enabled. Returns whether it was delivered.
        /// </summary>
        public static bool Receive(string title, string body, IDictionary<string, string> data)
        {
            var listener = _listener;
            if (!IsStarted || !IsEnabled || listener == null)
                return false;
            var message = new Message(title, body, new Dictionary<string, string>(data ?? new Dictionary<string, string>()));
            new Handler(Looper.MainLooper).Post(() => listener.OnPushNotificationReceived(Android.App.Application.Context, message));
            return true;
        }

        internal static void ProcessEnded()
        {
            _listener = null;
            IsStarted = false;
            IsEnabled = true;
            ClearTags();
        }

        private sealed class Message : INotificationMessage
        {
            public Message(string title, string body, IDictionary<string, string> data)
            {
                Title = title;
                Body = body;
                Data = data;
            }

            public string Title { get; }

            public string Body { get; }

            public IDictionary<string, string> Data { get; }
        }
    }
}
