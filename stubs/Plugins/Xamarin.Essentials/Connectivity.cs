// Stand-in for Xamarin.Essentials Connectivity: the phone's network state, switched by the Host (airplane mode on/off).
using System;

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        None,
        Internet
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access) => NetworkAccess = access;

        public NetworkAccess NetworkAccess { get; }
    }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess { get; private set; } = NetworkAccess.Internet;

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        // The Host's airplane-mode switch: a change of state is told to the ConnectivityChanged handlers on the main thread.
        public static void SetNetworkAccess(NetworkAccess access)
        {
            if (access == NetworkAccess)
                return;
            NetworkAccess = access;
            var args = new ConnectivityChangedEventArgs(access);
            MainThread.BeginInvokeOnMainThread(() => ConnectivityChanged?.Invoke(null, args));
        }
    }
}
