/*
 * A list of navigation items with a title fixed at construction. The items are copied from the
 * given list, which must not be null.
 */
using System.Collections.Generic;

namespace Common.DataModels
{
    public class GroupedNavigationListItem : List<NavigationListItem>
    {
        public string Title { get; private set; }

        public GroupedNavigationListItem(string title, List<NavigationListItem> list) : base(list)
        {
            Title = title;
        }
    }
}
