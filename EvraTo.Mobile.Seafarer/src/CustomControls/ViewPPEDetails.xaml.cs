/*
 * A reusable Xamarin.Forms view whose layout comes from its paired XAML, compiled at build time.
 */
using System.CodeDom.Compiler;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.CustomControls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewPPEDetails : ContentView
	{
        public ViewPPEDetails ()
		{
            // Builds the child elements declared in the XAML; without this call the view stays
            // empty.
            InitializeComponent ();
        }
    }
}
