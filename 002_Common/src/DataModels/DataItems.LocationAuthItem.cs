/*
 * A location entry with an id, a display name and a search name, region, country and an integer
 * ordering number.
 */
namespace Common.DataModels
{
    public class LocationAuthItem
    {
        public int Id { get; set; }
        public string NameForSearch { get; set; }
        public string Name { get; set; }
        public string Region { get; set; }
        public string Country { get; set; }
        public int OrderId { get; set; }
    }
}
