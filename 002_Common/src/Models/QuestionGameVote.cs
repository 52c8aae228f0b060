namespace Common.Models
{
    /// <summary>
    /// A vote in the "want to meet" game; sent to the server as its number.
    /// </summary>
    public enum QuestionGameVote
    {
        Skip = 0,
        Yes = 1
    }
}
