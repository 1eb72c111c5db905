// Stand-in for the Freshchat Android SDK (support chat): the configuration and user are kept on the device,
// as the chat service can't be reached; its conversation screen opens as an activity of its own, which the
// launcher shows as opened.
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Com.Freshchat.Consumer.Sdk
{
    public enum FreshchatCallbackStatus
    {
        StatusSuccess,
        StatusError,
    }

    public interface IUnreadCountCallback : IJavaObject
    {
        void OnResult(FreshchatCallbackStatus status, int unreadCount);
    }

    public class FreshchatConfig : Java.Lang.Object
    {
        public FreshchatConfig(string appId, string appKey)
        {
            AppId = appId;
            AppKey = appKey;
        }

        public string AppId { get; }

        public string AppKey { get; }

        public string Domain { get; set; }

        public bool CameraCaptureEnabled { get; set; } = true;

        public bool GallerySelectionEnabled { get; set; } = true;

        public bool ResponseExpectationEnabled { get; set; } = true;
    }

    public class FreshchatUser : Java.Lang.Object
    {
        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Email { get; set; }

        public string PhoneCountryCode { get; private set; }

        public string Phone { get; private set; }

        public FreshchatUser SetPhone(string countryCode, string phone)
        {
            PhoneCountryCode = countryCode;
            Phone = phone;
            return this;
        }
    }

    public class Freshchat : Java.Lang.Object
    {
        public const string ConversationsAction = "com.freshchat.consumer.sdk.CONVERSATIONS";

        private static readonly Freshchat Instance = new Freshchat();

        private FreshchatUser _user = new FreshchatUser();
        private int _unreadCount;

        public FreshchatConfig Config { get; private set; }

        public string ExternalId { get; private set; }

        public string RestoreId { get; private set; }

        public string PushRegistrationToken { get; private set; }

        public FreshchatUser User => _user;

        public static Freshchat GetInstance(Context context) => Instance;

        public void Init(FreshchatConfig config)
        {
            if (string.IsNullOrEmpty(config?.AppId) || string.IsNullOrEmpty(config.AppKey))
                throw new ArgumentException("Freshchat needs an app id and an app key.");
            Config = config;
        }

        public Freshchat SetUser(FreshchatUser user)
        {
            _user = user ?? new FreshchatUser();
            return this;
        }

        /// <summary>
        /// Ties the chat user to the app's user; a new restore id is made for a user who has none.
        /// </summary>
        public void IdentifyUser(string externalId, string restoreId)
        {
            ExternalId = externalId;
            RestoreId = string.IsNullOrEmpty(restoreId) ? Guid.NewGuid().ToString() : restoreId;
        }

        public void SetPushRegistrationToken(string token) => PushRegistrationToken = token;

        /// <summary>
        /// Answers on the main thread with the number of support replies not yet read.
        /// </summary>
        public void GetUnreadCountAsync(IUnreadCountCallback callback)
        {
            int count = _unreadCount;
            new Handler(Looper.MainLooper).Post(() => callback.OnResult(Config == null ? FreshchatCallbackStatus.StatusError : FreshchatCallbackStatus.StatusSuccess, count));
        }

        /// <summary>
        /// A reply from the support team arrives (a stand-in addition for the launcher and tests).
        /// </summary>
        public static void ReceiveReply() => Instance._unreadCount++;

        /// <summary>
        /// Opens the conversation screen; the user has read every reply once it is open.
        /// </summary>
        public static void ShowConversations(Context context)
        {
            if (Instance.Config == null)
                throw new InvalidOperationException("Freshchat is not initialised.");
            Instance._unreadCount = 0;
            context.StartActivity(new Intent(ConversationsAction));
        }

        internal static void ProcessEnded()
        {
            ResetUser(null);
            Instance.Config = null;
            Instance.PushRegistrationToken = null;
        }

        public static void ResetUser(Context context)
        {
            Instance._user = new FreshchatUser();
            Instance.ExternalId = null;
            Instance.RestoreId = null;
            Instance._unreadCount = 0;
        }
    }
}
