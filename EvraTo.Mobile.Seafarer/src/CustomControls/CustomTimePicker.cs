using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.CustomControls
{
    /// <summary>
    /// Time picker the platform renderer draws with no background, margins or padding.
    /// </summary>
    public class CustomTimePicker : TimePicker
    {
    }
}
