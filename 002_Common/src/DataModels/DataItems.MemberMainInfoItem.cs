/*
 * Editable main profile data. Name, nickname, age and location are plain values, while the birth
 * date parts, interests and the physical and lifestyle attributes are option sets that
 * ListPropertyItem maps to and from picker selections.
 */
namespace Common.DataModels
{
    public class MemberMainInfoItem
    {
        public string Name { get; set; }
        public string NickName { get; set; }
        public int Age { get; set; }
        /// <summary>
        /// LocationId is a plain int here, whereas MemberItem's location ids are nullable.
        /// </summary>
        public int LocationId { get; set; }
        public string Location { get; set; }

        public bool IsAgeChangingEnabled { get; set; }
        /// <summary>
        /// The birth date comes as three separate option sets for year, month and day, each with
        /// its own keys and selection.
        /// </summary>
        public ListPropertyItem Year { get; set; }
        public ListPropertyItem Month { get; set; }
        public ListPropertyItem Day { get; set; }
        public ListPropertyItem InterestedIn { get; set; }

        public ListPropertyItem Relationship { get; set; }
        public ListPropertyItem Kids { get; set; }
        public ListPropertyItem Height { get; set; }
        public ListPropertyItem BodyType { get; set; }
        public ListPropertyItem Eyes { get; set; }
        public ListPropertyItem Hair { get; set; }
        public ListPropertyItem Education { get; set; }
        public ListPropertyItem Smoking { get; set; }
        public ListPropertyItem Drinking { get; set; }
        public ListPropertyItem Income { get; set; }
        public ListPropertyItem Occupation { get; set; }


        public ListPropertyItem Show { get; set; }
    }
}
