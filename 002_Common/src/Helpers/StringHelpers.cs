using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Common.Models;

namespace Common.Helpers
{
    /// <summary>
    /// String helpers for addresses and message text. Base64Url decoding is
    /// Common.Extensions.StringExtensions.FromBase64UrlString; ToBase64UrlString here is its
    /// counterpart.
    /// </summary>
    public static class StringHelpers
    {
        /// <summary>
        /// Environment variable naming one server (for example "http://127.0.0.1:5080") that takes
        /// the place of every scheme-relative "//host" address. Unset or empty, addresses keep
        /// their hosts.
        /// </summary>
        public const string ServerUrlVariable = "COMMON_SERVER_URL";

        private static readonly Regex UrlRegex = new Regex(@"^(https?://|www\.)\S+$", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        public enum ExtractUrlType
        {
            Text,
            NewLine,
            Url
        }

        /// <summary>
        /// Makes a scheme-relative address ("//host/path") absolute with the given scheme, https
        /// by default. When ServerUrlVariable is set, the scheme and host are replaced by that
        /// server and the path and query are kept. Null, empty and any other address come back
        /// unchanged.
        /// </summary>
        public static string FixSchema(this string url, string schema = Settings.SchemaHttps)
        {
            if (string.IsNullOrEmpty(url) || !url.StartsWith("//", StringComparison.Ordinal))
                return url;

            var server = Environment.GetEnvironmentVariable(ServerUrlVariable);
            if (!string.IsNullOrEmpty(server))
            {
                // "//host/path?query" becomes "{server}/path?query".
                var pathStart = url.IndexOfAny(new[] { '/', '?', '#' }, 2);
                return server.TrimEnd('/') + (pathStart < 0 ? string.Empty : url.Substring(pathStart));
            }

            return (string.IsNullOrEmpty(schema) ? Settings.SchemaHttps : schema) + ":" + url;
        }

        /// <summary>
        /// UTF-8 text as Base64 with the url alphabet ('-' and '_') and no '=' padding; the reverse
        /// of FromBase64UrlString. Null or empty gives an empty string.
        /// </summary>
        public static string ToBase64UrlString(this string text)
        {
            if (string.IsNullOrEmpty(text))
                return string.Empty;

            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text))
                .TrimEnd('=')
                .Replace('+', '-')
                .Replace('/', '_');
        }

        /// <summary>
        /// True when any space-separated word starts with http://, https:// or www.
        /// </summary>
        public static bool AnyUrls(string text)
        {
            if (string.IsNullOrEmpty(text))
                return false;

            foreach (var pair in ExtractUrls(text))
            {
                if (pair.Item1 == ExtractUrlType.Url)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Splits text into words (separated by single spaces, which are dropped) and line breaks
        /// ("\n", in their place between lines). A word starting with http://, https:// or www. is
        /// a Url, any other word is Text.
        /// </summary>
        public static IEnumerable<Tuple<ExtractUrlType, string>> ExtractUrls(string text)
        {
            if (string.IsNullOrEmpty(text))
                yield break;

            var lines = text.Replace("\r\n", "\n").Split('\n');
            for (var i = 0; i < lines.Length; i++)
            {
                if (i > 0)
                    yield return Tuple.Create(ExtractUrlType.NewLine, "\n");

                if (lines[i].Length == 0)
                    continue;

                foreach (var word in lines[i].Split(' '))
                {
                    yield return Tuple.Create(UrlRegex.IsMatch(word) ? ExtractUrlType.Url : ExtractUrlType.Text, word);
                }
            }
        }

        /// <summary>
        /// Text up to length characters comes back unchanged. Longer text is cut at the last space
        /// within the limit (or at the limit when there is none) and ends with "...".
        /// </summary>
        public static string TruncateAtWord(string text, int length)
        {
            if (string.IsNullOrEmpty(text) || text.Length <= length)
                return text;

            var cut = text.Substring(0, length);
            var lastSpace = cut.LastIndexOf(' ');
            if (lastSpace > 0)
                cut = cut.Substring(0, lastSpace);

            return cut.TrimEnd() + "...";
        }
    }
}
