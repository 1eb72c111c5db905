/*
 * Defines a Xamarin.Forms ViewCell subclass that adds nothing beyond base ViewCell behavior.
 */
using Xamarin.Forms;

namespace EvraTo.Mobile.Seafarer.CustomControls
{
    public class NonSelectableListView : ViewCell
    {
        public NonSelectableListView()
        {
        }

    }
}
