/*
 * Runs an action on the main thread: synchronously when already on it, otherwise queued through
 * Xamarin.Essentials.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks.Sources;
using Xamarin.Essentials;

namespace Common.Models
{
    public static class ExtendedMainThread
    {
        private static int _counter = 0;

        public static void BeginInvokeOnMainThread(Action action,
            [CallerMemberName]
            string methodName = "",
            [CallerFilePath]
            string sourceFilePath = "",
            [CallerLineNumber]
            int line = 0)
        {
            // On this path the action has finished before the method returns; the queued path
            // returns immediately.
            if (MainThread.IsMainThread)
            {
                action.Invoke();
            }
            else
            {
                MainThread.BeginInvokeOnMainThread(action);
            }
        }
    }
}
