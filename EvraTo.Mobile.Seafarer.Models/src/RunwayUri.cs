/*
 * Holds separate base URIs for the dev, UAT and live environments, with no selection logic.
 */
using System;

namespace EvraTo.Mobile.Seafarer.Models
{
    public class RunwayUri
    {
        public Uri RunwayDevBaseUri { get; set; }
        public Uri RunwayUATBaseUri { get; set; }
        public Uri RunwayLiveBaseUri { get; set; }
    }
}
