/*
 * Contract for push notifications. It covers tag-based registration and removal, platform
 * registration on and off, the token, and the enabled and registered state. It also clears or
 * removes shown notifications by id or by tag and id, and raises NotificationAction with a string.
 */
using System;
using System.Threading.Tasks;

namespace EvraTo.Mobile.Seafarer.Interface
{
    public interface INotificationManager
    {
        event EventHandler<string> NotificationAction;

        string[] Tags { get; } 
        Task RegisterAsync(string[] tags); 
        Task UnregisterAsync();
         
        void RegisterForPushNotifications();
        void UnregisterForPushNotifications();
         
        string Token { get; }
        /// <summary>
        /// The caller supplies these delegates, so token storage is handled outside the
        /// implementation.
        /// </summary>
        Func<string> RetrieveSavedToken { get; set; }
        Action<string> SaveToken { get; set; }
        bool IsEnabled { get; }
        bool IsRegistered { get; }

        void ClearAllNotifications();
        void RemoveNotification(int id);
        void RemoveNotification(string tag, int id);

    }
}
