/*
 * Links a crew member, by CrewId, to an Airport with a Type and an IsPrimary flag. Airport carries
 * the airport's name, country, state, extended description and whether it is open.
 */
using System;

namespace EvraTo.Mobile.Seafarer.Models
{
    public class GatewayAirport
    {
        public string Id { get; set; }

        public string CrewId { get; set; }

        public bool IsPrimary { get; set; }

        public string Type { get; set; }

        public Airport Airport { get; set; }
    }

    public class Airport
    {
        public string Id { get; set; }

        public string AirportName { get; set; }

        public string CountryId { get; set; }

        public string State { get; set; }

        public string AirportExtendedDesc { get; set; }

        public bool IsOpen { get; set; }
    }
}
