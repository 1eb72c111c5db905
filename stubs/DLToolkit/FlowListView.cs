// Stand-in for DLToolkit's FlowListView: a Xamarin.Forms list view.
using Xamarin.Forms;

namespace DLToolkit.Forms.Controls
{
    public class FlowListView : ListView
    {
        /// <summary>Called by the Android head at start-up; a plain list view needs no set-up.</summary>
        public static void Init()
        {
        }
    }
}
