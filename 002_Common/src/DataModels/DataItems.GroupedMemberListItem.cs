/*
 * A list of members tagged with a boolean Type fixed at construction. The constructor copies the
 * given list's items into the new list, which throws if the list is null.
 */
using System.Collections.Generic;

namespace Common.DataModels
{
    public class GroupedMemberListItem : List<MemberListItem>
    {
        public bool Type { get; private set; }

        public GroupedMemberListItem(bool type, List<MemberListItem> list) : base(list)
        {
            Type = type;
        }
    }
}
