using Common.Models;

namespace Common.Helpers
{
    /// <summary>
    /// Settings that views read through Parameters.
    /// </summary>
    public static class LocaleSettings
    {
        public static readonly LocaleParameters Parameters = new LocaleParameters();

        public class LocaleParameters
        {
            /// <summary>
            /// Milliseconds a SingleRunCommand ignores repeated taps; the same as its default.
            /// </summary>
            public int WaitingTimeSingleRunCommand => SingleRunCommand.Milliseconds;
        }
    }
}
