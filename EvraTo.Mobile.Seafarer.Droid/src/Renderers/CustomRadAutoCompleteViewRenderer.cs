/*
 * Declares an empty internal class with no members and no base type other than object.
 */
using Android.Content;
using Android.Text;
using Android.Views;
using EvraTo.Mobile.Seafarer.CustomControls;
using EvraTo.Mobile.Seafarer.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace EvraTo.Mobile.Seafarer.Droid.Renderers
{
    class CustomRadAutoCompleteViewRenderer
    {
    }
}
