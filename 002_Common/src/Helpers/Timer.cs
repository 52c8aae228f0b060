using System;
using System.Threading;
using Xamarin.Forms;

namespace Common.Helpers
{
    /// <summary>
    /// Repeating timer on Device.StartTimer: after Start the action runs every interval on the main
    /// thread until Stop. Stop takes effect before the next tick, also when called from the action;
    /// a later Start begins a new run.
    /// </summary>
    public class Timer
    {
        private readonly TimeSpan _interval;
        private readonly Action _action;
        private CancellationTokenSource _cancellation;

        public Timer(TimeSpan interval, Action action)
        {
            _interval = interval;
            _action = action;
        }

        public bool Running => _cancellation != null;

        public void Start()
        {
            if (Running)
                return;

            var cancellation = _cancellation = new CancellationTokenSource();

            Device.StartTimer(_interval, () =>
            {
                if (cancellation.IsCancellationRequested)
                    return false;

                _action?.Invoke();

                return !cancellation.IsCancellationRequested;
            });
        }

        public void Stop()
        {
            Interlocked.Exchange(ref _cancellation, null)?.Cancel();
        }
    }
}
