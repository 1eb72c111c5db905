// Stand-in for Telerik's RadSpinner (Telerik.XamarinForms.DataControls): a Xamarin.Forms Picker over its items.
using Xamarin.Forms;

namespace Telerik.XamarinForms.DataControls
{
    public class RadSpinner : Picker
    {
    }
}
