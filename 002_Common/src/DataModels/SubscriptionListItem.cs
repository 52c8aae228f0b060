using MessagePack;

namespace Common.DataModels
{
    /// <summary>
    /// One saved search subscription. Age, Gender, City, Photo and Period are display texts;
    /// GenderValue is the sex code (1 or 2) behind Gender. SearchQuery is the query string of the
    /// member search it runs. The property names are the MessagePack keys.
    /// </summary>
    [MessagePackObject(keyAsPropertyName: true)]
    public class SubscriptionListItem
    {
        public long Id { get; set; }
        public int UserCount { get; set; }
        public string SearchQuery { get; set; }
        public string Age { get; set; }
        public string Gender { get; set; }
        public int? GenderValue { get; set; }
        public string City { get; set; }
        public string Photo { get; set; }
        public string Period { get; set; }
    }
}
