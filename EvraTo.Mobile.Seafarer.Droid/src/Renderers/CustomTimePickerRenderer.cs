/*
 * Removes the native time picker's background and sets margins and padding to zero on both the
 * control and the renderer, using one MarginLayoutParams copied from the control's own parameters,
 * so only the time text remains. All of this is skipped when there is no native control.
 */
using Android.Content;
using Android.Views;
using EvraTo.Mobile.Seafarer.CustomControls;
using EvraTo.Mobile.Seafarer.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CustomTimePicker), typeof(CustomTimePickerRenderer))]

namespace EvraTo.Mobile.Seafarer.Droid.Renderers
{
    public class CustomTimePickerRenderer : TimePickerRenderer
    {
        CustomTimePicker element;

        public CustomTimePickerRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<TimePicker> e)
        {
            base.OnElementChanged(e);

            if(Control != null)
            {
                Control.Background = null;
                var lp = new ViewGroup.MarginLayoutParams(Control.LayoutParameters);
                lp.SetMargins(0, 0, 0, 0);
                this.LayoutParameters = lp;
                Control.LayoutParameters = lp;
                Control.SetPadding(0, 0, 0, 0);
                this.SetPadding(0, 0, 0, 0);


            }
        }
    }
}
