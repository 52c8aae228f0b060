using System.Collections.Generic;

namespace Common.Helpers
{
    //
    // Summary:
    //     Generic list which wraps a actual 'list' and provides helper properties/methods
    //     to use it for paging.
    public interface IPaggedList<T> : IList<T>, ICollection<T>, IEnumerable<T>, System.Collections.IEnumerable
    {
        //
        // Summary:
        //     Gets the page index (skip).
        //
        // Returns:
        //     The page index (skip).
        int PageIndex { get; }
        //
        // Summary:
        //     Gets the size of the page (take).
        //
        // Returns:
        //     The size of the page (take).
        int PageSize { get; }
        //
        // Summary:
        //     Gets the total count.
        //
        // Returns:
        //     The total count.
        int TotalCount { get; }
        //
        // Summary:
        //     Gets the total pages.
        //
        // Returns:
        //     The total pages.
        int TotalPages { get; }
        //
        // Summary:
        //     Gets a value indicating whether this instance has previous page.
        //
        // Returns:
        //     True if this instance has previous page, false otherwise.
        bool HasPreviousPage { get; }
        //
        // Summary:
        //     Gets a value indicating whether this instance has next page.
        //
        // Returns:
        //     True if this instance has next page, false otherwise.
        bool HasNextPage { get; }
        //
        // Summary:
        //     Gets the previous page.
        //
        // Returns:
        //     Represents how to get to the previous page directly.
        int PreviousPage { get; }
        //
        // Summary:
        //     Gets the next page.
        //
        // Returns:
        //     Represents how to get to the next page directly.
        int NextPage { get; }
    }
}
