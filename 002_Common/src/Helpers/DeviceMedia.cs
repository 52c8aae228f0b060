/*
 * Wraps the Media plugin to take or pick a photo and hand back its stream, after checking or
 * requesting the matching permission. A process-wide semaphore with one slot lets only one capture
 * or pick run at a time. Further callers wait until the finally block releases it, even if the
 * operation throws. Permission checks run before the semaphore is taken, and a cancelled,
 * unsupported or IO-failed attempt yields null.
 */
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Common.Helpers
{
    internal static class DeviceMedia
    {
        private const int WidthHeightSize = 1500;
        private const int Compression = 92;
        
        private static readonly SemaphoreSlim SemaphoreSlimLocker = new SemaphoreSlim(1, 1);

        public static async Task<bool> IsPickPhotoSupported()
        {
            // Photo permission is requested up to twice. Picking is reported as supported only
            // when a request returns Granted and the plugin supports picking.
            var status =  await Permissions.RequestAsync<Permissions.Photos>();
            if (status == PermissionStatus.Granted)
                return CrossMedia.Current.IsPickPhotoSupported;

            var result = await Permissions.RequestAsync<Permissions.Photos>();
            
            return result == PermissionStatus.Granted && CrossMedia.Current.IsPickPhotoSupported;
        }

        public static async Task<bool> IsTakePhotoSupported()
        {
            var status = await Permissions.CheckStatusAsync<Permissions.Camera>();
            if (status != PermissionStatus.Granted)
            {
                var result = await Permissions.RequestAsync<Permissions.Camera>();
                if (result != PermissionStatus.Granted)
                    return false;
            }
            
            // The plugin is initialised only after camera permission is granted, and the camera
            // must be both available and able to take photos.
            await CrossMedia.Current.Initialize();
            
            return CrossMedia.Current.IsCameraAvailable && CrossMedia.Current.IsTakePhotoSupported;
        }
        
        public static async Task<Stream> TakePhotoStream(string dir = "Valdetec.lt")
        {
            if (!await IsTakePhotoSupported())
                return null;

            await SemaphoreSlimLocker.WaitAsync();

            try
            {
                // Photos are saved at medium size under a random GUID file name in dir, with
                // MaxWidthHeight 1500 and compression quality 92.
                var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                {
                    PhotoSize = PhotoSize.Medium,
                    Directory = dir,
                    Name = $"{System.Guid.NewGuid()}.jpg",
                    MaxWidthHeight = WidthHeightSize,
                    CompressionQuality = Compression
                });
                
                if (file == null)
                    return null;

                var result = file.GetStream();
                file.Dispose();
                
                return result;
            }
            catch (IOException)
            {
                // An IOException during capture produces null, the same result as a cancelled
                // capture.
                return null;
            }
            finally
            {
                SemaphoreSlimLocker.Release();  
            }
        }

        public static async Task<Stream> PickPhotoStream()
        {
            if (!await IsPickPhotoSupported())
                return null;

            await SemaphoreSlimLocker.WaitAsync();

            try 
            {
                var file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                {
                    PhotoSize = PhotoSize.Full,
                    MaxWidthHeight = WidthHeightSize,
                    CompressionQuality = Compression
                });

                if (file == null)
                    return null;

                var result = file.GetStream();
                file.Dispose();

                
                return result;
            }
            catch (IOException)
            {
                return null;
            }
            finally
            {
                SemaphoreSlimLocker.Release();
            }
        }
    }
}
