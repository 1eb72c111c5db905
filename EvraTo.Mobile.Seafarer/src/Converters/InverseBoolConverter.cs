/*
 * Small one-way value converters for XAML bindings that map booleans, strings, heights and dates
 * to visibility flags or text. Only InverseBoolConverter supports ConvertBack, and it returns the
 * value unchanged.
 */
using System;
using Xamarin.Forms;
using System.Globalization;

namespace EvraTo.Mobile.Seafarer.Converters
{
	public class InverseBoolConverter : IValueConverter
    {
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Only a boxed true gives false, while false, null or any value that is not a bool
			// gives true.
			return !(value is bool boolValue && boolValue);
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return value;
		}
	}

    public class StringNullOrEmptyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string text)
                return !string.IsNullOrEmpty(text) && text.ToLower() != "null";

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class HeightToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A height of exactly 100 gives false, and a value that is not a double, including
            // null, gives true.
            if (value is double height)
                return height > 100;

            return true;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class ReportFileNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is DateTime jdate)
            {
                // The "s" format gives yyyy-MM-ddTHH:mm:ss. Appending Z and removing every ':' and
                // '-' gives yyyyMMddTHHmmssZ, and the Z is added whatever the DateTime's Kind is.
                return $"{jdate.ToString("s")}Z".Replace(":", "").Replace("-", "");
            }
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
