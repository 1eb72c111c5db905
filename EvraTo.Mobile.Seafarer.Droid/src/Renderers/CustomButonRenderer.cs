/*
 * Registered for the Xamarin.Forms Button type. It pushes the element's TextColor onto the native
 * button when the control is created and again after each IsEnabled change, running after the base
 * handling so the element's color is set last. A default TextColor is left alone, which keeps the
 * native color.
 */
using System.ComponentModel;
using Android.App;
using Android.Content.Res;
using Android.Graphics;
using EvraTo.Mobile.Seafarer.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Button), typeof(CustomButonRenderer))]

namespace EvraTo.Mobile.Seafarer.Droid.Renderers
{
    public class CustomButonRenderer : ButtonRenderer
    {
        public CustomButonRenderer(Android.Content.Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Button> args)
        {
            base.OnElementChanged(args);

            if(Control != null)
            {
                SetColors();
            }
        }
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            base.OnElementPropertyChanged(sender, args);
            if (args.PropertyName == "IsEnabled")
            {
                SetColors();
            }
        }

        void SetColors()
        {
            if (!Element.TextColor.IsDefault)
                Control.SetTextColor(Element.TextColor.ToAndroid());
        }
    }
}
