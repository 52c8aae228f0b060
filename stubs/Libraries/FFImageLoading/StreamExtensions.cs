// Stand-in for the FFImageLoading package: its helper that reads a stream into a byte array.
using System.IO;

namespace FFImageLoading
{
    public static class StreamExtensions
    {
        /// <summary>
        /// Reads the stream from its current position to the end; null for a null stream.
        /// </summary>
        public static byte[] ToByteArray(this Stream stream)
        {
            if (stream == null)
                return null;

            using var memoryStream = new MemoryStream();
            stream.CopyTo(memoryStream);

            return memoryStream.ToArray();
        }
    }
}
