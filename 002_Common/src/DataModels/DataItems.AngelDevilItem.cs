/*
 * Holds two long vote counters, a flag per side saying whether it was voted, and flags to hide or
 * enable voting.
 */
namespace Common.DataModels
{
    class AngelDevilItem
    {
        public long Id { get; set; }

        public long Angel { get; set; }
        public long Devil { get; set; }
        public bool AngelVoted { get; set; }
        public bool DevilVoted { get; set; }
        public bool HideVotes { get; set; }
        public bool EnabledVotes { get; set; }
    }
}
