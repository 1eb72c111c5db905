/*
 * Restricts numeric entries to the digits 0 to 9, the comma and the period by replacing the native
 * key listener with a DigitsKeyListener, so other characters, a minus sign included, are not
 * accepted. Nothing changes when there is no native control.
 */
using EvraTo.Mobile.Seafarer.CustomControls;
using EvraTo.Mobile.Seafarer.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using NumbersKeyboard = Android.Text.Method.DigitsKeyListener;

[assembly: ExportRenderer(typeof(CustomNumericEntry), typeof(CustomNumericEntryRender))]
namespace EvraTo.Mobile.Seafarer.Droid.Renderers
{
    public class CustomNumericEntryRender : EntryRenderer
    {
        public CustomNumericEntryRender(Android.Content.Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            if (this.Control == null)
                return;

            this.Control.KeyListener = NumbersKeyboard.GetInstance("1234567890," + ".");
        }
    }
}
