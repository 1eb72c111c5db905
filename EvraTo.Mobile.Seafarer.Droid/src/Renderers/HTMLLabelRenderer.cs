/*
 * Renders an HtmlLabel's text as HTML when its RenderHtml flag is set: the text is parsed into a
 * Spannable, and LinkMovementMethod makes its links tappable. Rendering runs when the element
 * attaches and again after each Text or IsVisible change, once the base renderer has handled that
 * change. A label with RenderHtml off, a hidden label, and a label whose Text is unset or empty
 * keep whatever the base renderer shows.
 */
using System;
using Android.Content;
using Android.Text;
using Android.Text.Method;
using Android.Widget;

using EvraTo.Mobile.Seafarer.CustomControls;
using EvraTo.Mobile.Seafarer.Droid.Renderers;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(HtmlLabel), typeof(HtmlLabelRenderer))]
namespace EvraTo.Mobile.Seafarer.Droid.Renderers
{
    public class HtmlLabelRenderer : LabelRenderer
    {
        public HtmlLabelRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            // Any exception from the first render is written to the console, and the label keeps
            // the base renderer's text.
            try
            {
                HtmlLabel view = (HtmlLabel)Element;
                TextView control = Control;

                UpdateUi(view, control);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Cannot underline Label. Error: {0}", ex.Message);
            }
        }

        private void UpdateUi(HtmlLabel view, TextView control)
        {
            if (view.RenderHtml)
            {
                RenderHtml(view, control);
            }
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == Xamarin.Forms.Label.TextProperty.PropertyName)
            {
                UpdateUi((HtmlLabel)Element, Control);
            }
            else if (e.PropertyName == VisualElement.IsVisibleProperty.PropertyName)
            {
                UpdateUi((HtmlLabel)Element, Control);
            }
        }

        private void RenderHtml(HtmlLabel view, TextView control)
        {
            if (view.IsVisible)
            {
                // IsSet is false while Text still holds its default value, so a label whose Text
                // was never assigned is skipped, just like an empty one.
                if (Element.IsSet(Xamarin.Forms.Label.TextProperty) && !string.IsNullOrEmpty(Element.Text))
                {
                    // For pre-Nougat (Android 7) devices, use the obsolete Html.FromHtml method
                    if ((int)Android.OS.Build.VERSION.SdkInt < 24)
                    {
                        control.SetText(Android.Text.Html.FromHtml(view.Text), TextView.BufferType.Spannable);
                    }
                    // For Nougat (Android 7) and newer devices, use the overloaded Html.FromHtml method
                    else
                    {
                        // ModeLegacy parses the same way as the single-argument call used on older
                        // versions, so output matches on both sides of the version check.
                        control.SetText(Android.Text.Html.FromHtml(view.Text, FromHtmlOptions.ModeLegacy), TextView.BufferType.Spannable);
                    }
                    control.MovementMethod = LinkMovementMethod.Instance;
                }
            }
        }
    }
}
