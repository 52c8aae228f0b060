/*
 * Search filter with sex, age bounds and location fields. One constructor copies these fields from
 * a member filter.
 */
namespace Common.DataModels
{
    public class FilterItem
    {

        public FilterItem()
        {
        }

        /// <summary>
        /// Assigns references, so AgeFrom and AgeTo point at the same ListPropertyItem objects as
        /// data. Only the base filter fields are taken, and data must not be null.
        /// </summary>
        public FilterItem(MemberFilterItem data)
        {
            Sex = data.Sex;
            AgeFrom = data.AgeFrom;
            AgeTo = data.AgeTo;
            Locality = data.Locality;
            LocalityP = data.LocalityP;
            LocationTitle = data.LocationTitle;
        }

        public int Sex { get; set; }
        public ListPropertyItem AgeFrom { get; set; }
        public ListPropertyItem AgeTo { get; set; }
        public string Locality { get; set; }
        public string LocalityP { get; set; }
        public string LocationTitle { get; set; }
    }
}
