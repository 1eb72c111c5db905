/*
 * Turns a boxed int into a Thickness with that value as the top, a fixed bottom of 60, and zero
 * left and right. Any other value, even a double, gives a zero Thickness. ConvertBack throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.Event.Converters
{
    public class TopBottomThicknessConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is int)
            {
                int top = (int)value;
                return new Thickness(0, top, 0, 60);
            }
            return new Thickness();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
