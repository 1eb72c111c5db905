using System;
using System.Collections.Generic;

namespace EvraTo.Mobile.Seafarer.Models
{
    /// <summary>
    /// A safety observation reported by the crew member, as listed by the server.
    /// </summary>
    public class SafetyIncident
    {
        public string Id { get; set; }

        public DateTime IncidentDate { get; set; }

        public string Observation { get; set; }

        public string Site { get; set; }

        public string VesselName { get; set; }

        public string Source { get; set; }

        public string StatusDescription { get; set; }

        public string StatusColor { get; set; }

        public SafetyIncidentStatus Status { get; set; }

        public List<IconLookUp> Rules { get; set; }

        public SafetyIncidentAttachment Attachment { get; set; }
    }
}
