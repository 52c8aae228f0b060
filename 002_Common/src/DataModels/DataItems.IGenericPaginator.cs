using System.Collections.Generic;

namespace Common.DataModels
{
    /// <summary>
    /// A page of a list with its paging state, as GenericPaginator and GenericPaginatorIndexedKeys
    /// carry it.
    /// </summary>
    public interface IGenericPaginator<T>
    {
        MemberListItem Member { get; }
        List<T> List { get; }
        int CurrentPage { get; }
        int PageSize { get; }
        int PreviousPage { get; }
        int NextPage { get; }
        int TotalCount { get; }
        bool HasPreviousPage { get; }
        bool HasNextPage { get; }
    }
}
