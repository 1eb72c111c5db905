/*
 * Renders ManualDateEntry as a standard Android entry whose background is set to transparent,
 * replacing the native background drawable.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Widget;
using EvraTo.Mobile.Seafarer.CustomControls;
using EvraTo.Mobile.Seafarer.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ManualDateEntry), typeof(ManualDateEntryRenderer))]
namespace EvraTo.Mobile.Seafarer.Droid.Renderers
{
    public class ManualDateEntryRenderer : EntryRenderer
    {
        public ManualDateEntryRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            // The check covers element changes for which no native view was created.
            if (Control != null)
            {
                //Unfocused background color transparent to iOS
                Control.SetBackgroundColor(Android.Graphics.Color.Transparent);
            }
        }
    }
}
