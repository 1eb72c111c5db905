/*
 * Turns a parsable date string into text such as "22nd Mar" followed by the year, and adds a
 * 12-hour time when the parameter is "time". Null or unparsable input yields null. Parsing and
 * month names use the current culture, not the culture argument.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.Converters
{
    public class TextToExpectedDateFormatConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null && DateTime.TryParse(value.ToString(), out DateTime dt))
            {
                try
                {
                    if (parameter != null && parameter.ToString() == "time")
                    {
                        // The {0} inside the custom format is not a date specifier, so ToString
                        // copies it through unchanged. string.Format then replaces it with the
                        // suffix, turning "22{0}" into "22nd".
                        string timeformat = string.Format(dt.ToString("d{0} MMM yyyy hh:mm tt"), GetSuffixInDate(dt.Day.ToString()));
                        return timeformat;
                    }
                    else
                    {
                        string format = string.Format(dt.ToString("d{0} MMM yyyy"), GetSuffixInDate(dt.Day.ToString()));
                        return format;
                    }
                }
                catch
                {
                    // If formatting throws, the parsed DateTime itself is returned in place of a
                    // string.
                    return dt;
                }
            }
            return null;
        }

        private string GetSuffixInDate(string day)
        {
            string suffix = "th";
            // Days 11 to 20 all take "th". Outside that range the last digit decides, so 12 stays
            // "th" while 22 gives "nd" and 31 gives "st".
            if (int.Parse(day) < 11 || int.Parse(day) > 20)
            {
                day = day.ToCharArray()[(day.ToCharArray().Length - 1)].ToString();
                switch (day)
                {
                    case "1":
                        suffix = "st";
                        break;
                    case "2":
                        suffix = "nd";
                        break;
                    case "3":
                        suffix = "rd";
                        break;
                }
            }
            return suffix;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
