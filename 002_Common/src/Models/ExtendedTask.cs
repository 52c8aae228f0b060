/*
 * Returns Task.Delay for the given number of milliseconds, so callers await it exactly as they
 * would Task.Delay.
 */
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Common.Models
{
    public static class ExtendedTask
    {
        private static int _counter = 0;

        public static Task Delay(int millisecondsDelay,
            [CallerMemberName]
            string methodName = "",
            [CallerFilePath]
            string sourceFilePath = "",
            [CallerLineNumber]
            int line = 0)
        {
            return Task.Delay(millisecondsDelay);
        }        
    }
}
