namespace Common.DataModels
{
    /// <summary>
    /// The app version block of NavigationItem. The app reads none of its fields.
    /// </summary>
    public class VersionItem
    {
    }
}
