/*
 * Extends FilterItem with tag, photo and name fields and a map of named option sets. FilterItem's
 * copying constructor takes only the base fields from it.
 */
using System.Collections.Generic;

namespace Common.DataModels
{
    public class MemberFilterItem : FilterItem
    {
        public int Tag { get; set; }
        public string TagName { get; set; }
        public string TagSearch { get; set; }
        public int Photo { get; set; }
        public string Name { get; set; }
        public Dictionary<string, ListPropertyItem> Properties { get; set; }
    }
}
