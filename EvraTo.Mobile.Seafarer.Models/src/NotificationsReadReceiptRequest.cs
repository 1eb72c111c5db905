using System;

namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// Marks a notification message as read.
    /// </summary>
    public class NotificationsReadReceiptRequest
    {
        public string NotificationId { get; set; }

        public DateTime ReadDateTime { get; set; }
    }
}
