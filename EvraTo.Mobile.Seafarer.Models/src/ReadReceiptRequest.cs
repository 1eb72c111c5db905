using System;

namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// Base of the read receipts sent for events.
    /// </summary>
    public class ReadReceiptRequest
    {
        public DateTime ReadDateTime { get; set; }
    }
}
