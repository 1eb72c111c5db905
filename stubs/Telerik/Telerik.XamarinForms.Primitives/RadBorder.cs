// Stand-in for Telerik's RadBorder (Telerik.XamarinForms.Primitives): a ContentView with per-corner radii.
using Xamarin.Forms;

namespace Telerik.XamarinForms.Primitives
{
    public class RadBorder : ContentView
    {
        public Thickness CornerRadius { get; set; }
    }
}
