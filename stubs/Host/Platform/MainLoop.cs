// Stands in for the phone's UI thread (Android's main Looper): one thread runs every posted
// callback in order, and it is the SynchronizationContext of that thread.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;

namespace Host.Platform
{
    public sealed class MainLoop : SynchronizationContext
    {
        private readonly BlockingCollection<(SendOrPostCallback Callback, object State, bool Quiet)> _queue =
            new BlockingCollection<(SendOrPostCallback, object, bool)>();

        private readonly Thread _thread;

        public static MainLoop Instance { get; private set; }

        /// <summary>
        /// Makes the calling thread the main thread.
        /// </summary>
        public MainLoop()
        {
            _thread = Thread.CurrentThread;
            Instance = this;
            SetSynchronizationContext(this);
        }

        public bool IsMainThread => Thread.CurrentThread == _thread;

        public override void Post(SendOrPostCallback d, object state) => _queue.Add((d, state, false));

        /// <summary>
        /// Posts work that doesn't count as activity when the loop waits to settle (timer and
        /// animation ticks).
        /// </summary>
        public void PostQuiet(Action action) => _queue.Add((_ => action(), null, true));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsMainThread)
            {
                d(state);
                return;
            }

            using var done = new ManualResetEventSlim();
            Exception error = null;
            Post(_ =>
            {
                try { d(state); }
                catch (Exception e) { error = e; }
                finally { done.Set(); }
            }, null);
            done.Wait();
            if (error != null)
                throw error;
        }

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>
        /// Runs one callback if one comes within the timeout; true if it counted as activity.
        /// </summary>
        public bool RunOnce(int timeoutMs)
        {
            if (!_queue.TryTake(out var item, timeoutMs))
                return false;

            try
            {
                item.Callback(item.State);
            }
            catch (Exception e)
            {
                // On a phone this would end the app; here it is reported and the loop goes on.
                Console.Error.WriteLine("host: unhandled exception on the main thread: " + e);
            }

            return !item.Quiet;
        }

        /// <summary>
        /// Runs callbacks until no activity for idleMs, or maxMs in all.
        /// </summary>
        public void RunUntilIdle(int idleMs = 400, int maxMs = 10000)
        {
            var clock = Stopwatch.StartNew();
            var last = 0L;
            while (clock.ElapsedMilliseconds - last < idleMs && clock.ElapsedMilliseconds < maxMs)
                if (RunOnce(20))
                    last = clock.ElapsedMilliseconds;
        }

        public void RunFor(int ms)
        {
            var clock = Stopwatch.StartNew();
            while (clock.ElapsedMilliseconds < ms)
                RunOnce((int)Math.Max(1, Math.Min(20, ms - clock.ElapsedMilliseconds)));
        }
    }
}
