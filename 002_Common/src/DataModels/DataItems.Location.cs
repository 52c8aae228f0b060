/*
 * City and country names with their integer ids, serialized by MessagePack with property names as
 * keys.
 */
using MessagePack;

namespace Common.DataModels
{
    [MessagePackObject(keyAsPropertyName: true)]
    public class Location
    {
        public string City { get; set; }
        public int CityId { get; set; }
        public string Country { get; set; }
        public int CountryId { get; set; }
    }
}
