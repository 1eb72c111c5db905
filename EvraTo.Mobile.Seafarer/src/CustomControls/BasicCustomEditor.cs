/*
 * Subclasses the Xamarin.Forms Editor without adding any behavior.
 */
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.CustomControls
{
    public class BasicCustomEditor : Editor
    {
        public BasicCustomEditor()
        {
        }
    }
}
