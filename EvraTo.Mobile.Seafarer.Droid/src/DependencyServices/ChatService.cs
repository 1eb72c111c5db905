using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Com.Freshchat.Consumer.Sdk;
using EvraTo.Mobile.Seafarer.Data;
using EvraTo.Mobile.Seafarer.Interface;
using EvraTo.Mobile.Seafarer.Models;

namespace EvraTo.Mobile.Seafarer.Droid.DependencyServices
{
    /// <summary>
    /// Support chat through the Freshchat SDK. The chat user is the signed-in crew member, known
    /// by the email address of the latest login; the restore id Freshchat gives that user is kept
    /// in the local store, so the same conversation comes back after a reinstall or a new login.
    /// </summary>
    public class ChatService : IChatService
    {
        private const string FreshChatAppId = "{your-freshchat-app-id}";
        private const string FreshChatAppKey = "{your-freshchat-app-key}";

        private readonly ISettingService _settingService;

        public ChatService(ISettingService settingService)
        {
            _settingService = settingService;
        }

        /// <summary>
        /// The activity the conversation screen opens from and the application context the SDK
        /// keeps. Set by MainActivity before any chat call.
        /// </summary>
        public static Activity Activity { get; private set; }

        public static Context ApplicationContext { get; private set; }

        public static Application Application { get; private set; }

        public static void Init(Activity activity, Context applicationContext, Application application)
        {
            Activity = activity;
            ApplicationContext = applicationContext;
            Application = application;
        }

        public void ConfigureFreshChat()
        {
            var config = new FreshchatConfig(FreshChatAppId, FreshChatAppKey)
            {
                CameraCaptureEnabled = true,
                GallerySelectionEnabled = true,
                ResponseExpectationEnabled = true
            };
            Freshchat.GetInstance(ApplicationContext).Init(config);
        }

        public void ShowConversation()
        {
            Freshchat.ShowConversations(Activity);
        }

        /// <summary>
        /// Gives Freshchat the crew member's name and email and identifies them by the email with
        /// their stored restore id (none for a first chat).
        /// </summary>
        public void SetUpFreshChatUser()
        {
            var email = _settingService.GetSettingForLatestUser().Result?.SettingValue;
            var freshchat = Freshchat.GetInstance(ApplicationContext);
            var user = freshchat.User;
            user.FirstName = _settingService.GetSetting("crewnameQR").Result?.SettingValue;
            user.LastName = _settingService.GetSetting("lastnameQR").Result?.SettingValue;
            user.Email = email;
            freshchat.SetUser(user);
            if (!string.IsNullOrWhiteSpace(email))
            {
                freshchat.IdentifyUser(email, _settingService.GetFreshChatRestoreId(email).Result);
            }
            SetUpFreshChatUserPushNotification();
        }

        /// <summary>
        /// Support replies come as push messages on the device's push channel.
        /// </summary>
        public void SetUpFreshChatUserPushNotification()
        {
            var token = AzureNotificationManger.Current?.Token;
            if (!string.IsNullOrEmpty(token))
            {
                Freshchat.GetInstance(ApplicationContext).SetPushRegistrationToken(token);
            }
        }

        public Task<string> GetFreshChatUnreadMessageCount()
        {
            var callback = new UnreadCountCallback();
            Freshchat.GetInstance(ApplicationContext).GetUnreadCountAsync(callback);
            return callback.Count.Task;
        }

        /// <summary>
        /// Keeps the restore id Freshchat gave the identified user.
        /// </summary>
        public void HandleFreshChatEvent()
        {
            var freshchat = Freshchat.GetInstance(ApplicationContext);
            if (!string.IsNullOrEmpty(freshchat.ExternalId) && !string.IsNullOrEmpty(freshchat.RestoreId))
            {
                _settingService.SaveFreshChatDetail(new FreshChatDetail { ExternalId = freshchat.ExternalId, RestoreId = freshchat.RestoreId });
            }
        }

        public void ResetFreshChatUser()
        {
            Freshchat.ResetUser(ApplicationContext);
        }

        private class UnreadCountCallback : Java.Lang.Object, IUnreadCountCallback
        {
            public TaskCompletionSource<string> Count { get; } = new TaskCompletionSource<string>();

            public void OnResult(FreshchatCallbackStatus status, int unreadCount)
            {
                Count.TrySetResult(status == FreshchatCallbackStatus.StatusSuccess ? unreadCount.ToString() : "0");
            }
        }
    }
}
