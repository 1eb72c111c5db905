/*
 * Declares the asynchronous contract for push-notification registration and the notification
 * inbox.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using EvraTo.Mobile.Seafarer.Models;
using EvraTo.Mobile.Seafarer.Models.Common;

namespace EvraTo.Mobile.Seafarer.Services.Services
{
    public interface INotificationService
    {
        Task<bool> RegisterUserForPushNotification(RegisterPushNotificationRequest request, CancellationToken ct);
        /// <summary>
        /// Fetches messages one page at a time as a PagedList, selected by page number and page
        /// size.
        /// </summary>
        Task<PagedList<NotificationMessage>> GetNotificationMessage(int pageNo, int pageSize, CancellationToken ct);
        /// <summary>
        /// Takes a read-receipt request and returns Result&lt;string&gt;.
        /// </summary>
        Task<Result<string>> MarkAsRead(NotificationsReadReceiptRequest id, CancellationToken cancellationToken);
        Task<List<Lookup>> GetNotificationCategories(CancellationToken cancellationToken);
    }
}
