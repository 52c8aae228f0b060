/*
 * Defines two page-of-results shapes with the same fields: a member, the item list, page numbers,
 * size, total count and previous/next flags. One is serialized by MessagePack with integer keys,
 * the other with string keys matching the property names. Both restrict T to reference types.
 */
using System.Collections.Generic;
using MessagePack;
using Newtonsoft.Json;

namespace Common.DataModels
{
    /// <summary>
    /// Integer keys 0 to 8 fix the binary layout, and MemberListPaginator adds its own keys from 10
    /// on. Renumbering or reusing these keys makes data written earlier deserialize into the wrong
    /// fields.
    /// </summary>
    [MessagePackObject(false)]
    public class GenericPaginatorIndexedKeys<T> : IGenericPaginator<T> where T : class
    {
        [Key(0)] public MemberListItem Member { get; set; }
        [Key(1)] public List<T> List { get; set; }
        [Key(2)] public int CurrentPage { get; set; }
        [Key(3)] public int PageSize { get; set; }
        [Key(4)] public int PreviousPage { get; set; }
        [Key(5)] public int NextPage { get; set; }
        [Key(6)] public bool HasPreviousPage { get; set; }
        [Key(7)] public bool HasNextPage { get; set; }
        [Key(8)] public int TotalCount { get; set; }
    }

    /// <summary>
    /// Keys are the property names, so declaration order does not affect the format, but renaming a
    /// key string does.
    /// </summary>
    [MessagePackObject(true)]
    public class GenericPaginator<T> : IGenericPaginator<T> where T : class
    {
        [Key("Member")] public MemberListItem Member { get; set; }
        [Key("List")] public List<T> List { get; set; }
        [Key("PreviousPage")] public int PreviousPage { get; set; }
        [Key("NextPage")] public int NextPage { get; set; }
        [Key("CurrentPage")] public int CurrentPage { get; set; }
        [Key("PageSize")] public int PageSize { get; set; }
        [Key("TotalCount")] public int TotalCount { get; set; }
        [Key("HasPreviousPage")] public bool HasPreviousPage { get; set; }
        [Key("HasNextPage")] public bool HasNextPage { get; set; }
    }
}
