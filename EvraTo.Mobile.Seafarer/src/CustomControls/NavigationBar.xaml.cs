/*
 * Code-behind for a content view whose layout is loaded from its compiled XAML.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NavigationBar : ContentView
    {
        public NavigationBar()
        {
            // Builds the markup's children; named XAML elements stay null until this runs.
            InitializeComponent();
        }

    }
}
