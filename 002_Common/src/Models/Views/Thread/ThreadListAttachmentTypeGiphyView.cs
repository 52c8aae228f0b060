/*
 * Builds a thread-list cell that shows an animated image from a URL, scaled so its longer side is
 * 200 before the extra ratio is applied. The first constructor takes the URL from item.Message and
 * the known size from the JSON attachment; the second takes only a URL and passes zero sizes.
 * _Content shows a preloader at once, then on the main thread awaits _GetDimmensions, works out a
 * box that keeps the aspect ratio, and fills Content. On iOS that is a rounded Frame around an
 * AppImage, with gestures attached to this view; on other platforms, or if building the frame
 * throws, _DefaultContent uses a GifView instead.
 */
using System;
using System.Runtime.CompilerServices;
using Common.DataModels;
using Common.Helpers;
using Common.Models.Locale;
using FFImageLoading;
using FFImageLoading.Work;
using MR.Gestures;
using Newtonsoft.Json;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Common.Models.Views.Thread
{
    internal class ThreadListAttachmentTypeGiphyView : BaseThreadListView
    {
        /// <summary>
        /// Longest side of the displayed box before ratio scaling, and the size passed to Giphy()
        /// when building the image URL.
        /// </summary>
        private const int ImageSize = 200;

        /// <summary>
        /// item.Message holds the image URL; item.Attachment holds a JSON ThreadAttachmentTypeGiphy
        /// whose Width and Height, when both positive, avoid downloading the image just to measure
        /// it.
        /// </summary>
        public ThreadListAttachmentTypeGiphyView(ThreadListItem item, bool isMe, bool quoted, Action longPressCallback, Action doubleClickCallback, double ratio = 1)
            : base(isMe, quoted)
        {
            Reports.Assert(item != null, typeof(ThreadListAttachmentTypeGiphyView), nameof(ThreadListAttachmentTypeGiphyView), "item == null");
            if (item == null) return;

            // An empty message leaves Content unset, so the cell renders nothing.
            if (string.IsNullOrEmpty(item.Message)) return;

            var width = 0;
            var height = 0;
            // A missing or malformed attachment is swallowed and width and height stay 0, which
            // makes _GetDimmensions fall back to measuring the downloaded image.
            try
            {
                var att = JsonConvert.DeserializeObject<ThreadAttachmentTypeGiphy>(item.Attachment);
                if (att != null)
                {
                    width = att.Width;
                    height = att.Height;
                }
            }
            catch
            {
            }

            _Content(item.Message, longPressCallback, doubleClickCallback, width, height, ratio);
        }

        /// <summary>
        /// With only a URL the size is unknown, so zeros are passed to force the measuring path.
        /// </summary>
        public ThreadListAttachmentTypeGiphyView(string url, bool isMe, bool quoted, Action longPressCallback, Action doubleClickCallback,
            double ratio = 1) : base(isMe, quoted)
        {
            if (string.IsNullOrEmpty(url)) return;

            _Content(url, longPressCallback, doubleClickCallback, 0, 0, ratio);
        }

        /// <summary>
        /// Completes at once when both sizes are positive; otherwise preloads the sized Giphy URL
        /// through FFImageLoading and completes from the Success callback with the image's original
        /// pixel size.
        /// </summary>
        private Task<Size> _GetDimmensions(string item, int width, int height)
        {
            var promise = new TaskCompletionSource<Size>();
            if (width > 0 && height > 0)
            {
                promise.SetResult(new Size {Width = width, Height = height});
                return promise.Task;
            }

            try
            {
                ImageService.Instance
                    .LoadUrl(item.Giphy(ImageSize))
                    .Success((info, result) =>
                    {
                        promise.SetResult(new Size {Width = info.OriginalWidth, Height = info.OriginalHeight});
                    })
                    .Preload();
            }
            catch
            {
            }

            return promise.Task;
        }

        /// <summary>
        /// Content starts as a preloader and is replaced inside BeginInvokeOnMainThread after the
        /// size is known, so the replacement happens on the UI thread.
        /// </summary>
        private void _Content(string item, Action longPressedCallback, Action doubleClickCallback, int width, int height, double ratio = 1)
        {
            Content = new PreloaderLayoutView();
            ExtendedMainThread.BeginInvokeOnMainThread(async () =>
            {
                var size = await _GetDimmensions(item, width, height);
                // ratio2 is the short side over the long side, so for positive sizes it is at most
                // 1. For example, 400×300 gives 0.75, so the box becomes 200×150; 300×400 gives
                // 150×200, and a square falls into the else branch as 200×200.
                var ratio2 = (float) System.Math.Min(size.Width, size.Height) / System.Math.Max(size.Width, size.Height);
                if (size.Width > size.Height)
                {
                    width = ImageSize;
                    height = (int) (200 * ratio2);
                }
                else
                {
                    width = (int) (200 * ratio2);
                    height = ImageSize;
                }

                // The iOS path subscribes the callbacks to this view's own LongPressing and
                // DoubleTapped events; the other path hands them to GifView instead.
                if (Device.RuntimePlatform == Device.iOS)
                    try
                    {
                        if (longPressedCallback != null)
                        {
                            EventHandler<LongPressEventArgs> longPressEventHandler = null;
                            longPressEventHandler = (sender, args) => { longPressedCallback.Invoke(); };
                            LongPressing += longPressEventHandler;
                        }

                        if (doubleClickCallback != null)
                        {
                            EventHandler<TapEventArgs> tapEventHandler = null;
                            tapEventHandler = (sender, args) => { doubleClickCallback(); };
                            DoubleTapped += tapEventHandler;
                        }

                        // The Frame's corner radius and clipping round the image corners, and the
                        // placeholder is given the same scaled size as the image.
                        Content = new Xamarin.Forms.Frame
                        {
                            Padding = 0,
                            CornerRadius = 10,
                            IsClippedToBounds = true,
                            HasShadow = false,
                            Content = new AppImage
                            {
                                IsOpaque = true,
                                Aspect = Aspect.AspectFit,
                                WidthRequest = width * ratio,
                                HeightRequest = height * ratio,
                                Margin = -5,
                                LoadingPlaceholder = Media.PlaceholderImg(width * ratio, height * ratio),
                                Source = ImageSource.FromUri(new System.Uri(item.Giphy(ImageSize)))
                            }
                        };
                    }
                    catch
                    {
                        // Any exception while building the iOS content, such as System.Uri
                        // rejecting the URL, falls back to the GifView layout with the same size.
                        _DefaultContent(item, longPressedCallback, doubleClickCallback, width, height, ratio);
                    }
                else
                    _DefaultContent(item, longPressedCallback, doubleClickCallback, width, height, ratio);
            });
        }

        /// <summary>
        /// Passes the scaled size, the current BackgroundColor and both callbacks into GifView
        /// instead of subscribing to this view's events.
        /// </summary>
        private void _DefaultContent(string item, Action longPressedCallback, Action doubleClickCallback, int width, int height, double ratio = 1)
        {
            Content = new GifView(item.Giphy(ImageSize), width * ratio, height * ratio, BackgroundColor,
                longPressedCallback, doubleClickCallback);
        }
    }
}
