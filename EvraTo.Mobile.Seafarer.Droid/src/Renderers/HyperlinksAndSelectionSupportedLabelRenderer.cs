/*
 * Replaces the native view of a HyperlinksAndSelectionSupportedLabel with a new TextView that
 * detects links, allows text selection and copies the label's text, color and font size. Later
 * text changes are written into that same TextView through OnElementPropertyChanged.
 */
using System.ComponentModel;
using Android.Text.Util;
using Android.Views;
using Android.Widget;
using EvraTo.Mobile.Seafarer.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace EvraTo.Mobile.Seafarer.Droid.Renderers
{
    internal class HyperlinksAndSelectionSupportedLabelRenderer : LabelRenderer
    {
        private TextView textView;

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Label> e)
        {
            base.OnElementChanged(e);

            var hyperlinksAndSelectionSupportedLabel = (HyperlinksAndSelectionSupportedLabel)Element;

            // Covers detaching, when the new element is null.
            if (hyperlinksAndSelectionSupportedLabel == null)
            {
                return;
            }

            // A new TextView is built on each element change, and the field keeps the latest one
            // for text updates.
            textView = new TextView(Forms.Context);
            textView.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            // A default color leaves the TextView's theme color in place.
            if (!hyperlinksAndSelectionSupportedLabel.TextColor.IsDefault)
                textView.SetTextColor(hyperlinksAndSelectionSupportedLabel.TextColor.ToAndroid());
            textView.Enabled = true;
            textView.Focusable = true;
            textView.LongClickable = true;
            textView.SetTextIsSelectable(true);
            // Web addresses, emails, phone numbers and map addresses in the text become tappable
            // links.
            textView.AutoLinkMask = MatchOptions.All;
            textView.Text = hyperlinksAndSelectionSupportedLabel.Text;
            // FontSize is applied in dip, e.g. 14 becomes 14 dip.
            textView.SetTextSize(Android.Util.ComplexUnitType.Dip, (float)hyperlinksAndSelectionSupportedLabel.FontSize);

            SetNativeControl(textView);

        }
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Xamarin.Forms.Label.TextProperty.PropertyName)
            {
                if (Control != null && Element != null)
                {
                    // Blank or null text is skipped, so clearing the label keeps the old text on
                    // screen.
                    if (!string.IsNullOrWhiteSpace(Element.Text))
                    {
                        textView.Text = Element.Text;
                    }
                }
            }
        }
    }
}
