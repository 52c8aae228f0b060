// Stand-in for the Plugin.Media package: the phone's camera and photo gallery. There are neither
// here: taking or picking a photo returns the image file named by the HOST_MEDIA_PHOTO
// environment variable (read on each call), and none when it is unset.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        /// <summary>
        /// Environment variable naming the image file that the camera and the gallery return.
        /// </summary>
        public const string PhotoVariable = "HOST_MEDIA_PHOTO";

        public static IMedia Current { get; } = new MediaImplementation();

        private class MediaImplementation : IMedia
        {
            public bool IsPickPhotoSupported => true;

            public bool IsTakePhotoSupported => true;

            public bool IsCameraAvailable => true;

            public Task<bool> Initialize()
            {
                return Task.FromResult(true);
            }

            public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
            {
                return Task.FromResult(_File());
            }

            public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null)
            {
                return Task.FromResult(_File());
            }

            private static MediaFile _File()
            {
                var path = Environment.GetEnvironmentVariable(PhotoVariable);
                if (string.IsNullOrEmpty(path))
                    return null;

                if (!File.Exists(path))
                    throw new MediaFileNotFoundException(path);

                return new MediaFile(path);
            }
        }
    }
}
