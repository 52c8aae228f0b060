namespace Common.Models
{
    /// <summary>
    /// Where a "want to meet" vote outside the game comes from, passed as the vote's ads id.
    /// 0 sends no ads id.
    /// </summary>
    public static class QuestionGameVoteType
    {
        public const int WantToMeet = 0;
    }
}
