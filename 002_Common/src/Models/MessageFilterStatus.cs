/*
 * Message filter modes zero to six; SeriousRelantionship reuses one, so it compares equal to
 * Online.
 */
namespace Common.Models
{
    public enum MessageFilterStatus
    {
        Off = 0,

        Online = 1,
        Unanswered = 2,
        Friends = 3,
        MyLocation = 4,
        AgeLocation = 5,
        Archive = 6,

        SeriousRelantionship = 1,
    }
}
