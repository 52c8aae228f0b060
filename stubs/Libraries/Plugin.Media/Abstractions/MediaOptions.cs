// Stand-in for the Plugin.Media package: how a photo is to be taken or picked.
namespace Plugin.Media.Abstractions
{
    public enum PhotoSize
    {
        Medium,
        Full,
    }

    public class StoreCameraMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }

        public string Directory { get; set; }

        public string Name { get; set; }

        public int MaxWidthHeight { get; set; }

        public int CompressionQuality { get; set; }
    }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }

        public int MaxWidthHeight { get; set; }

        public int CompressionQuality { get; set; }
    }
}
