namespace Common.DataModels
{
    /// <summary>
    /// Marks a response envelope (GenericContainer); no member is reached through it.
    /// </summary>
    public interface IGenericContainer
    {
    }
}
