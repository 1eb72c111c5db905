using System;
using System.Globalization;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.Converters
{
    /// <summary>
    /// Gives TrueObject for true and FalseObject for anything else (e.g. the filter icon and the
    /// filter-applied icon).
    /// </summary>
    public class BooleanToObjectConverter<T> : IValueConverter
    {
        public T TrueObject { get; set; }

        public T FalseObject { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool flag && flag ? TrueObject : FalseObject;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Equals(value, TrueObject);
        }
    }
}
