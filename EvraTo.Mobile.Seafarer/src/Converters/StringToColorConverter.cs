using System;
using System.Globalization;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.Converters
{
    /// <summary>
    /// Turns a colour named by the view model into a Color: the app resource of that key
    /// (e.g. "darkGreen", "PlaceHolderColor"), else a colour name or hex value; Default otherwise.
    /// </summary>
    public class StringToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var name = System.Convert.ToString(value);
            if (string.IsNullOrWhiteSpace(name))
                return Color.Default;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(name, out var resource) && resource is Color color)
                return color;
            try
            {
                return new ColorTypeConverter().ConvertFromInvariantString(name);
            }
            catch (InvalidOperationException)
            {
                return Color.Default;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
