using System;
using System.Collections.Generic;

namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// A calendar event (meeting or training) the crew member is invited to, with its sessions and
    /// the crew member's request (invitation).
    /// </summary>
    public class CalenderEvent
    {
        public string Id { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public int EventType { get; set; }

        public string Location { get; set; }

        public string ContactName { get; set; }

        public string ContactJobTitle { get; set; }

        public string ContactTel { get; set; }

        public string ContactEmail { get; set; }

        public EventScheduleType ScheduleType { get; set; }

        public EventRequest Request { get; set; }

        public List<CalenderEventSession> Sessions { get; set; }
    }
}
