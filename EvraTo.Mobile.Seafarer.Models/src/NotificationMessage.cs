using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Prism.Mvvm;

namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// A message of the inbox. Data is JSON text with the action (page) and id the message opens.
    /// </summary>
    public class NotificationMessage : BindableBase
    {
        private bool _hasSeen;
        private bool _isExpanded;

        public string Id { get; set; }

        public string Title { get; set; }

        public string Message { get; set; }

        public string CategoryId { get; set; }

        public string SendByDisplayName { get; set; }

        public DateTime TimeStamp { get; set; }

        public DateTime? ReadOnTime { get; set; }

        public string Data { get; set; }

        public List<AdditionalMessageData> AdditionalData { get; set; }

        /// <summary>
        /// HasSeen and IsExpanded notify, so the inbox row changes as soon as they are set.
        /// </summary>
        public bool HasSeen
        {
            get => _hasSeen;
            set => SetProperty(ref _hasSeen, value);
        }

        public bool HasAction { get; set; }

        public string ActionMessage { get; set; }

        public bool IsExpanded
        {
            get => _isExpanded;
            set => SetProperty(ref _isExpanded, value);
        }

        /// <summary>
        /// The message as JSON, the form a push message carries it in.
        /// </summary>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
