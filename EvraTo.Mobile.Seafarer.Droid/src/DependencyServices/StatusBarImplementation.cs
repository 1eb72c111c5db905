using Android.Views;
using EvraTo.Mobile.Seafarer.Interface;
using EvraTo.Mobile.Seafarer.Services.Helpers;

namespace EvraTo.Mobile.Seafarer.Droid.DependencyServices
{
    /// <summary>
    /// Hides the status bar by making the activity's window full screen. Whether it is hidden is
    /// kept under Key.StatusBarHidden, so every instance sees the same state.
    /// </summary>
    public class StatusBarImplementation : IStatusBar
    {
        public bool IsHidden
        {
            get => AppProperties.GetProperty<bool>(Key.StatusBarHidden);
            set
            {
                if (value)
                    HideStatusBar();
                else
                    ShowStatusBar();
            }
        }

        public void HideStatusBar()
        {
            MainActivity.Instance?.Window.AddFlags(WindowManagerFlags.Fullscreen);
            AppProperties.SetAppProperty(Key.StatusBarHidden, true);
        }

        public void ShowStatusBar()
        {
            MainActivity.Instance?.Window.ClearFlags(WindowManagerFlags.Fullscreen);
            AppProperties.SetAppProperty(Key.StatusBarHidden, false);
        }
    }
}
