/*
 * Gives entries a rectangular 5 px border whose colour shows their state: light grey when empty or
 * accepted, muted green while text is present, and red when an email entry loses focus holding
 * text the element reports as not valid. Handlers are chosen from the element's keyboard at attach
 * time. Email entries get the text and email-focus handlers, while password or numeric entries get
 * the text handler and a focus handler that resets the border to grey. Each handler builds a new
 * GradientDrawable.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using EvraTo.Mobile.Seafarer.CustomControls;
using EvraTo.Mobile.Seafarer.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Android.Graphics.Color;

[assembly: ExportRenderer(typeof(CustomEmailEntry), typeof(CustomEmailEntryRenderer))]

namespace EvraTo.Mobile.Seafarer.Droid.Renderers
{
    public class CustomEmailEntryRenderer : EntryRenderer
    {
        Drawable drawable;

        public CustomEmailEntryRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            if (Control != null)
            {
                GradientDrawable gd = new GradientDrawable();
                gd.SetShape(ShapeType.Rectangle);
                gd.SetStroke(5, Color.Rgb(229, 229, 229));
                Control.SetBackground(gd);

                // The email test comes first, so an email-keyboard entry that is also a password
                // gets the email handlers; any other entry keeps the grey border and gets no
                // handlers.
                if (e.NewElement.Keyboard == Keyboard.Email)
                {
                    e.NewElement.Unfocused += NewElement_EmailUnfocused;
                    e.NewElement.TextChanged += NewElement_TextChanged;
                    drawable = Control.Background.Current;

                }
                else if(e.NewElement.IsPassword || e.NewElement.Keyboard == Keyboard.Numeric)
                {
                    e.NewElement.TextChanged += NewElement_TextChanged;
                    e.NewElement.Unfocused += NewElement_PasswordUnfocused;
                    drawable = Control.Background.Current;
                }
            }
        }

        /// <summary>
        /// Leaving a password or numeric entry resets the border to grey whatever its text,
        /// replacing the green one set while typing.
        /// </summary>
        private void NewElement_PasswordUnfocused(object sender, FocusEventArgs e)
        {
            GradientDrawable gd = new GradientDrawable();
            gd.SetShape(ShapeType.Rectangle);
            gd.SetStroke(5, Color.Rgb(229, 229, 229));
            Control.SetBackground(gd);
        }

        /// <summary>
        /// Runs on every text change: any non-empty text shows the green border, and clearing the
        /// text brings back grey.
        /// </summary>
        private void NewElement_TextChanged(object sender, TextChangedEventArgs e)
        {
            var customEntry = (CustomEmailEntry)sender;
            
            GradientDrawable gd = new GradientDrawable();
            gd.SetShape(ShapeType.Rectangle);
            if (!string.IsNullOrEmpty(customEntry.Text))
            {
                gd.SetStroke(5, Color.Rgb(102, 125, 107));
                Control.SetBackground(gd);
            }
            else {
                gd.SetStroke(5, Color.Rgb(229, 229, 229));
                Control.SetBackground(gd);
            }
        }

        private void NewElement_EmailUnfocused(object sender, FocusEventArgs e)
        {

            var customEntry = (CustomEmailEntry)sender;
            GradientDrawable gd = new GradientDrawable();
            gd.SetShape(ShapeType.Rectangle);
            if (string.IsNullOrEmpty(customEntry.Text))
            {
                gd.SetStroke(5, Color.Rgb(229, 229, 229));
                Control.SetBackground(gd);
            }

            // With text present, validity comes from the element's IsEmailValid; clearing
            // BackgroundTintList first stops a tint from recolouring the red stroke.
            if (customEntry.Keyboard == Keyboard.Email && !string.IsNullOrEmpty(customEntry.Text))
            {
                if (!customEntry.IsEmailValid)
                {
                    Control.BackgroundTintList = null;

                    gd.SetStroke(5, Color.Rgb(222, 27, 9));
                    Control.SetBackground(gd);
                }
                else
                {
                    gd.SetShape(ShapeType.Rectangle);
                    gd.SetStroke(5, Color.Rgb(229, 229, 229));
                    Control.SetBackground(gd);
                }
            }
        }
    }
}
