/*
 * Tints an entry's native background white and, for email-keyboard entries, checks the address
 * when focus leaves. An address the element reports as not valid gets a red 5 px rectangular
 * border with the tint removed, and a valid one gets its original background and the white tint
 * back. The original is saved at attach time as the background's currently shown drawable, so it
 * can be restored after the red border replaced it.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using EvraTo.Mobile.Seafarer.CustomControls;
using EvraTo.Mobile.Seafarer.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Android.Graphics.Color;

[assembly: ExportRenderer(typeof(CustomEntry), typeof(CustomEntryRenderer))]

namespace EvraTo.Mobile.Seafarer.Droid.Renderers
{
    public class CustomEntryRenderer : EntryRenderer
    {
        Drawable drawable;

        public CustomEntryRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Entry> e)
        {
            base.OnElementChanged(e);
            if (Control != null)
            {
                Control.BackgroundTintList = ColorStateList.ValueOf(Color.White);

                if (e.NewElement.Keyboard == Keyboard.Email)
                {
                    e.NewElement.Unfocused += NewElement_Unfocused;
                    drawable = Control.Background.Current;

                }
            }
        }

        private void NewElement_Unfocused(object sender, FocusEventArgs e)
        {

            var customEntry = (CustomEntry)sender;
            if (customEntry.Keyboard == Keyboard.Email)
            {
                if (!customEntry.IsEmailValid)
                {
                    // The tint is cleared so the red stroke shows in its own colour; the valid
                    // branch puts the white tint back.
                    Control.BackgroundTintList = null;

                    GradientDrawable gd = new GradientDrawable();
                    gd.SetShape(ShapeType.Rectangle);
                    gd.SetStroke(5, Color.Rgb(222,27,9));
                    Control.SetBackground(gd);
                }
                else
                {
                    Control.SetBackground(drawable);
                    Control.BackgroundTintList = ColorStateList.ValueOf(Color.White);
                }
            }
        }
    }
}
