/*
 * Groups notification settings: comment switches for gallery and feed, and voting switches for
 * profile, video, gallery and feed. Each switch is a plain bool with no logic.
 */
namespace Common.DataModels
{
    public class StatsNotificationSettings
    {
        public CommentSettings CommentSettings { get; set; }

        public VotingSettings VotingSettings { get; set; }
    }

    public class CommentSettings
    {
        public bool Gallery { get; set; }
        public bool Feed { get; set; }
    }

    public class VotingSettings
    {
        public bool Profile { get; set; }
        public bool Video { get; set; }
        public bool Gallery { get; set; }
        public bool Feed { get; set; }
    }
}
