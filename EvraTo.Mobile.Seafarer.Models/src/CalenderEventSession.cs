using System;
using Prism.Mvvm;

namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// One session of a calendar event; Data is its name. IsSelected notifies, so the session list
    /// shows the choice at once.
    /// </summary>
    public class CalenderEventSession : BindableBase
    {
        private bool _isSelected;

        public string Id { get; set; }

        public string Data { get; set; }

        public DateTime? StartDateTime { get; set; }

        public DateTime? EndDateTime { get; set; }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }
    }
}
