/*
 * Reports page views, clicks, calls and errors, sending events to both Gemius and Firebase and
 * errors to Firebase only. Event names are built from fixed format strings around the caller
 * type's full name. _Properties attaches the signed-in user id when Auth.Id is non-empty.
 */
using Common.Models;
using System;
using System.Collections.Generic;

namespace Common.Helpers
{
    public static class Reports
    {
        private const string KeyUserId = "uid";
        private const string KeyUrl = "url";
        private const string KeyDetails = "details";

        private const string EventCallFormat = "Call {0}:{1} ({2})";
        private const string EventClickFormat = "Click {0} ({1})";
        private const string EventPageFormat = "Page {0} ({1})";

        /// <summary>
        /// E.g. type Foo.Bar, group load and message empty list give Assert failed (Foo.Bar@load):
        /// empty list.
        /// </summary>
        private const string ExceptionFormat = "Assert failed ({0}@{1}): {2}";

        public static void Page(Type obj, string title)
        {
            var eventName = string.Format(EventPageFormat, obj.FullName, title);
            var properties = _Properties();

            Gemius.Page(eventName, properties);
            Firebase.Page(obj, title);
        }

        /// <summary>
        /// Reports only when the condition is false, as a new Exception carrying the formatted text
        /// and no properties.
        /// </summary>
        public static void Assert(bool condition, Type obj, string group, string message)
        {
            if (condition)
            {
                return;
            }

            Firebase.TrackError(new Exception(string.Format(ExceptionFormat, obj.FullName, group, message)));
        }

        public static void Call(Type obj, string action, string url, string title)
        {
            var eventName = string.Format(EventCallFormat, obj.FullName, action, title);
            var properties = _Properties(KeyUrl, url);

            Gemius.Action(eventName, properties);
            Firebase.Call(obj, action, url, title);
        }

        /// <summary>
        /// Unlike Page and Call, this sends an empty property set, so no user id is attached.
        /// </summary>
        public static void Click(Type sender, string button)
        {
            var eventName = string.Format(EventClickFormat, sender.FullName, button);
            var properties = new Dictionary<string, string>();

            Gemius.Action(eventName, properties);
            Firebase.Click(sender, button);
        }

        public static void Exception(Exception e, string details = null)
        {
            var properties = !string.IsNullOrEmpty(details) ? _Properties(KeyDetails, details) : _Properties();

            Firebase.TrackError(e, properties);
        }

        /// <summary>
        /// Adds uid only for a non-empty Auth.Id, and the extra pair only when both key and value
        /// are non-empty, so a Call with a null url adds no url entry.
        /// </summary>
        private static Dictionary<string, string> _Properties(string key = null, string val = null)
        {
            var data = new Dictionary<string, string>();
            
            var userId = Auth.Id;
            
            if (!string.IsNullOrEmpty(userId))
            {
                data.Add(KeyUserId, userId);
            }

            if (!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(val))
            {
                data.Add(key, val);
            }

            return data;
        }
        
        /// <summary>
        /// The report text is attached under the key report, with no user id.
        /// </summary>
        public static void UserError(string report)
        {
            Firebase.TrackError(new Exception("user reported exception"), new Dictionary<string, string>{ { "report", report } });
        }
        
    }
}
