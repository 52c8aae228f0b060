// Stand-in for the Plugin.FirebaseCrashlytics package: crash reporting. It records the user id
// and sends nothing.
namespace Plugin.FirebaseCrashlytics
{
    public static class CrossFirebaseCrashlytics
    {
        public static IFirebaseCrashlytics Current { get; } = new FirebaseCrashlyticsImplementation();

        private class FirebaseCrashlyticsImplementation : IFirebaseCrashlytics
        {
            public string UserId { get; private set; }

            public void SetUserId(string userId)
            {
                UserId = userId;
            }

            public void HandleUncaughtException(bool shouldThrowFormattedException = true)
            {
            }

            public void SendUnsentReports()
            {
            }
        }
    }

    public interface IFirebaseCrashlytics
    {
        /// <summary>
        /// The id that crash reports are tied to (the last SetUserId).
        /// </summary>
        string UserId { get; }

        void SetUserId(string userId);

        void HandleUncaughtException(bool shouldThrowFormattedException = true);

        void SendUnsentReports();
    }
}
