/*
 * A Xamarin.Forms content view for a guidance popup that exposes two bindable properties: HTML
 * text, stored as a plain string and returned as a web view source, and a flag for the FAQ button.
 */
using Behaviors;
using EvraTo.Mobile.Seafarer.Behaviors;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace EvraTo.Mobile.Seafarer.CustomControls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomCMSGuidancePopUpView : ContentView
    {
		public CustomCMSGuidancePopUpView()
		{
			InitializeComponent();
		}

        /// <summary>
        /// Stores a string, not a WebViewSource, and defaults to null.
        /// </summary>
        public static readonly BindableProperty CmsGuidanceHtmlContentProperty =
            BindableProperty.Create(
                propertyName: nameof(CmsGuidanceHtmlContent),
                returnType: typeof(string),
                declaringType: typeof(CustomCMSGuidancePopUpView),
                defaultValue: null);

        /// <summary>
        /// This property specifies the content displayed in Cms guidance popup
        /// </summary>
        public WebViewSource CmsGuidanceHtmlContent
        {
            // Each read builds a new HtmlWebViewSource from the stored string, so two reads never
            // return the same instance.
            get => new HtmlWebViewSource
            {
                Html = (string)GetValue(CmsGuidanceHtmlContentProperty),
            };
            
            set
            {
                // A null value or any source that is not an HtmlWebViewSource stores null.
                SetValue(CmsGuidanceHtmlContentProperty, (value as HtmlWebViewSource)?.Html);
            }
        }

        /// <summary>
        /// Defaults to false, so the FAQ button is off unless a binding sets it.
        /// </summary>
        public static readonly BindableProperty ShowFAQButtonProperty =
            BindableProperty.Create(
                propertyName: nameof(ShowFAQButton),
                returnType: typeof(bool),
                declaringType: typeof(CustomCMSGuidancePopUpView),
                defaultValue: false);

        /// <summary>
        /// This property specifies the visibility of View FAQ button
        /// </summary>
        public bool ShowFAQButton
        {
            get => (bool)GetValue(ShowFAQButtonProperty);
            set
            {
                SetValue(ShowFAQButtonProperty, value);
            }
        }
    }
}
