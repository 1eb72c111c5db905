/*
 * An Android platform effect that makes the background of the control it is attached to
 * transparent. It is registered under the resolution group name plus its own class name, so shared
 * code resolves it by that combined name.
 */
using Android.AccessibilityServices;
using EvraTo.Mobile.Seafarer.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ResolutionGroupName("EvraTo.Mobile.Seafarer.Droid")]
[assembly: ExportEffect(typeof(RadAutoCompleteViewAndroidEffect), nameof(RadAutoCompleteViewAndroidEffect))]
namespace EvraTo.Mobile.Seafarer.Droid.Renderers
{
    using Android.Graphics;

    /// <summary>
    /// Rad auto complete view android effect.
    /// </summary>
    internal class RadAutoCompleteViewAndroidEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
            if (Control != null)
            {
                Control.SetBackgroundColor(Color.Transparent);
            }
        }

        /// <summary>
        /// Nothing is restored on detach, so the background stays transparent.
        /// </summary>
        protected override void OnDetached()
        {
        }
    }
}
