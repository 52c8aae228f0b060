// Stand-in for the device's build of Xamarin.Essentials: Preferences, kept in
// preferences.json in the host's data folder (see HostData).
using System;
using Newtonsoft.Json.Linq;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Values are kept per shared name; a null or blank shared name is the default container.
    /// A DateTime is stored as its ToBinary() value, as on the phone. Setting a null string
    /// removes the key.
    /// </summary>
    public static class Preferences
    {
        private static readonly HostStore Store = new HostStore("preferences.json");

        public static string Get(string key, string defaultValue, string sharedName) =>
            Store.Get(_Container(sharedName), key) is JValue value && value.Type == JTokenType.String ? (string)value : defaultValue;

        public static void Set(string key, string value, string sharedName) =>
            Store.Set(_Container(sharedName), key, value == null ? null : new JValue(value));

        public static bool Get(string key, bool defaultValue, string sharedName) =>
            Store.Get(_Container(sharedName), key) is JValue value && value.Type == JTokenType.Boolean ? (bool)value : defaultValue;

        public static void Set(string key, bool value, string sharedName) =>
            Store.Set(_Container(sharedName), key, new JValue(value));

        public static int Get(string key, int defaultValue, string sharedName) =>
            Store.Get(_Container(sharedName), key) is JValue value && value.Type == JTokenType.Integer ? (int)value : defaultValue;

        public static void Set(string key, int value, string sharedName) =>
            Store.Set(_Container(sharedName), key, new JValue(value));

        public static DateTime Get(string key, DateTime defaultValue, string sharedName) =>
            Store.Get(_Container(sharedName), key) is JValue value && value.Type == JTokenType.Integer ? DateTime.FromBinary((long)value) : defaultValue;

        public static void Set(string key, DateTime value, string sharedName) =>
            Store.Set(_Container(sharedName), key, new JValue(value.ToBinary()));

        /// <summary>
        /// Removes the key from the default container.
        /// </summary>
        public static void Remove(string key) =>
            Store.Set(string.Empty, key, null);

        private static string _Container(string sharedName) =>
            string.IsNullOrWhiteSpace(sharedName) ? string.Empty : sharedName;
    }
}
