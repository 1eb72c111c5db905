// Stand-in for Telerik's RadButton (Telerik.XamarinForms.Input): a Xamarin.Forms Button.
using Xamarin.Forms;

namespace Telerik.XamarinForms.Input
{
    public class RadButton : Button
    {
    }
}
