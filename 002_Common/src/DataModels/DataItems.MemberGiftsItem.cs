/*
 * A gift entry with a nullable id, a title and a URL, serialized by MessagePack with property
 * names as keys.
 */
using MessagePack;

namespace Common.DataModels
{
    [MessagePackObject(keyAsPropertyName: true)]
    public class MemberGiftsItem
    {
        public long? Id { get; set; }

        public string Title { get; set; }

        public string Url { get; set; }
    }
}
