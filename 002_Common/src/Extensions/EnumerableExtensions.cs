using System;
using System.Collections.Generic;

namespace Common.Extensions
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Like ToDictionary, but a repeated key keeps its first value and a null key is skipped,
        /// so it never throws on the data.
        /// </summary>
        public static Dictionary<TKey, TValue> SafeToDictionary<TSource, TKey, TValue>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, Func<TSource, TValue> valueSelector)
        {
            var result = new Dictionary<TKey, TValue>();
            if (source == null)
                return result;

            foreach (var item in source)
            {
                var key = keySelector(item);
                if (key == null || result.ContainsKey(key))
                    continue;

                result.Add(key, valueSelector(item));
            }

            return result;
        }
    }
}
