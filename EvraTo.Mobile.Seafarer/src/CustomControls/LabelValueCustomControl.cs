/*
 * Composite view whose XAML is compiled at build time and exposes two bindable strings, a heading
 * and a value, for its inner markup to show.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LabelValueCustomControl : ContentView
    {
        public LabelValueCustomControl()
        {
            // Builds the XAML-defined children; without it the view would have no content.
            InitializeComponent();
        }
        /// <summary>
        /// Null default and TwoWay mode, so a change made inside the control is written back to the
        /// bound source.
        /// </summary>
        public static readonly BindableProperty HeadingTextProperty =
                 BindableProperty.Create("HeadingText", typeof(string), typeof(LabelValueCustomControl), null, BindingMode.TwoWay);

        public string HeadingText
        {
            get { return (string)GetValue(HeadingTextProperty); }
            set { SetValue(HeadingTextProperty, value); }
        }

        /// <summary>
        /// Uses the same null default and TwoWay mode as HeadingText.
        /// </summary>
        public static readonly BindableProperty ValueTextProperty =
         BindableProperty.Create("ValueText", typeof(string), typeof(LabelValueCustomControl), null, BindingMode.TwoWay);

        public string ValueText
        {
            get { return (string)GetValue(ValueTextProperty); }
            set { SetValue(ValueTextProperty, value); }
        }
    }
}
