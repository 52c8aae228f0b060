/*
 * Shows one photo as a page of a swipeable carousel. The photo can come from an album entry, a
 * bare URL or an attachment, and the page adds tappable left and right halves and a row of action
 * buttons. Nothing visible is built in the constructors. OnCarouselChildAppearing shows a
 * preloader, then builds the image and button row, and OnCarouselChildDisappearing clears the
 * image and returns to the preloader, so the carousel owner must call both as pages come and go.
 * Url and Line choose their source in the same order: album item, then URL, then attachment. One
 * AppImage is reused across appearances, and its height follows each size allocation.
 */
using System;
using System.Collections.Generic;
using Common.DataModels;
using Common.Helpers;
using Common.Models;
using Common.Models.Locale;
using Common.Models.Views;
using FFImageLoading.Cache;
using Xamarin.Forms;

namespace Common.Pages.Gallery
{
    internal class PhotoCarouselItemPage : BaseContentPage, ICarouselChildPage
    {
        /// <summary>
        /// Passed in by the carousel and handed on to the Like button in _Line(AlbumListItem). It
        /// stays null with the attachment constructor, but that constructor leaves _albumListItem
        /// null, so that path is never reached.
        /// </summary>
        private readonly Dictionary<long, string> _totalLikesCache;
        private readonly AlbumListItem _albumListItem;
        private readonly PhotoAttachmentItem _photoAttachmentItem;
        private readonly Action _tapLeftCallback;
        private readonly Action _tapRightCallback;
        private readonly string _url;
        private readonly bool _download;
        /// <summary>
        /// Null hides the love button in _Line(string); a value gives the button its initial state.
        /// </summary>
        private readonly bool? _love;
        private readonly Action _loveCallback;

        /// <summary>
        /// A single image instance that lives as long as the page: _Photo swaps its source,
        /// OnCarouselChildDisappearing clears it, and OnSizeAllocated sets its height.
        /// </summary>
        private readonly AppImage _photo = new AppImage { Aspect = Aspect.AspectFit, IsOpaque = true };

        /// <summary>
        /// Unlike the other two constructors, this one calls the base constructor without a
        /// palette. Like them, it only stores fields.
        /// </summary>
        public PhotoCarouselItemPage(PhotoAttachmentItem item, Action tapLeftCallback, Action tapRightCallback, bool download = false, bool? love = null,
            Action loveCallback = null)
        {
            Reports.Page(GetType(), TitleReports = "Galerija - nuotrauka");
            _photoAttachmentItem = item;
            _tapLeftCallback = tapLeftCallback;
            _tapRightCallback = tapRightCallback;
            _download = download;
            _love = love;
            _loveCallback = loveCallback;
        }

        public PhotoCarouselItemPage(AlbumListItem item, Action tapLeftCallback, Action tapRightCallback, Dictionary<long, string> cached = null, bool download = false,
            bool? love = null, Action loveCallback = null) : base(
            ColorPalette.Black)
        {
            Reports.Page(GetType(), TitleReports = "Galerija - nuotrauka");
            _albumListItem = item;
            _tapLeftCallback = tapLeftCallback;
            _tapRightCallback = tapRightCallback;
            _totalLikesCache = cached;
            _download = download;
            _love = love;
            _loveCallback = loveCallback;
        }

        public PhotoCarouselItemPage(string url, Action tapLeftCallback, Action tapRightCallback, Dictionary<long, string> cached = null, bool download = false,
            bool? love = null, Action loveCallback = null) : base(
            ColorPalette.Black)
        {
            Reports.Page(GetType(), TitleReports = "Galerija - nuotrauka");
            _url = url;
            _tapLeftCallback = tapLeftCallback;
            _tapRightCallback = tapRightCallback;
            _totalLikesCache = cached;
            _download = download;
            _love = love;
            _loveCallback = loveCallback;
        }

        /// <summary>
        /// On Android the height request only grows: allocations of 800 and then 600 leave it at
        /// 800. On other platforms it tracks every allocation exactly.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if (_photo == null)
                return;
            if (Device.RuntimePlatform == Device.Android)
            {
                if (_photo.HeightRequest < height)
                    _photo.HeightRequest = height;
            }
            else
                _photo.HeightRequest = height;
        }

        public void OnCarouselChildAppearing()
        {
            // The preloader goes up first so the page shows something while a new layout is
            // wrapped around the same _photo on each appearance.
            PreloaderPage(ColorPalette.Black);
            _Content(_Photo(Url()),
                Line());
        }

        public void OnCarouselChildDisappearing()
        {
            // Dropping the source means an off-screen page holds no picture source. The next
            // appearance sets it again through _Photo.
            _photo.Source = null;
            PreloaderPage(ColorPalette.Black);
        }

        /// <summary>
        /// Public so PhotoCarouselPage can preload the next page's image. Returns null when none of
        /// the three sources is set.
        /// </summary>
        public string Url()
        {
            if (_albumListItem != null)
                return _Url(_albumListItem.Photo);
            if (!string.IsNullOrEmpty(_url))
                return _Url(_url);
            if (_photoAttachmentItem != null)
                return _Url(_photoAttachmentItem.Name);
            return null;
        }

        /// <summary>
        /// Uses the same priority as Url, so the buttons act on the photo that is shown. Returns
        /// null when there is no source, and _Content then receives a null row.
        /// </summary>
        public View Line()
        {
            if (_albumListItem != null)
                return _Line(_albumListItem);
            if (!string.IsNullOrEmpty(_url))
                return _Line(_url);
            if (_photoAttachmentItem != null)
                return _Line(_photoAttachmentItem.Name);
            return null;
        }

        private void _Content(AppImage photo, View line)
        {
            PhotoView layout = new PhotoView(photo, null, line, 0.9, 0.1, false);
            // The ScrollView holds the tap overlay from _Layout, so the left and right tap zones
            // lie over the photo and the button row.
            ScrollView content = new ScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = _Layout(layout, _tapLeftCallback, _tapRightCallback)
            };

            BackgroundColor = ColorPalette.Black.Background;
            // Always wrapped in NotifyLayoutView; the debug-log wrapper is added on top only when
            // that setting is on.
            NotifyLayoutView notifyLayoutView = new NotifyLayoutView(this, content);
            if (Settings.IsDebugLogEnabled)
                Content = new DebugLogLayoutView(notifyLayoutView, GetType());
            else
                Content = notifyLayoutView;
        }

        /// <summary>
        /// Builds the button row for a URL or attachment name. It adds zoom (only when the device
        /// check passes and the platform isn't UWP), love (only when _love has a value) and
        /// download (only when _download is set). There are no comments or like buttons because
        /// there is no album item id.
        /// </summary>
        private StackLayout _Line(string item)
        {
            StackLayout layout = new StackLayout
            {
                Padding = new Thickness(10, 25),
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Orientation = StackOrientation.Horizontal
            };

            if (DeviceInfo.IsVersionOptimized() && Device.RuntimePlatform != Device.UWP)
                layout.Children.Add(AlbumListButton.ZoomIn(async () => await Navigation.PushModalAsync(new PhotoZoomPage("", item))));
            if (_love.HasValue)
                layout.Children.Add(AlbumListButton.Love(_love.Value, () => { _loveCallback?.Invoke(); }, AlbumListButton.ButtonSize.Normal));
            if (_download)
                layout.Children.Add(AlbumListButton.Download(async () =>
                {
                    // The URL is resolved when the button is tapped. An empty item makes the tap
                    // do nothing, while a non-empty string that Uri cannot parse makes the
                    // constructor throw.
                    string url = _Url(item);
                    if (string.IsNullOrEmpty(url))
                        return;
                    await SavePhotoToAlbum(new Uri(url));
                }, AlbumListButton.ButtonSize.Normal));
            return layout;
        }

        /// <summary>
        /// The album version of the row holds zoom, download, comments and like buttons; no love
        /// button is added even when _love is set. The padding sits on an outer wrapper that fills
        /// the width, while the inner row aligns to the end.
        /// </summary>
        private StackLayout _Line(AlbumListItem item)
        {
            StackLayout layout = new StackLayout
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Orientation = StackOrientation.Horizontal
            };

            if (DeviceInfo.IsVersionOptimized() && Device.RuntimePlatform != Device.UWP)
                layout.Children.Add(AlbumListButton.ZoomIn(async () => await Navigation.PushModalAsync(new PhotoZoomPage(Title, item.Photo))));

            if (_download)
                layout.Children.Add(AlbumListButton.Download(async () =>
                {
                    string url = _Url(item.Photo);
                    if (string.IsNullOrEmpty(url))
                        return;
                    await SavePhotoToAlbum(new Uri(url));
                }, AlbumListButton.ButtonSize.Normal));
            layout.Children.Add(
                AlbumListButton.Comments(item, async () => await Navigation.PushAsync(new CommentsPage(item.Id, Translation.T("Komentarai"))),
                    AlbumListButton.ButtonSize.Normal));
            // Falls back to a fresh empty dictionary when no cache was passed, so Like always gets
            // a non-null cache, but anything stored in that one isn't shared with other pages.
            layout.Children.Add(AlbumListButton.Like(item, AlbumListButton.ButtonSize.Normal, _totalLikesCache ?? new Dictionary<long, string>()));
            StackLayout content = new StackLayout
            {
                Padding = new Thickness(10, 25),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { layout }
            };
            return content;
        }

        /// <summary>
        /// The assert reports an empty URL but doesn't stop the method: the image keeps its current
        /// source (null after a disappearance) and is still returned.
        /// </summary>
        private AppImage _Photo(string url)
        {
            Reports.Assert(!string.IsNullOrEmpty(url), typeof(PhotoCarouselItemPage), "url", "url == null or empty");
            if (!string.IsNullOrEmpty(url))
            {
                _photo.Source = ImageSource.FromUri(new Uri(url));
                // On Android, FFImageLoading caching is turned off for this image.
                if (Device.RuntimePlatform == Device.Android)
                    _photo.CacheType = CacheType.None;
            }

            return _photo;
        }

        /// <summary>
        /// Null or empty input gives null. If the schema-fixed string is absolute by
        /// Media.IsAbsolute, that string is returned; otherwise the original, unfixed item is
        /// passed to Media.GalleryLarge.
        /// </summary>
        private static string _Url(string item)
        {
            if (string.IsNullOrEmpty(item))
                return null;
            return !Media.IsAbsolute(StringHelpers.FixSchema(item, "http")) ? Media.GalleryLarge(item) : StringHelpers.FixSchema(item, "http");
        }

        /// <summary>
        /// Lays two transparent tap zones over the content with proportional bounds. The left zone
        /// spans x 0 to 0.5, and the right uses x = 1 so its right edge meets the layout's edge;
        /// both cover only the top 90% of the height, which leaves the bottom tenth free of tap
        /// zones.
        /// </summary>
        private static View _Layout(View content, Action tapLeftCallback, Action tapRightCallback)
        {
            StackLayout layoutLeft = new StackLayout { BackgroundColor = Color.Transparent };
            StackLayout layoutRight = new StackLayout { BackgroundColor = Color.Transparent };
            AbsoluteLayout layout = new AbsoluteLayout
            {
                Padding = 0,
                Margin = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            AbsoluteLayout.SetLayoutBounds(layoutLeft, new Rectangle(0, 0, 0.5, 0.9));
            AbsoluteLayout.SetLayoutFlags(layoutLeft, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(layoutRight, new Rectangle(1, 0, 0.5, 0.9));
            AbsoluteLayout.SetLayoutFlags(layoutRight, AbsoluteLayoutFlags.All);
            // With AbsoluteLayoutFlags.All, a width and height of 1 make the content fill the
            // whole layout.
            AbsoluteLayout.SetLayoutBounds(content, new Rectangle(1, 1, 1, 1));
            AbsoluteLayout.SetLayoutFlags(content, AbsoluteLayoutFlags.All);

            // Order matters: children added later sit on top, so the zones added after the content
            // are the ones that receive taps.
            layout.Children.Add(content);
            layout.Children.Add(layoutLeft);
            layout.Children.Add(layoutRight);

            // A null callback leaves that half with no recognizer, so taps there do nothing.
            if (tapLeftCallback != null)
            {
                TapGestureRecognizer leftRecognizer = new TapGestureRecognizer { Command = SingleRunCommand.Create(tapLeftCallback.Invoke) };
                layoutLeft.GestureRecognizers.Add(leftRecognizer);
            }

            if (tapRightCallback != null)
            {
                TapGestureRecognizer rightRecognizer = new TapGestureRecognizer { Command = SingleRunCommand.Create(tapRightCallback.Invoke) };
                layoutRight.GestureRecognizers.Add(rightRecognizer);
            }

            return layout;
        }
    }
}
