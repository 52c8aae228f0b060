// Stand-in for the Plugin.Media package: a photo that was taken or picked.
using System;
using System.IO;

namespace Plugin.Media.Abstractions
{
    public class MediaFile : IDisposable
    {
        private readonly string _path;

        public MediaFile(string path)
        {
            _path = path;
        }

        /// <summary>
        /// A new stream of the file's bytes; it stays readable after the MediaFile is disposed.
        /// </summary>
        public Stream GetStream()
        {
            return new MemoryStream(File.ReadAllBytes(_path));
        }

        public void Dispose()
        {
        }
    }
}
