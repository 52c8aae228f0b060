/*
 * Sends errors, events and screen views to Firebase Analytics; errors and events take string
 * parameters and an optional user id that defaults to null.
 */
using System;
using System.Collections.Generic;

namespace Common.Services
{
    public interface IFirebaseAnalyticsService
    {
        void LogError(Exception exception, IDictionary<string, string> parameters, string userId = null);
        void LogEvent(string eventId, IDictionary<string, string> parameters, string userId = null);
        void LogScreen(string screenName, string screenClass);
    }
}
