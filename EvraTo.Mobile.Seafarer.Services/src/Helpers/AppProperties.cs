using System.Collections.Concurrent;

namespace EvraTo.Mobile.Seafarer.Services.Helpers
{
    /// <summary>
    /// Values the app keeps for the time it runs (flags such as IsUserLoggedIn and the shipped
    /// colours), one per Key.
    /// </summary>
    public static class AppProperties
    {
        private static readonly ConcurrentDictionary<Key, object> _properties = new ConcurrentDictionary<Key, object>();

        public static void SetAppProperty<T>(Key key, T value)
        {
            _properties[key] = value;
        }

        /// <summary>
        /// The value last set under the key, or default(T) when none was set.
        /// </summary>
        public static T GetProperty<T>(Key key)
        {
            return _properties.TryGetValue(key, out object value) && value is T typed ? typed : default(T);
        }
    }
}
