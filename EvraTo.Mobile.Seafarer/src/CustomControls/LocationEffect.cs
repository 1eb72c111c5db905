using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.CustomControls
{
    /// <summary>
    /// Routing effect the Android head exports as EditorAndroidEffect.
    /// </summary>
    public class LocationEffect : RoutingEffect
    {
        public LocationEffect()
            : base("EvraTo.Mobile.Seafarer.Droid." + nameof(LocationEffect))
        {
        }
    }
}
