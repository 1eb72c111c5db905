/*
 * A XAML-compiled view that exposes a bindable help text string, which falls back to a resource
 * default until set.
 */
using System.Xml.Serialization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomHelpView : ContentView
    {
        /// <summary>
        /// No property-changed callback is registered, so a new value only reaches whatever reads
        /// or binds to HelpText.
        /// </summary>
        public static readonly BindableProperty HelpTextProperty = BindableProperty.Create("HelpText", typeof(string), typeof(CustomHelpView), EvraTo.Mobile.Seafarer.Resources.SeafarerResources.DefaultHelpText, propertyChanged:null);
        public CustomHelpView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reads and writes go through HelpTextProperty, so bindings and setters share one stored
        /// value.
        /// </summary>
        public string HelpText
        {
            get { return (string)GetValue(HelpTextProperty); }
            set { SetValue(HelpTextProperty, value); }
        }
    }
}
