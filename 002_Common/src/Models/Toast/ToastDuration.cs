namespace Common.Models.Toast
{
    /// <summary>
    /// Toast lengths as on Android: Short is 2 seconds.
    /// </summary>
    public enum ToastDuration
    {
        Short = 2
    }
}
