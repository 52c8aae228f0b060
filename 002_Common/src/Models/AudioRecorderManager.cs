using Xamarin.Forms;

namespace Common.Models
{
    /// <summary>
    /// The platform's audio recorder, registered with DependencyService.
    /// </summary>
    public static class AudioRecorderManager
    {
        public static IAudioRecorderService Current => DependencyService.Get<IAudioRecorderService>();
    }
}
