using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.CustomControls
{
    /// <summary>
    /// Picker the platform renderer draws with no background, margins or padding.
    /// </summary>
    public class CustomPicker : Picker
    {
    }
}
