/*
 * Renders the shared CustomLabel as the stock Android label and underlines it through the TextView
 * paint flags when IsUnderline is set. The underline is applied only when the element is attached.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Widget;
using EvraTo.Mobile.Seafarer.CustomControls;
using EvraTo.Mobile.Seafarer.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CustomLabel), typeof(CustomLabelRenderer))]
namespace EvraTo.Mobile.Seafarer.Droid.Renderers
{
    public class CustomLabelRenderer : LabelRenderer
    {
        public CustomLabelRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {

            base.OnElementChanged(e);

            try
            {

                // A missing element or control leads to an exception that the catch logs, leaving
                // the label without an underline.
                var view = (CustomLabel)Element;
                var control = (TextView)Control;

                UpdateUi(view, control);
            }
            catch (Exception exception)
            {
                System.Console.WriteLine("Cannot underline Label. Error: {0}", exception.Message);

            }


        }






        private void UpdateUi(CustomLabel view, TextView control)
        {

            if (view.IsUnderline)
            {
                // The flag is only ever added here, so a later change of IsUnderline to false is
                // not reflected.
                control.PaintFlags |= PaintFlags.UnderlineText;
            }
        }

    }
}
