using System;
using System.Collections.Generic;
using System.Linq;

namespace Common.Helpers
{
    /// <summary>
    /// One page of a source list. PageIndex is zero-based: with 5 items, page size 1 and index 2,
    /// the previous page is 1 and the next is 3. The list holds the items of that page.
    /// </summary>
    public class PaggedList<T> : List<T>, IPaggedList<T>
    {
        public PaggedList(IEnumerable<T> source, int totalCount, int pageIndex, int pageSize)
        {
            TotalCount = totalCount;
            PageIndex = pageIndex;
            PageSize = pageSize;
            TotalPages = pageSize > 0 ? (int)Math.Ceiling(totalCount / (double)pageSize) : 0;

            if (source != null && pageSize > 0)
                AddRange(source.Skip(Math.Max(pageIndex, 0) * pageSize).Take(pageSize));
        }

        public int PageIndex { get; }

        public int PageSize { get; }

        public int TotalCount { get; }

        public int TotalPages { get; }

        public bool HasPreviousPage => PageIndex > 0;

        public bool HasNextPage => PageIndex + 1 < TotalPages;

        public int PreviousPage => PageIndex - 1;

        public int NextPage => PageIndex + 1;
    }
}
