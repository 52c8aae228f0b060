// Stand-in for the NativeMedia package (Xamarin.MediaGallery): what a gallery pick asks for.
namespace NativeMedia
{
    public enum MediaFileType
    {
        Image,
    }

    public class MediaPickRequest
    {
        public MediaPickRequest(int selectionLimit = 1, params MediaFileType[] types)
        {
            SelectionLimit = selectionLimit;
            Types = types;
        }

        /// <summary>
        /// How many files the user may pick.
        /// </summary>
        public int SelectionLimit { get; }

        public MediaFileType[] Types { get; }

        /// <summary>
        /// Where the picker pops up from (tablets).
        /// </summary>
        public System.Drawing.Rectangle PresentationSourceBounds { get; set; }

        public bool UseCreateChooser { get; set; }

        public string Title { get; set; }
    }
}
