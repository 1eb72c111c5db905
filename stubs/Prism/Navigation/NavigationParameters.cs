// Stand-in for Prism's navigation parameters (Prism is not served by the package registry).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Prism.Navigation
{
    public enum NavigationMode
    {
        Back,
        New
    }

    public interface INavigationParameters
    {
        object this[string key] { get; }

        bool TryGetValue<T>(string key, out T value);
    }

    /// <summary>
    /// Values handed from one page to the next, plus the mode of the navigation that delivered
    /// them. Values given as text (from a "?key=value" query) are converted to the requested type.
    /// </summary>
    public class NavigationParameters : INavigationParameters, IEnumerable<KeyValuePair<string, object>>
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public NavigationParameters()
        {
        }

        internal NavigationParameters(NavigationParameters source, NavigationMode mode)
        {
            if (source != null)
            {
                foreach (var pair in source)
                    _values[pair.Key] = pair.Value;
            }
            Mode = mode;
        }

        internal NavigationMode Mode { get; }

        /// <summary>The value under <paramref name="key"/>, or null when there is none.</summary>
        public object this[string key] => _values.TryGetValue(key, out var value) ? value : null;

        public void Add(string key, object value) => _values[key] = value;

        public bool ContainsKey(string key) => _values.ContainsKey(key);

        public NavigationMode GetNavigationMode() => Mode;

        /// <summary>The value under <paramref name="key"/> as <typeparamref name="T"/>, or its default.</summary>
        public T GetValue<T>(string key) => TryGetValue(key, out T value) ? value : default(T);

        public bool TryGetValue<T>(string key, out T value)
        {
            value = default(T);
            if (!_values.TryGetValue(key, out var stored))
                return false;
            if (stored is T typed)
            {
                value = typed;
                return true;
            }
            if (stored == null)
                return !typeof(T).IsValueType || Nullable.GetUnderlyingType(typeof(T)) != null;
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            try
            {
                value = (T)(type.IsEnum
                    ? Enum.Parse(type, stored.ToString(), true)
                    : Convert.ChangeType(stored, type, CultureInfo.InvariantCulture));
                return true;
            }
            catch (Exception ex) when (ex is InvalidCastException || ex is FormatException || ex is OverflowException || ex is ArgumentException)
            {
                return false;
            }
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _values.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
