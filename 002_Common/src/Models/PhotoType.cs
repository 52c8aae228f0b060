namespace Common.Models
{
    /// <summary>
    /// How a photo is shown: the profile photo itself, or blurred.
    /// </summary>
    public enum PhotoType
    {
        Profile = 0,
        Blur = 1
    }
}
