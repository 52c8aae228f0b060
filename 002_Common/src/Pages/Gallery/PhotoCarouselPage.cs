/*
 * Holds a carousel of PhotoCarouselItemPage children built from album items, attachments or URL
 * strings. It picks the starting page by looking up the chosen item in a dictionary filled while
 * the children are added. The title is kept as a position counter out of the list size. Tapping
 * the left or right half of a photo moves back or forward, wrapping at the ends, and each page
 * change preloads the next page's image in the background through its Url method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.DataModels;
using Common.Helpers;
using Common.Models;
using Common.Models.Locale;
using Xamarin.Forms;

namespace Common.Pages.Gallery
{
    internal class PhotoCarouselPage : BaseCarouselPage
    {
        private readonly int _itemCount;
        /// <summary>
        /// Starts as an empty dictionary, but the album constructor replaces it with its argument,
        /// which may be null. Every use therefore falls back with ??.
        /// </summary>
        protected readonly Dictionary<long, string> TotalLikesCache = new Dictionary<long, string>();

        /// <summary>
        /// Only this constructor sets the counter title directly, through _UpdateTitle at the end
        /// of _Children.
        /// </summary>
        public PhotoCarouselPage(AlbumListItem item, List<AlbumListItem> list, Dictionary<long, string> cached = null)
        {
            Reports.Page(GetType(), TitleReports = "Galerija - albumo nuotrauka");
            BackgroundColor = ColorPalette.Black.Background;
            TotalLikesCache = cached;
            // The list must not be null. Its count becomes the total shown in the title.
            _itemCount = list.Count;
            _Children(item, list);
        }

        public PhotoCarouselPage(PhotoAttachmentItem item, List<PhotoAttachmentItem> list, bool download = false, bool? love = null, Action loveCallback = null)
        {
            Reports.Page(GetType(), TitleReports = "Nuotraukų peržiūra");
            BackgroundColor = ColorPalette.Black.Background;
            _itemCount = list.Count;
            Dictionary<PhotoAttachmentItem, BaseContentPage> children = new Dictionary<PhotoAttachmentItem, BaseContentPage>();
            foreach (PhotoAttachmentItem protoItem in list)
            {
                PhotoCarouselItemPage itemPage = new PhotoCarouselItemPage(protoItem, _TapLeftCallback, _TapRightCallback, download, love, loveCallback);
                // Dictionary.Add throws ArgumentException on a duplicate key, so the list must not
                // hold the same item twice by that type's equality.
                children.Add(protoItem, itemPage);
                Children.Add(itemPage);
            }

            // When the chosen item isn't in the list, CurrentPage is left unchanged.
            if (children.TryGetValue(item, out BaseContentPage child))
                CurrentPage = child;
        }

        public PhotoCarouselPage(string item, IList<string> list, bool download = false, bool? love = null, Action loveCallback = null)
        {
            Reports.Page(GetType(), TitleReports = "Nuotraukų peržiūra");
            BackgroundColor = ColorPalette.Black.Background;
            _itemCount = list.Count;
            Dictionary<string, BaseContentPage> children = new Dictionary<string, BaseContentPage>();
            foreach (string protoItem in list)
            {
                // In this constructor the field still holds its initial dictionary, so the ??
                // fallback is not taken.
                PhotoCarouselItemPage itemPage = new PhotoCarouselItemPage(protoItem, _TapLeftCallback, _TapRightCallback, TotalLikesCache ?? new Dictionary<long, string>(), download, love,
                    loveCallback);
                children.Add(protoItem, itemPage);
                Children.Add(itemPage);
            }

            if (children.TryGetValue(item, out BaseContentPage child))
                CurrentPage = child;
        }

        private void _Children(AlbumListItem item, List<AlbumListItem> list)
        {
            // A null item is reported and then leaves the carousel with no children.
            Reports.Assert(item != null, typeof(PhotoCarouselPage), nameof(_Children), "item == null");
            if (item == null)
                return;
            Dictionary<AlbumListItem, BaseContentPage> children = new Dictionary<AlbumListItem, BaseContentPage>();
            foreach (AlbumListItem protoItem in list)
            {
                PhotoCarouselItemPage itemPage = new PhotoCarouselItemPage(protoItem, _TapLeftCallback, _TapRightCallback, TotalLikesCache ?? new Dictionary<long, string>(),
                    PropertyStorage.Id == item.UserId.ToString());
                children.Add(protoItem, itemPage);
                Children.Add(itemPage);
            }

            if (children.TryGetValue(item, out BaseContentPage child))
                CurrentPage = child;
            _UpdateTitle();
        }

        private void _UpdateTitle()
        {
            // IndexOf gives -1 when CurrentPage isn't a child, and the title is then left as it
            // was. The third of ten pages shows 3, the translated word, then 10.
            int currentIndex = Children.IndexOf(CurrentPage);
            if (currentIndex == -1)
                return;
            Title = $"{currentIndex + 1} {Translation.T("iš")} {_itemCount}";
        }

        protected override void OnCurrentPageChanged()
        {
            base.OnCurrentPageChanged();
            _UpdateTitle();
            // Runs on the main thread after the title update. It preloads only the page at index +
            // 1, with no wrap, so the last page preloads nothing; children that aren't item pages,
            // or that have an empty URL, are skipped.
            ExtendedMainThread.BeginInvokeOnMainThread(async () =>
            {
                int currentIndex = Children.IndexOf(CurrentPage);
                if (currentIndex == -1)
                    return;
                Page page = Children.ElementAtOrDefault(currentIndex + 1);
                if (page == null)
                    return;
                if (!(page is PhotoCarouselItemPage pageLeft))
                    return;
                string url = pageLeft.Url();
                if (string.IsNullOrEmpty(url))
                    return;
                await ImageServiceHelper.PreloadAsync(new List<string> { url });
            });
        }

        /// <summary>
        /// Wraps around: on the first page ElementAtOrDefault(-1) returns null, so the last child
        /// becomes current.
        /// </summary>
        private void _TapLeftCallback()
        {
            int currentIndex = Children.IndexOf(CurrentPage);
            if (currentIndex == -1)
                return;
            ContentPage pageLeft = Children.ElementAtOrDefault(currentIndex - 1);
            if (pageLeft != null)
            {
                CurrentPage = pageLeft;
                return;
            }

            ContentPage pageRight = Children.LastOrDefault();
            if (pageRight != null)
                CurrentPage = pageRight;
        }

        /// <summary>
        /// Wraps around: on the last page index + 1 is out of range, so the first child becomes
        /// current.
        /// </summary>
        private void _TapRightCallback()
        {
            int currentIndex = Children.IndexOf(CurrentPage);
            if (currentIndex == -1)
                return;
            ContentPage pageRight = Children.ElementAtOrDefault(currentIndex + 1);
            if (pageRight != null)
            {
                CurrentPage = pageRight;
                return;
            }

            ContentPage pageLeft = Children.FirstOrDefault();
            if (pageLeft != null)
                CurrentPage = pageLeft;
        }
    }
}
