// Stand-in for the device's build of Xamarin.Essentials: MainThread on the host's main loop.
using System;
using System.Threading;

namespace Xamarin.Essentials
{
    /// <summary>
    /// The main thread is the host's main loop: the first SynchronizationContext found current on
    /// a thread that asks (the host touches IsMainThread once on its loop when it starts). Until
    /// there is one, every thread counts as the main thread and actions run inline.
    /// </summary>
    public static class MainThread
    {
        private static SynchronizationContext _mainLoop;

        public static bool IsMainThread
        {
            get
            {
                var current = SynchronizationContext.Current;
                if (_mainLoop == null && current != null)
                {
                    Interlocked.CompareExchange(ref _mainLoop, current, null);
                }

                return _mainLoop == null || current == _mainLoop;
            }
        }

        public static void BeginInvokeOnMainThread(Action action)
        {
            if (IsMainThread)
            {
                action();
            }
            else
            {
                _mainLoop.Post(_ => action(), null);
            }
        }
    }
}
