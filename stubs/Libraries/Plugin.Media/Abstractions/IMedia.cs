// Stand-in for the Plugin.Media package: the camera and gallery (CrossMedia.Current).
using System.Threading.Tasks;

namespace Plugin.Media.Abstractions
{
    public interface IMedia
    {
        bool IsPickPhotoSupported { get; }

        bool IsTakePhotoSupported { get; }

        bool IsCameraAvailable { get; }

        Task<bool> Initialize();

        /// <summary>
        /// The photo taken, or null when the user cancelled.
        /// </summary>
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);

        /// <summary>
        /// The photo picked, or null when the user cancelled.
        /// </summary>
        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);
    }
}
