// Stand-in for Telerik's PullToRefresh (Telerik.XamarinForms.DataControls.PullToRefresh): a Xamarin.Forms
// RefreshView whose pull indicator shows while IsPullActive is set.
using Xamarin.Forms;

namespace Telerik.XamarinForms.DataControls.PullToRefresh
{
    public class PullToRefresh : RefreshView
    {
        public bool IsPullActive
        {
            get => IsRefreshing;
            set => IsRefreshing = value;
        }
    }
}
