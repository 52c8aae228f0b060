/*
 * Provides string conversions: removing accents, building URL slugs, decoding base64url text to
 * UTF-8, and lenient integer parsing. Null or empty input yields an empty string or the given
 * default instead of throwing; malformed base64 still throws.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;

namespace Common.Extensions
{
    public static class StringExtensions
    {
        public static string RemoveDiacritics(this string text)
        {
            if (string.IsNullOrEmpty(text))
                return string.Empty;

            // FormD splits an accented letter into its base letter plus combining marks; dropping
            // the non-spacing marks and recomposing with FormC turns "é" into "e".
            var normalizedString = text.Normalize(NormalizationForm.FormD);
            var stringBuilder = new StringBuilder();

            foreach (var c in normalizedString)
            {
                if (System.Globalization.CharUnicodeInfo.GetUnicodeCategory(c) != System.Globalization.UnicodeCategory.NonSpacingMark)
                    stringBuilder.Append(c);
            }

            return stringBuilder.ToString().Normalize(NormalizationForm.FormC);
        }

        public static string Slugify(this string value)
        {
            if (value is null)
                return string.Empty;

            // Removes everything except letters, digits 0-9, whitespace and hyphens, lowercases
            // the rest, turns each space into a hyphen, then strips accents. "Café Bar!" becomes
            // "café-bar", then "cafe-bar"; tabs and other whitespace are left as they are.
            var str = Regex.Replace(value, @"[^\p{L}0-9\s\-]", string.Empty).ToLower().Replace(" ", "-");
            return str.RemoveDiacritics();
        }

        public static string FromBase64UrlString(this string text)
        {
            if (string.IsNullOrEmpty(text))
                return string.Empty;
            
            // 62nd char of encoding
            text = text.Replace("-", "+");
            // 63rd char of encoding
            text = text.Replace("_", "/");
            
            // Pad with trailing '='s
            if (text.Length % 4 != 0)
            {
                // Pads to a multiple of four: a length of 6 gives 6 % 4 = 2, so two '=' are added
                // for a length of 8. A remainder of 1 gives three, which Convert.FromBase64String
                // rejects with a FormatException.
                var pad = 4 - text.Length % 4;
                
                 text = text.PadRight(text.Length + pad, '=');  
            }

            if (string.IsNullOrEmpty(text))
                return string.Empty;

            var data = Convert.FromBase64String(text);
            return Encoding.UTF8.GetString(data);
        }

        public static int ParseIntOrDefault(this string text, int defaultValue = 0)
        {
            if (string.IsNullOrEmpty(text))
                return defaultValue;

            // Text out of int range, such as "3000000000", fails TryParse and gives the default.
            if (int.TryParse(text, out var result))
                return result;

            return defaultValue;
        }
    
        public static int[] ParseArrayOfIntOrDefault(this string text, int[] defaultValue = null)
        {
            defaultValue ??= Array.Empty<int>();
            
            if (string.IsNullOrEmpty(text))
                return defaultValue;

            // Entries that fail int.TryParse are skipped, so "1, x,3" yields [1, 3]. If no entry
            // parses, the result is an empty array, not defaultValue.
            var baseArray = text.Split(',');
            var receivedArray = new List<int>();
            
            foreach (var line in baseArray)
            {
                if(int.TryParse(line, out var result))
                    receivedArray.Add(result);
            }

            return receivedArray.ToArray();
        }
    }
}
