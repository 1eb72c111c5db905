/*
 * When the element attaches and its placeholder has non-whitespace characters, the placeholder is
 * written as the native control's text; otherwise the base renderer's date text stays. No other
 * change is made to the base date picker.
 */
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using EvraTo.Mobile.Seafarer.CustomControls;
using EvraTo.Mobile.Seafarer.Droid.Renderers;

[assembly: ExportRenderer(typeof(ExtendedDatePicker), typeof(ExtendedDatePickerRenderer))]
namespace EvraTo.Mobile.Seafarer.Droid.Renderers
{
    public class ExtendedDatePickerRenderer : DatePickerRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<DatePicker> e)
        {
            base.OnElementChanged(e);

            var view = Element as ExtendedDatePicker;

            // Set the hint here            
            if (!string.IsNullOrWhiteSpace(view.Placeholder))
            {
                Control.Text = view.Placeholder;
            }        
        }
    }
}
