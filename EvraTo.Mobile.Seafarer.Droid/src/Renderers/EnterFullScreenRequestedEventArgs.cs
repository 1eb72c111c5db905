using System;
using Android.Views;

namespace EvraTo.Mobile.Seafarer.Droid.Renderers
{
    /// <summary>
    /// Enter full screen requested event args.
    /// </summary>
    public class EnterFullScreenRequestedEventArgs : EventArgs
    {
        /// <summary>
        /// Carries the native view that asked to go full screen.
        /// </summary>
        public EnterFullScreenRequestedEventArgs(View view)
        {
            View = view;
        }

        public View View { get; }
    }
}
