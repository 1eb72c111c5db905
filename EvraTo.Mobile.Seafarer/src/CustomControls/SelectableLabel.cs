/*
 * Subclasses the Xamarin.Forms Editor without adding any members, giving it a separate type.
 */
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.CustomControls
{
    public class SelectableLabel : Editor
    {
        public SelectableLabel()
        {
        }
    }
}
