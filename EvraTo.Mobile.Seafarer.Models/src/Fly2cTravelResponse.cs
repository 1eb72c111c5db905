/*
 * Holds one travel segment: booking status, origin and destination codes with descriptions,
 * departure and arrival times, PNR, flight details and duration.
 */
using System;

namespace EvraTo.Mobile.Seafarer.Models
{
    public class Fly2cTravelResponse
    {
        public int BookingStatus { get; set; }

        public string From { get; set; }

        public string FromDesc { get; set; }

        public string To { get; set; }

        public string ToDesc { get; set; }

        /// <summary>
        /// Both date-times are non-nullable, so if never set they hold DateTime.MinValue.
        /// </summary>
        public DateTime DepartureDateTime { get; set; }

        public DateTime ArrivalDateTime { get; set; }

        public string PNR { get; set; }

        public string FlightDetails { get; set; }

        public string TriId { get; set; }

        public int FlightDuration { get; set; }
    }
}
