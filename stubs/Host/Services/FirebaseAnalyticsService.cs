// Stands in for the Android head's IFirebaseAnalyticsService: events and screens are dropped.
using System;
using System.Collections.Generic;
using Common.Services;

namespace Host.Services
{
    public class FirebaseAnalyticsService : IFirebaseAnalyticsService
    {
        public void LogError(Exception exception, IDictionary<string, string> parameters, string userId = null)
        {
        }

        public void LogEvent(string eventId, IDictionary<string, string> parameters, string userId = null)
        {
        }

        public void LogScreen(string screenName, string screenClass)
        {
        }
    }
}
