/*
 * A member's free-text about section together with an interested-in option set.
 */
namespace Common.DataModels
{
    public class MemberAboutItem
    {
        public string About { get; set; }
        public ListPropertyItem InterestedIn { get; set; }
    }
}
