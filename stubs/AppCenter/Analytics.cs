// Stand-in for Microsoft.AppCenter.Analytics: records the tracked events and sends nothing.
using System.Collections.Generic;

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        private static readonly object _lock = new object();

        /// <summary>The events tracked so far, oldest first, with their properties (null for none).</summary>
        public static List<KeyValuePair<string, IDictionary<string, string>>> TrackedEvents { get; } =
            new List<KeyValuePair<string, IDictionary<string, string>>>();

        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            lock (_lock)
            {
                TrackedEvents.Add(new KeyValuePair<string, IDictionary<string, string>>(name, properties));
            }
        }
    }
}
