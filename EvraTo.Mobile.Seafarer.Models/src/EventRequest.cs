/*
 * Describes one crew member's invitation to an event session. It links the event, crew member,
 * service record and session by id, and holds the reply and reject reason. It also records times
 * for the reply deadline, reading, sending, booking action and last notice. The nullable times and
 * AttendedStatus may be null, while BookingStatus always holds a value and defaults to 0.
 */
using System;
using EvraTo.Mobile.Seafarer.Models.Enums;

namespace EvraTo.Mobile.Seafarer.Models
{
    public class EventRequest
    {
        public string Id { get; set; }
        public string EventId { get; set; }
        public string CrewId { get; set; }
        public string ServiceRecordId { get; set; }
        public string SessionId { get; set; }
        public string RejectReasonId { get; set; }
        public string Response { get; set; }
        public DateTime? ResponseRequiredDateTime { get; set; }
        public DateTime? ReadDateTime { get; set; }
        public DateTime? InvitationSentDateTime { get; set; }
        public EventBookingStatusEnum BookingStatus { get; set; }
        public DateTime? BookingActionDateTime { get; set; }
        public EventAttendenceEnum? AttendedStatus { get; set; }
        public DateTime? LastNotified { get; set; }
    }
}
