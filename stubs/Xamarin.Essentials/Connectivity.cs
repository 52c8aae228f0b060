// Stand-in for the device's build of Xamarin.Essentials: Connectivity. The host is online
// (Internet) unless the HOST_NETWORK_ACCESS environment variable names another NetworkAccess
// value (e.g. "None").
using System;
using System.Threading;

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        Unknown = 0,
        None = 1,
        Local = 2,
        ConstrainedInternet = 3,
        Internet = 4
    }

    /// <summary>
    /// Unlike Xamarin.Essentials, whose event arguments also carry the connection profiles, these
    /// hold only the network access.
    /// </summary>
    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access)
        {
            NetworkAccess = access;
        }

        public NetworkAccess NetworkAccess { get; }
    }

    /// <summary>
    /// While the app listens to ConnectivityChanged, the setting is read once a second and a
    /// change is raised on the main thread.
    /// </summary>
    public static class Connectivity
    {
        public const string NetworkAccessVariable = "HOST_NETWORK_ACCESS";

        private static readonly object Lock = new object();
        private static EventHandler<ConnectivityChangedEventArgs> _changed;
        private static Timer _timer;
        private static NetworkAccess _last;

        public static NetworkAccess NetworkAccess
        {
            get
            {
                var value = Environment.GetEnvironmentVariable(NetworkAccessVariable);
                return !string.IsNullOrEmpty(value) && Enum.TryParse(value, true, out NetworkAccess access) ? access : NetworkAccess.Internet;
            }
        }

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged
        {
            add
            {
                lock (Lock)
                {
                    if (_changed == null)
                    {
                        _last = NetworkAccess;
                        _timer = new Timer(_ => _Poll(), null, 1000, 1000);
                    }

                    _changed += value;
                }
            }
            remove
            {
                lock (Lock)
                {
                    _changed -= value;
                    if (_changed == null && _timer != null)
                    {
                        _timer.Dispose();
                        _timer = null;
                    }
                }
            }
        }

        private static void _Poll()
        {
            EventHandler<ConnectivityChangedEventArgs> handler;
            var access = NetworkAccess;
            lock (Lock)
            {
                if (access == _last)
                {
                    return;
                }

                _last = access;
                handler = _changed;
            }

            if (handler != null)
            {
                MainThread.BeginInvokeOnMainThread(() => handler(null, new ConnectivityChangedEventArgs(access)));
            }
        }
    }
}
