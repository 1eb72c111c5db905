/*
 * Styles a CustomEditor with a rectangular 1 px border in its BorderColor, rounded by its
 * CornerRadius, and shows its Placeholder as the native hint, tinted with PlaceholderColor unless
 * that is the default. The styling runs only when an element attaches with no previous element,
 * and later property changes are not reapplied here.
 */
using System;
using System.ComponentModel;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using EvraTo.Mobile.Seafarer.CustomControls;
using EvraTo.Mobile.Seafarer.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CustomEditor), typeof(CustomEditorRenderer))]

namespace EvraTo.Mobile.Seafarer.Droid.Renderers
{
    public class CustomEditorRenderer : EditorRenderer
    {
        public CustomEditorRenderer(Context context) : base(context)
        {
        }

        public static void Init()
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);
            if (Element == null)
                return;

            if (e.OldElement == null)
            {
                var element = (CustomEditor)Element;

                GradientDrawable gd = new GradientDrawable();
                gd.SetShape(ShapeType.Rectangle);
                gd.SetStroke(1, element.BorderColor.ToAndroid());
                // GradientDrawable takes its corner radius in pixels, so the value is used as
                // pixels after conversion to float.
                gd.SetCornerRadius(Convert.ToSingle(element.CornerRadius));
                Control.SetBackground(gd);
                Control.Hint = element.Placeholder;
                if (!element.PlaceholderColor.IsDefault)
                    Control.SetHintTextColor(element.PlaceholderColor.ToAndroid());

            }
        }
    }
}
