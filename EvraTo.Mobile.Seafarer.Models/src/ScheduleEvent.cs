using System;

namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// An entry of the crew member's schedule: a service, flight, task or meeting. ScheduleType
    /// and EventType say which; AdditionalData and ResponseData hold the task's JSON.
    /// </summary>
    public class ScheduleEvent
    {
        public string Id { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public string StartLocation { get; set; }

        public string EndLocation { get; set; }

        public int ScheduleType { get; set; }

        public int EventType { get; set; }

        public int SAS_ID { get; set; }

        public string Status { get; set; }

        public int TaskStatus { get; set; }

        public int ResponseId { get; set; }

        public string ResponseData { get; set; }

        public string AdditionalData { get; set; }

        public CalenderEvent CalenderEventEntity { get; set; }

        /// <summary>
        /// Lists a calendar event among the schedule entries; its status is the crew member's
        /// answer to the invitation.
        /// </summary>
        public static ScheduleEvent GetScheduleEvent(CalenderEvent calenderEvent)
        {
            return new ScheduleEvent
            {
                Id = calenderEvent.Id,
                Title = calenderEvent.Title,
                Description = calenderEvent.Description,
                StartDate = calenderEvent.StartDate,
                EndDate = calenderEvent.EndDate,
                StartLocation = calenderEvent.Location,
                EventType = calenderEvent.EventType,
                Status = calenderEvent.Request?.Response,
                CalenderEventEntity = calenderEvent
            };
        }
    }
}
