// Stand-in for the NativeMedia package (Xamarin.MediaGallery): the phone's multi-select gallery
// picker. There is no gallery here: a pick returns the image files named by the HOST_MEDIA_PHOTO
// environment variable (read on each call; several joined by ':'), and no files when it is unset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace NativeMedia
{
    public static class MediaGallery
    {
        /// <summary>
        /// Environment variable naming the image file that the gallery returns.
        /// </summary>
        public const string PhotoVariable = "HOST_MEDIA_PHOTO";

        public static Task<IMediaPickResult> PickAsync(MediaPickRequest request, CancellationToken token = default)
        {
            token.ThrowIfCancellationRequested();

            var files = new List<IMediaFile>();
            var path = Environment.GetEnvironmentVariable(PhotoVariable);
            // Several photos picked: their paths joined by the path separator (':').
            foreach (var file in (path ?? string.Empty).Split(Path.PathSeparator, StringSplitOptions.RemoveEmptyEntries))
            {
                if (files.Count >= request.SelectionLimit)
                    break;
                if (!File.Exists(file))
                    throw new FileNotFoundException("Gallery file not found.", file);

                files.Add(new MediaFile(file));
            }

            return Task.FromResult<IMediaPickResult>(new MediaPickResult(files));
        }

        private class MediaPickResult : IMediaPickResult
        {
            public MediaPickResult(IEnumerable<IMediaFile> files)
            {
                Files = files;
            }

            public IEnumerable<IMediaFile> Files { get; }
        }

        private class MediaFile : IMediaFile
        {
            private readonly string _path;

            public MediaFile(string path)
            {
                _path = path;
            }

            public Task<Stream> OpenReadAsync()
            {
                return Task.FromResult<Stream>(File.OpenRead(_path));
            }

            public void Dispose()
            {
            }
        }
    }

    /// <summary>
    /// What a gallery pick returned.
    /// </summary>
    public interface IMediaPickResult
    {
        IEnumerable<IMediaFile> Files { get; }
    }

    /// <summary>
    /// A picked file.
    /// </summary>
    public interface IMediaFile : IDisposable
    {
        Task<Stream> OpenReadAsync();
    }
}
