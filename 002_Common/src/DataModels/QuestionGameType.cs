namespace Common.DataModels
{
    /// <summary>
    /// The question game's card source. Loading and the filter send the name as requestType; a
    /// vote sends the number as source, so keep the values.
    /// </summary>
    public enum QuestionGameType
    {
        Main = 0,
        Unseen = 1,
        AroundMe = 2
    }
}
