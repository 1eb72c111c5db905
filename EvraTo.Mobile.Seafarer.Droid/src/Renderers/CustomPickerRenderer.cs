/*
 * Strips the native picker down to its text: the background is removed, and margins and padding
 * are set to zero on both the native control and the renderer. When IsEnabled changes, the text
 * turns black if enabled and dark grey if disabled; this is set only on that property change, not
 * at creation.
 */
using System;
using System.ComponentModel;
using Android.Content;
using Android.Views;
using Android.Widget;
using EvraTo.Mobile.Seafarer.CustomControls;
using EvraTo.Mobile.Seafarer.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;

[assembly: ExportRenderer(typeof(CustomPicker), typeof(CustomPickerRenderer))]

namespace EvraTo.Mobile.Seafarer.Droid.Renderers
{
    public class CustomPickerRenderer : Xamarin.Forms.Platform.Android.AppCompat.PickerRenderer
    {
        CustomPicker element;
        public CustomPickerRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);
            
            if (Control != null)
            {
                Control.Background = null;
            }

            // One MarginLayoutParams, copied from the control's existing parameters, is given to
            // both the renderer and the control, so both keep the copied width and height with
            // zero margins.
            var lp = new ViewGroup.MarginLayoutParams(Control.LayoutParameters);
            lp.SetMargins(0, 0, 0, 0);
            this.LayoutParameters = lp;
            Control.LayoutParameters = lp;
            Control.SetPadding(0, 0, 0, 0);
            this.SetPadding(0, 0, 0, 0);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName.Equals("IsEnabled"))
            {
                if (Control != null)
                {
                    if (Element.IsEnabled)
                        Control.SetTextColor(Android.Graphics.Color.Black);
                    else
                        Control.SetTextColor(Android.Graphics.Color.DarkGray);
                }
            }
        }
    }
}
