using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Util;
using EvraTo.Mobile.Seafarer.Interface;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Resources.Dictionary;
using EvraTo.Mobile.Seafarer.Services.Helpers;
using Newtonsoft.Json;
using WindowsAzure.Messaging.NotificationHubs;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.Droid.DependencyServices
{
    /// <summary>
    /// Push messages through Azure Notification Hubs. The device registers with the hub when the
    /// activity starts; each message that arrives, or that the app was opened with, goes to the
    /// shared app as a NotificationMessage on MessagingCenter's "MessageRecieved".
    /// </summary>
    public class AzureNotificationManger : Java.Lang.Object, INotificationManager, INotificationListener
    {
        private static Activity _activity;
        private static string _connectionString;
        private static string _hubName;

        /// <summary>
        /// The instance made by Initialize. Instances the container makes share the hub's state.
        /// </summary>
        public static AzureNotificationManger Current { get; private set; }

        public event EventHandler<string> NotificationAction;

        public static void Initialize(Activity activity, string connectionString, string hubName)
        {
            _activity = activity;
            _connectionString = connectionString;
            _hubName = hubName;
            Current = new AzureNotificationManger();
            Current.RegisterForPushNotifications();
        }

        public string[] Tags => NotificationHub.Tags.ToArray();

        /// <summary>
        /// The device's push channel with the hub.
        /// </summary>
        public string Token => NotificationHub.PushChannel ?? RetrieveSavedToken?.Invoke();

        public Func<string> RetrieveSavedToken { get; set; }

        public Action<string> SaveToken { get; set; }

        public bool IsEnabled => NotificationHub.IsEnabled;

        public bool IsRegistered => NotificationHub.IsStarted && NotificationHub.IsEnabled;

        public Task RegisterAsync(string[] tags)
        {
            NotificationHub.AddTags(tags);
            RegisterForPushNotifications();
            return Task.CompletedTask;
        }

        public Task UnregisterAsync()
        {
            UnregisterForPushNotifications();
            return Task.CompletedTask;
        }

        /// <summary>
        /// A hub that can't be reached is only logged: the app runs without push messages.
        /// </summary>
        public void RegisterForPushNotifications()
        {
            try
            {
                NotificationHub.SetListener(Current ?? this);
                NotificationHub.Start(_activity.Application, _hubName, _connectionString);
                NotificationHub.SetEnabled(true);
                SaveToken?.Invoke(Token);
            }
            catch (Exception ex)
            {
                Log.Debug(ApiUriConstants.DebugTag, "Push notifications are not available: " + ex.Message);
            }
        }

        /// <summary>
        /// After sign-out the device gets no more messages for the user.
        /// </summary>
        public void UnregisterForPushNotifications()
        {
            NotificationHub.ClearTags();
            NotificationHub.SetEnabled(false);
        }

        /// <summary>
        /// Messages are handed to the app as they arrive; none is left in the tray to clear.
        /// </summary>
        public void ClearAllNotifications()
        {
        }

        public void RemoveNotification(int id)
        {
        }

        public void RemoveNotification(string tag, int id)
        {
        }

        /// <summary>
        /// A message carries either a ready "message" (a NotificationMessage as JSON) or its data
        /// as separate values, which become the message's Data.
        /// </summary>
        public void OnPushNotificationReceived(Context context, INotificationMessage message)
        {
            if (!message.Data.TryGetValue("message", out var text) || string.IsNullOrWhiteSpace(text))
            {
                var notificationMessage = new NotificationMessage
                {
                    Title = message.Title,
                    Message = message.Body,
                    Data = JsonConvert.SerializeObject(message.Data),
                    TimeStamp = DateTime.Now
                };
                text = notificationMessage.ToString();
            }
            InvokeNotificationAction(text);
        }

        /// <summary>
        /// Hands a message (a NotificationMessage as JSON) to the shared app.
        /// </summary>
        public void InvokeNotificationAction(string message)
        {
            NotificationAction?.Invoke(this, message);
            var notificationMessage = JsonConvert.DeserializeObject<NotificationMessage>(message);
            MessagingCenter.Send<INotificationManager, NotificationMessage>(this, AppConstant.MessageRecieved, notificationMessage);
        }
    }
}
