/*
 * Content view that builds its XAML layout on construction and exposes a help-text string as a
 * bindable property, defaulting to a resource string.
 */
using EvraTo.Mobile.Seafarer.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.CustomControls
{
    [global::Xamarin.Forms.Xaml.XamlCompilation(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class CoustomHelpPopUpView : ContentView
    {
        /// <summary>
        /// Two-way default mode means a binding without an explicit mode also writes changes made
        /// on this view back to its source.
        /// </summary>
        public static readonly BindableProperty HelpTextProperty = BindableProperty.Create("HelpText", typeof(string), typeof(CoustomHelpPopUpView), SeafarerResources.DefaultHelpText, defaultBindingMode: BindingMode.TwoWay, validateValue: null, propertyChanged: null, propertyChanging: null, coerceValue: null, defaultValueCreator: null);

        public CoustomHelpPopUpView()
        {
            InitializeComponent();
        }

        public string HelpText
        {
            // Reads and writes go through the bindable property store, so bindings, styles and
            // code all share one value.
            get { return (string)GetValue(HelpTextProperty); }
            set { SetValue(HelpTextProperty, value); }
        }
    }
}
