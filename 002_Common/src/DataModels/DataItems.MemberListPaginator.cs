/*
 * Member page that adds subscription fields, an online count, a hidden flag and search parameters
 * after the base paginator's keys.
 */
using MessagePack;

namespace Common.DataModels
{
    [MessagePackObject(false)]
    public class MemberListPaginator : GenericPaginatorIndexedKeys<MemberListItem>
    {
        /// <summary>
        /// Numbering starts at key 10 because the base class uses keys 0 to 8, which leaves key 9
        /// unused. These numbers must not collide with the base keys.
        /// </summary>
        [Key(10)]
        public bool IsSubscribed { get; set; }
        [Key(11)]
        public string SubscriptionTitle { get; set; }
        [Key(12)]
        public string SubscriptionParams { get; set; }
        [Key(13)]
        public int? TotalOnline { get; set; }
        [Key(14)]
        public bool IsHidden { get; set; }
        [Key(15)]
        public string SearchParams { get; set; }

    }

}
