/*
 * Shows one gallery photo as a fixed-size tile with rounded corners, built by either of two
 * constructors that differ only in the item type and the path field (Photo or Name). Each
 * constructor turns the path into a URL and builds an AspectFill AppImage with a placeholder of
 * the same size. It then wires optional long-press, double-tap and tap handlers from the
 * gesture-enabled StackLayout base. Finally it sizes the tile and wraps the image in a clipped
 * Frame. A null item logs an assertion and leaves the layout empty and unsized.
 */
using System;
using Common.DataModels;
using Common.Helpers;
using FFImageLoading.Cache;
using Xamarin.Forms;

namespace Common.Models.Views
{
    public class AlbumPhotoView : MR.Gestures.StackLayout
    {
        /// <summary>
        /// Applied as the layout's padding on every side, this leaves a 1-unit ring of the tile's
        /// background around the rounded photo frame.
        /// </summary>
        private const int LayoutPadding = 1;
        public AlbumPhotoView(AlbumListItem item, Size size, Action<AlbumListItem> callback, Action longPressedCallback, Action doubleClickCallback, bool noCache = true)
        {
            Reports.Assert(item != null, typeof(GalleryPhotoListView), nameof(Element), "item == null");
            if (item == null)
            {
                return;
            }

            // An absolute URL is used once its schema is fixed to http. A relative path becomes a
            // gallery URL sized to the tile. The new Uri call below throws for any result that is
            // not an absolute URI.
            string photoUrl = Media.IsAbsolute(item.Photo.FixSchema("http"))
                ? item.Photo.FixSchema("http")
                : Media.Gallery(item.Photo, size.Width, size.Height, "profile");

            var image = new AppImage()
            {
                Aspect = Aspect.AspectFill,
                IsOpaque = true,
                BackgroundColor = StyleKit.SecondaryBackgroundColor,
                WidthRequest = size.Width,
                HeightRequest = size.Height,
                Source = new UriImageSource { Uri = new Uri(photoUrl) },
                LoadingPlaceholder = Media.PlaceholderImg(size.Width, size.Height, "crop")
            };

            // With noCache, which is the default, Android loads the image with FFImageLoading
            // caching turned off. Other platforms keep the default cache.
            if (noCache && Device.RuntimePlatform == Device.Android)
            {
                image.CacheType = CacheType.None;
            }

            // Each handler is attached only when it is given, and only the tap handler receives
            // the item.
            if (longPressedCallback != null)
            {
                LongPressing += (sender, args) =>
                {
                    longPressedCallback.Invoke();
                };
            }

            if (doubleClickCallback != null)
            {
                DoubleTapped += (sender, args) =>
                {
                    doubleClickCallback.Invoke();
                };
            }

            if (callback != null)
            {
                Tapped += (sender, args) =>
                {
                    callback.Invoke(item);
                };
            }

            Spacing = 0;
            Margin = 0;
            Padding = LayoutPadding;
            WidthRequest = size.Width;
            HeightRequest = size.Height;
            BackgroundColor = StyleKit.SecondaryBackgroundColor;

            // CornerRadius 10 with IsClippedToBounds trims the AspectFill image to the rounded
            // shape.
            Children.Add(new Frame()
            {
                Padding = 0,
                CornerRadius = 10,
                IsClippedToBounds = true,
                HasShadow = false,

                Content = image
            });
        }


        /// <summary>
        /// Follows the same steps for an attachment, using its Name as the photo path. Unlike the
        /// other constructor, it leaves the tile's own background colour unset.
        /// </summary>
        public AlbumPhotoView(PhotoAttachmentItem item, Size size, Action<PhotoAttachmentItem> callback, Action longPressedCallback, Action doubleClickCallback, bool noCache = true)
        {
            Reports.Assert(item != null, typeof(GalleryPhotoListView), nameof(Element), "item == null");
            if (item == null)
            {
                return;
            }

            string photoUrl = Media.IsAbsolute(item.Name.FixSchema("http"))
                ? item.Name.FixSchema("http")
                : Media.Gallery(item.Name, size.Width, size.Height, "profile");

            var image = new AppImage()
            {
                Aspect = Aspect.AspectFill,
                IsOpaque = true,
                BackgroundColor = StyleKit.SecondaryBackgroundColor,
                WidthRequest = size.Width,
                HeightRequest = size.Height,
                Source = new UriImageSource { Uri = new Uri(photoUrl) },
                LoadingPlaceholder = Media.PlaceholderImg(size.Width, size.Height, "crop")
            };

            if (noCache && Device.RuntimePlatform == Device.Android)
            {
                image.CacheType = CacheType.None;
            }

            if (longPressedCallback != null)
            {
                LongPressing += (sender, args) =>
                {
                    longPressedCallback.Invoke();
                };
            }

            if (doubleClickCallback != null)
            {
                DoubleTapped += (sender, args) =>
                {
                    doubleClickCallback.Invoke();
                };
            }

            if (callback != null)
            {
                Tapped += (sender, args) =>
                {
                    callback.Invoke(item);
                };
            }

            Spacing = 0;
            Margin = 0;
            Padding = LayoutPadding;
            WidthRequest = size.Width;
            HeightRequest = size.Height;


            Children.Add(new Frame()
            {
                Padding = 0,
                CornerRadius = 10,
                IsClippedToBounds = true,
                HasShadow = false,

                Content = image
            });
        }
    }
}
