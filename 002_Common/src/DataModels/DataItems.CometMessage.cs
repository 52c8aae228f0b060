/*
 * Describes a message with sender, receiver, a type, a visibility flag and a free-form property
 * map. Two entries of that map are read back as strings.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Common.DataModels
{
    public class CometMessage
    {
        /// <summary>
        /// Property-map keys read by MessageId and ThreadId.
        /// </summary>
        public const string KeyMessageId = "MessageId";
        public const string KeyThreadId = "ThreadId";

        public int SenderId { get; set; }
        public int ReceiverId { get; set; }
        public string Guid { get; set; }
        public string MessageType { get; set; }
        public bool Visible { get; set; }
        public Dictionary<string, object> Properties { get; set; }

        public string MessageId()
        {
            return _Property(KeyMessageId);
        }
        public string ThreadId()
        {
            return _Property(KeyThreadId);
        }
        /// <summary>
        /// Returns null when key is empty, the map is null or the key is absent. Otherwise it
        /// returns the stored object's ToString, so a stored number 42 comes back as "42".
        /// </summary>
        private string _Property(string key)
        {
            if (string.IsNullOrEmpty(key) || Properties == null || !Properties.ContainsKey(key)) return null;
            return Properties[key].ToString();
        }
    }
}
