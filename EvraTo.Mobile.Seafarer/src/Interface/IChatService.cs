/*
 * Contract for a FreshChat integration: configuring it, setting up the user and push
 * notifications, showing conversations, handling events, reading the unread count as a string, and
 * resetting the user.
 */
using System.Threading.Tasks;

namespace EvraTo.Mobile.Seafarer.Interface
{
   public interface IChatService
    {
        void ConfigureFreshChat();
        void ShowConversation();
        void SetUpFreshChatUser();
        void SetUpFreshChatUserPushNotification();

        Task<string> GetFreshChatUnreadMessageCount();

        void HandleFreshChatEvent();

        void ResetFreshChatUser();
    }
}
