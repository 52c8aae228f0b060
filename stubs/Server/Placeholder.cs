// Blank placeholder images: a light grey PNG of the asked size, written here with the framework's
// zlib stream (no image library).
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Server
{
    public static class Placeholder
    {
        private const byte Grey = 0xDD;
        private static readonly uint[] CrcTable = _CrcTable();

        /// <summary>
        /// An 8-bit greyscale PNG, width by height pixels (each clamped to 1..2000).
        /// </summary>
        public static byte[] Png(int width, int height)
        {
            width = Math.Clamp(width, 1, 2000);
            height = Math.Clamp(height, 1, 2000);

            var raw = new byte[(width + 1) * height];
            for (var y = 0; y < height; y++)
            {
                // Each row: filter type 0, then its pixels.
                raw[y * (width + 1)] = 0;
                Array.Fill(raw, Grey, y * (width + 1) + 1, width);
            }

            byte[] compressed;
            using (var buffer = new MemoryStream())
            {
                using (var zlib = new ZLibStream(buffer, CompressionLevel.Fastest, true))
                {
                    zlib.Write(raw, 0, raw.Length);
                }
                compressed = buffer.ToArray();
            }

            using var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });

            var header = new byte[13];
            _WriteUInt32(header, 0, (uint)width);
            _WriteUInt32(header, 4, (uint)height);
            header[8] = 8;  // bit depth
            header[9] = 0;  // greyscale
            _WriteChunk(png, "IHDR", header);
            _WriteChunk(png, "IDAT", compressed);
            _WriteChunk(png, "IEND", Array.Empty<byte>());

            return png.ToArray();
        }

        private static void _WriteChunk(Stream stream, string type, byte[] data)
        {
            var length = new byte[4];
            _WriteUInt32(length, 0, (uint)data.Length);
            stream.Write(length);

            var typeAndData = new byte[4 + data.Length];
            Encoding.ASCII.GetBytes(type, 0, 4, typeAndData, 0);
            Buffer.BlockCopy(data, 0, typeAndData, 4, data.Length);
            stream.Write(typeAndData);

            var crc = new byte[4];
            _WriteUInt32(crc, 0, _Crc(typeAndData));
            stream.Write(crc);
        }

        private static void _WriteUInt32(byte[] buffer, int offset, uint value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        private static uint _Crc(byte[] data)
        {
            var crc = 0xFFFFFFFFu;
            foreach (var b in data)
            {
                crc = CrcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            }
            return crc ^ 0xFFFFFFFFu;
        }

        private static uint[] _CrcTable()
        {
            var table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                var c = n;
                for (var k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                }
                table[n] = c;
            }
            return table;
        }
    }
}
