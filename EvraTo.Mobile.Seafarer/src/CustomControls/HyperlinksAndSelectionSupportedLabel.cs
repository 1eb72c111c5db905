/*
 * Label subclass that adds no members or behaviour of its own.
 */
using Xamarin.Forms;


namespace EvraTo.Mobile.Seafarer.CustomControls
{
    public class HyperlinksAndSelectionSupportedLabel : Label
    {
        public HyperlinksAndSelectionSupportedLabel()
        {

        }
    }
}
