/*
 * Guards actions against repeated triggering. Each run sets a flag, invokes the action, then keeps
 * the flag set for a further delay before clearing it in finally. Calls that arrive in the
 * meantime only wait out the delay and return.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Common.Models
{
    public class SingleRunCommand
    {
        public const int Milliseconds = 1000;

        public static Command Create(Action execute, int milliseconds = Milliseconds)
        {
            // Captured by both lambdas, so each Command from Create has its own flag, and the
            // canExecute callback reports false while a run and its delay are in progress.
            var running = false;
            return new Command(async () =>
            {
                // A repeated tap while running only waits and returns, so execute is not run
                // again and the flag stays with the run that set it.
                if (running)
                {
                    await ExtendedTask.Delay(milliseconds);
                    return;
                }

                try
                {
                    running = true;
                    execute?.Invoke();
                    await ExtendedTask.Delay(milliseconds);
                }
                finally
                {
                    running = false;
                }
            },
            () => !running);
        }
    }

    public static class SingleRunFunction
    {
        public const int Milliseconds = 1000;
        /// <summary>
        /// Static and shared by both SingleRun overloads, so a run through either one blocks every
        /// other SingleRun call in the app until its delay ends.
        /// </summary>
        private static bool _running;

        public static async Task SingleRun(Action task, int milliseconds = Milliseconds)
        {
            if (_running)
            {
                await ExtendedTask.Delay(milliseconds);
                return;
            }
            try
            {
                _running = true;
                task.Invoke();
                await ExtendedTask.Delay(milliseconds);
            }
            finally
            {
                _running = false;
            }
        }

        public static async Task SingleRun(Func<Task> task, int milliseconds = Milliseconds)
        {
            if (_running)
            {
                await ExtendedTask.Delay(milliseconds);
                return;
            }
            try
            {
                _running = true;
                // The task is awaited before the delay, so the flag covers the task's full
                // duration plus the delay; if the task throws, finally clears the flag and the
                // exception reaches the caller without the delay.
                await task();
                await ExtendedTask.Delay(milliseconds);
            }
            finally
            {
                _running = false;
            }
        }
    }
}
