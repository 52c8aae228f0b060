// Stand-in for the FFImageLoading package: the arguments of CachedImage's events.
using System;
using FFImageLoading.Work;

namespace FFImageLoading.Forms
{
    public static class CachedImageEvents
    {
        /// <summary>
        /// Arguments of CachedImage.Success: the loaded image's original size.
        /// </summary>
        public class SuccessEventArgs : EventArgs
        {
            public SuccessEventArgs(ImageInformation imageInformation, LoadingResult loadingResult)
            {
                ImageInformation = imageInformation;
                LoadingResult = loadingResult;
            }

            public ImageInformation ImageInformation { get; }

            public LoadingResult LoadingResult { get; }
        }
    }
}
