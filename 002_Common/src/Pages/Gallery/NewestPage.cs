/*
 * Lists the newest gallery albums through a request cached under GalleryNewest with
 * RouteRequestCache.CacheValidity. A filter toolbar item opens FilterPage and a filter view is
 * prepended above the list. Tapping an album opens AlbumPage with the parameterless request and
 * the current paginator, using the same tap guard as the other album pages.
 */
using System;
using System.Threading.Tasks;
using Common.DataModels;
using Common.Helpers;
using Common.Models;
using Common.Models.DataTemplates;
using Common.Models.Locale;
using Common.Models.Route;
using Xamarin.Forms;

namespace Common.Pages.Gallery
{
    internal class NewestPage : BaseAlbumPage
    {
        public const string RouterRequestPath = "gallery/new";
        private readonly RouteRequest _req = new RouteRequest(RouterRequestPath);

        public NewestPage() : base(
            new RouteRequest(RouterRequestPath,
                cache: new RouteRequestCache(RouterRequestCacheKey.GalleryNewest, RouteRequestCache.CacheValidity)),
            "ico_photo_white.png")
        {
            Title = Translation.T("Naujausios");

            // The toolbar is cleared so the filter item is the only one. Its icon follows the
            // dark-mode setting as it stands when the page is constructed.
            ToolbarItems.Clear();
            ToolbarItems.Add(new ToolbarItem(Translation.T("Filtras"),
                PropertyStorage.IsDarkModeEnabled ? "ico_search_toolbar_white.png" : "ico_search_toolbar.png", async () =>
                {
                    Reports.Click(GetType(), "Filtras");
                    await Navigation.PushAsync(new FilterPage());
                }));
        }

        protected override View Prepend() => PrependFilter();

        protected override async Task ItemTappedCallback(AlbumListItem item, IGenericPaginator<AlbumListItem> list)
        {

            if (!CanExecuteItemTapped) return;
            ItemTappedExecutedAt = DateTime.Now.Ticks;

            Reports.Assert(item != null, typeof(NewestPage), "ItemTappedCallback", "item == null");
            if (item == null) return;

            // Unlike the profile album page, no extra AlbumPage flags are passed here, so
            // AlbumPage's defaults apply.
            await Navigation.PushAsync(new AlbumPage(item, _req, list));
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Reports.Page(GetType(), TitleReports = "Galerijos - naujausios");
        }
    }
}
