using System;
using System.Globalization;
using EvraTo.Mobile.Seafarer.ViewModels;
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.Converters
{
    /// <summary>
    /// Names a task's status code: 0 gives "Open", 10 "Completed"; other values are shown as they
    /// are.
    /// </summary>
    public class TaskStatusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null && int.TryParse(value.ToString(), out var code) && Enum.IsDefined(typeof(TaskStatus), code))
                return ((TaskStatus)code).ToString();
            return System.Convert.ToString(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
