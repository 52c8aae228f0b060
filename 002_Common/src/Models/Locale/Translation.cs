/*
 * Translates UI strings for the current locale, which is read from and written to
 * PropertyStorage.Locale. T looks a key up in TranslationResource under that locale and otherwise
 * returns the input unchanged, with a " [!]" marker added in debug mode for a non-default locale.
 * Culture maps the locale code to a culture name through the Cultures table. The extension T lets
 * code write "…".T().
 */
using System.Collections.Generic;

namespace Common.Models.Locale
{
    public static class Translation
    {
        public const string LocaleDefault = "";
        public const string LocaleEnglish = "eng";

        public static string Locale => PropertyStorage.Locale;

        /// <summary>
        /// The default locale is the empty string, so this is true only when the stored locale
        /// equals "".
        /// </summary>
        public static bool IsLocaleDefault => Locale == LocaleDefault;

        public static void SetLocale(string input)
        {
            PropertyStorage.Locale = input;
        }

        public static System.Globalization.CultureInfo Culture
        {
            get
            {
                // An empty or unknown locale falls back to the Cultures entry for the default key
                // "".
                if (!string.IsNullOrEmpty(PropertyStorage.Locale) &&
                    Cultures.TryGetValue(PropertyStorage.Locale, out var locale))
                {
                    return new System.Globalization.CultureInfo(locale);
                }

                return new System.Globalization.CultureInfo(Cultures[LocaleDefault]);
            }
        }

        public static string T(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return string.Empty;
            }

            // The default locale "" never reaches the resource lookup, because IsNullOrEmpty stops
            // it even though Locales has a "" key; default-locale strings are therefore the keys
            // themselves.
            if (!string.IsNullOrEmpty(PropertyStorage.Locale)
                && Locales.ContainsKey(PropertyStorage.Locale)
                // if translation string exists in json files
                && TranslationResource.Instance[PropertyStorage.Locale].ContainsKey(input))
            {
                return TranslationResource.Instance[PropertyStorage.Locale][input];
            }

            // Example: with locale "eng" and no "Hello" entry, release builds return "Hello" and
            // debug builds return "Hello [!]".
            if (!Settings.IsRunningDebugMode)
            {
                return input;
            }

            if (string.IsNullOrEmpty(PropertyStorage.Locale))
            {
                return input;
            }

            return $"{input} [!]";
        }

        public static readonly Dictionary<string, string> Locales = new Dictionary<string, string>
        {
            {LocaleDefault, "Lietuvių"},
            {LocaleEnglish, "English"},
        };

        public static readonly Dictionary<string, string> Cultures = new Dictionary<string, string>
        {
            {LocaleDefault, "lt-LT"},
            {LocaleEnglish, "lt-LT"},
        };
    }

    /// <summary>
    /// The extension form of Translation.T, "…".T(); Translation.T itself stays a plain static
    /// method so that files with `using static Common.Models.Locale.Translation;` can call T("…").
    /// </summary>
    public static class TranslationExtensions
    {
        public static string T(this string input) => Translation.T(input);
    }
}
