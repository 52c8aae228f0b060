/*
 * Generic helpers that clamp a comparable value into a range and split a list into chunks of a
 * fixed size.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Common.Helpers
{
    public static class Extensions
    {
        public static T Clamp<T>(this T val, T min, T max) where T : IComparable<T>
        {
            if ((val).CompareTo(min) < 0) return min;
            if (val.CompareTo(max) > 0) return max;

            return val;
        }
        
        public static List<List<T>> ChunkBy<T>(this List<T> source, int chunkSize)
        {
            // Items are grouped by index divided by chunkSize, so five items with size 2 give
            // [a,b],[c,d],[e]. chunkSize must be positive, because 0 throws when ToList runs.
            return source
                .Select((x, i) => new { Index = i, Value = x })
                .GroupBy(x => x.Index / chunkSize)
                .Select(x => x.Select(v => v.Value).ToList())
                .ToList();
        }
    }
}
