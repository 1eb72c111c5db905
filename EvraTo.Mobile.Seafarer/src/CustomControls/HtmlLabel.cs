/*
 * Extends the Xamarin.Forms Label with a bindable boolean RenderHtml flag that the binding system
 * can set.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvraTo.Mobile.Seafarer.CustomControls
{
    public class HtmlLabel : Label
    {
        /// <summary>
        /// Defaults to true; OneWay means a bound source updates the flag, never the reverse.
        /// </summary>
        public static readonly BindableProperty RenderHtmlProperty =
                 BindableProperty.Create("RenderHtml", typeof(bool), typeof(HtmlLabel), true, BindingMode.OneWay);

        public bool RenderHtml
        {
            get { return (bool)GetValue(RenderHtmlProperty); }
            set { SetValue(RenderHtmlProperty, value); }
        }
    }
}
