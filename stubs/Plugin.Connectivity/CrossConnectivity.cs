// Stand-in for Plugin.Connectivity: CrossConnectivity.Current, settable, by default connected, with a settable state.
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        /// <summary>The connectivity implementation; launchers and tests may replace it.</summary>
        public static IConnectivity Current { get; set; } = new ConnectivityImplementation();
    }

    /// <summary>The default implementation: connected until told otherwise.</summary>
    public class ConnectivityImplementation : IConnectivity
    {
        private bool _isConnected = true;

        public event ConnectivityChangedEventHandler ConnectivityChanged;

        /// <summary>The network state; setting a new value raises <see cref="ConnectivityChanged"/>.</summary>
        public bool IsConnected
        {
            get { return _isConnected; }
            set
            {
                if (_isConnected == value)
                {
                    return;
                }
                _isConnected = value;
                ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs { IsConnected = value });
            }
        }
    }
}
