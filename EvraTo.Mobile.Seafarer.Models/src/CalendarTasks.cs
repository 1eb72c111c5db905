using System;

namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// One row of the calendar page: a dated task or a travel.
    /// </summary>
    public class CalendarTasks
    {
        public string Title { get; set; }

        public string Address { get; set; }

        public string Date { get; set; }

        public string Time { get; set; }

        public string TaskType { get; set; }

        public bool IsTimeVisible { get; set; }

        public bool IsAdresssVisibile { get; set; }

        public bool IsTravelTask { get; set; }

        public bool IsFirstItem { get; set; }

        public bool IsLastItem { get; set; }

        public DateTime SortingDate { get; set; }
    }
}
