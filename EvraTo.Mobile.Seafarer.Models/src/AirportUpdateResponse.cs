/*
 * Reply envelope for an airport update. It holds Success and Count, one Results record that links
 * a crew id to an Airport with a primary flag and a type, and one Error entry.
 */
using System;

namespace EvraTo.Mobile.Seafarer.Models
{
    public class AirportUpdateResponse
    {
        public int Count { get; set; }
        public bool Success { get; set; }
        public Results Results { get; set; }
        public Error Error { get; set; }
    }
    public class Results
    {
        public string Id { get; set; }
        public string CrewId { get; set; }
        public bool IsPrimary { get; set; }
        public int TypeId { get; set; }
        public string Type { get; set; }
        public Airport Airport { get; set; }
    }
    /// <summary>
    /// Shared with AddBankResponse: a single property name and message pair, not a list.
    /// </summary>
    public class Error
    {
        public string PropertyName { get; set; }
        public string ErrorMessage { get; set; }
    }
}
