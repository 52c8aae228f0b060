/*
 * Carries the editable basics of an account: name, nickname, age and location as plain values, the
 * birth date as three ListPropertyItem parts, two more list choices, and the IsAgeChangingEnabled
 * flag.
 */
namespace Common.DataModels
{
    public class AccountEditModel
    {
        public string Name { get; set; }
        public string Nickname { get; set; }
        public int Age { get; set; }
        public int LocationId { get; set; }
        public string Location { get; set; }

        public ListPropertyItem Year { get; set; }
        public ListPropertyItem Month { get; set; }
        public ListPropertyItem Day { get; set; }

        public ListPropertyItem InterestedIn { get; set; }
        public ListPropertyItem Show { get; set; }

        public bool IsAgeChangingEnabled { get; set; }
    }
}
