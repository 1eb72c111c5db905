/*
 * Exports an effect under the name from nameof(LocationEffect), which is the identifier text
 * LocationEffect. Its attach and detach methods are empty, so applying it changes nothing on the
 * control.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using EvraTo.Mobile.Seafarer.CustomControls;
using EvraTo.Mobile.Seafarer.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AEditor = Android.Widget.EditText;

[assembly: ExportEffect(typeof(EditorAndroidEffect), nameof(LocationEffect))]

namespace EvraTo.Mobile.Seafarer.Droid.Renderers
{
    public class EditorAndroidEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
        }

        protected override void OnDetached()
        {
        }
    }
}
