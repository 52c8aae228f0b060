/*
 * Holds one tag entry for a member's tag list; MessagePack stores each property under its own
 * name, and TagId may be null.
 */
using SkiaSharp;

namespace Common.DataModels
{
    [MessagePack.MessagePackObject(true)]
    public class MemberTagListItem
    {
        public int? TagId { get; set; }
        public bool Intersects { get; set; }
        public string Name { get; set; }
        public string CategorySlug { get; set; }
        public int CategoryPosition { get; set; }
    }
}
