/*
 * Builds a CollectionView of album photos and reports a tapped item to a caller-supplied callback.
 * Both constructors fill the private range collection and then hand it to _Constructor.
 * _Constructor picks the template, the layout and a fixed HeightRequest from the list type, and
 * wires up selection. The static List helper prepares items for the first constructor: optional
 * locked-album placeholders first, then cloned gallery photos with resolved URLs. _Url is shared
 * by both paths and turns relative photo names into sized gallery URLs.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Common.DataModels;
using Common.Helpers;
using Common.Models.DataTemplates;
using Common.Models.Locale;
using Common.Pages.Gallery;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace Common.Models.Views
{
    public class GalleryPhotoListView : CollectionView
    {
        /// <summary>
        /// Cell size that both constructors give to the item templates; the second constructor's
        /// size argument only shapes the photo URLs.
        /// </summary>
        private readonly Size _size = new Size(100, 100);
        private readonly Action<AlbumListItem> _callback;
        private readonly ObservableRangeCollection<AlbumListItem> _list = new ObservableRangeCollection<AlbumListItem>();

        /// <summary>
        /// A null or empty list hides the view and returns before any layout or selection handler
        /// is set, so Any() and Total() then report nothing.
        /// </summary>
        public GalleryPhotoListView(List<AlbumListItem> list, Size screen, int span, GalleryPhotoListType type, Action<AlbumListItem> callback, Dictionary<long, string> totalLikesCache)
        {
            _callback = callback;

            Reports.Assert(list != null, typeof(GalleryPhotoListView), "GalleryPhotoListView", "list == null");
            if (list == null || !list.Any() == true)
            {
                IsVisible = false;
                return;
            }
            
            _list.AddRange(list, NotifyCollectionChangedAction.Add);

            _Constructor(_list, _size, screen, span, type, totalLikesCache);
        }

        /// <summary>
        /// Turns raw photo strings into items with only Photo set, and always lays them out
        /// horizontally. Unlike the other constructor, an empty list still gets configured and
        /// stays visible.
        /// </summary>
        public GalleryPhotoListView(List<string> list, Size size, Action<AlbumListItem> callback, Dictionary<long, string> totalLikesCache)
        {
            _callback = callback;

            Reports.Assert(list != null, typeof(GalleryPhotoListView), "GalleryPhotoListView", "list == null");
            if (list == null)
            {
                return;
            }
            
            var list2 = list.Select(x => new AlbumListItem { Photo = _Url(x, size) }).ToList();
            
            _list.AddRange(list2, NotifyCollectionChangedAction.Add);

            _Constructor(_list, _size, Size.Zero, 0, GalleryPhotoListType.Horizontal, totalLikesCache);
        }

        /// <summary>
        /// The result is ordered as the pay-locked album placeholder, then the permission-locked
        /// placeholder, then every gallery photo. The album items have Photo overwritten in place,
        /// while photos are cloned before their URL is rewritten.
        /// </summary>
        public static List<AlbumListItem> List(MemberItem item, Size size)
        {
            var nop = item.GalleryAlbums?.FirstOrDefault(x => x.Type == AlbumPermissionType.NeedToPay);
            var nop2 = item.GalleryAlbums?.FirstOrDefault(x => x.Type is AlbumPermissionType.NeedPermission or AlbumPermissionType.RequestSent or AlbumPermissionType.RequestDenied);

            var ret = new List<AlbumListItem>();
            
            if (nop != null)
            {
                nop.Photo = Media.AlbumLockedPayImg(item.Sex, action: Media.ActionProfile);
                ret.Add(nop);
            }
            
            if (nop2 != null)
            {
                nop2.Photo = Media.AlbumLockedImg(item.Sex, action: Media.ActionProfile);
                ret.Add(nop2);
            }
            
            foreach (var dbE in item.GalleryPhotos)
            {
                var x = (AlbumListItem)dbE.Clone();
                x.Photo = _Url(dbE.Photo, size);
                ret.Add(x);
            }

            return ret;
        }

        /// <summary>
        /// Both Any and Total read the backing collection, which stays empty when a constructor
        /// returned early.
        /// </summary>
        public bool Any() => _list.ToList().Any();

        public int Total() => _list.ToList().Count;

        private void _Constructor(ObservableRangeCollection<AlbumListItem> list, Size size, Size screen, int span, GalleryPhotoListType type, Dictionary<long, string> totalLikesCache)
        {
            var count = list.Count;
            
            switch (type)
            {
                case GalleryPhotoListType.Horizontal:
                    ItemTemplate = new DataTemplate(() => new AlbumPhotoDataTemplateViewModel(size));
                    ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal);
                    HeightRequest = size.Height;
                    break;

                case GalleryPhotoListType.Vertical:
                    // On a tablet every item gets its own column, so the grid is one row;
                    // elsewhere it is one column. The height follows from this: a phone with 4
                    // items gets 4 rows of the row height, while a tablet gets a single row.
                    var idiom = Device.Idiom == TargetIdiom.Tablet ? list.Count : 1;
                    ItemTemplate = new DataTemplate(() => new AlbumListItemPhotoDataTemplateViewModel(screen, idiom, "ico_photo_white.png", false, true, totalLikesCache, async obj =>
                        await Navigation.PushAsync(new CommentsPage(obj.Id, Translation.T("Komentarai")))
                    ));
                    ItemsLayout = new GridItemsLayout(idiom, ItemsLayoutOrientation.Vertical);
                    var height2 = BaseDataTemplateViewModel.CalculateHeight(screen, idiom, 1);
                    HeightRequest = 1.Equals(idiom) ? count * height2 : height2;
                    break;

                case GalleryPhotoListType.Grid:
                    ItemTemplate = new DataTemplate(() => new AlbumListItemPhotoDataTemplateViewModel(screen, span, "ico_photo_white.png", false, true, totalLikesCache, async obj =>
                        await Navigation.PushAsync(new CommentsPage(obj.Id, Translation.T("Komentarai")))
                    ));
                    ItemsLayout = new GridItemsLayout(span, ItemsLayoutOrientation.Vertical);
                    var height3 = BaseDataTemplateViewModel.CalculateHeight(screen, span, 1);
                    // Rows are rounded up, so 7 items with span 3 give 3 rows times the row
                    // height.
                    HeightRequest = Math.Ceiling(count * 1.0 / span) * height3;
                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }

            SelectionMode = SelectionMode.Single;
            SelectionChanged += (_, args) =>
            {
                // Clearing SelectedItem raises another change with an empty selection, and this
                // check returns on it. The clearing lets the same photo be picked again.
                if (!(args.CurrentSelection.FirstOrDefault() is AlbumListItem item))
                {
                    return;
                }

                SelectedItem = null;
                _callback?.Invoke(item);
            };

            HorizontalOptions = LayoutOptions.FillAndExpand;
            
            BugFixHelper.BugFix41584(this, list);
        }

        private static string _Url(string item, Size size)
        {
            // The FixSchema result is used as is when it is absolute; otherwise the name goes to
            // Media.Gallery with the requested width and height.
            return !Media.IsAbsolute(StringHelpers.FixSchema(item)) ? Media.Gallery(item, size.Width, size.Height) : StringHelpers.FixSchema(item);
        }
    }
}
