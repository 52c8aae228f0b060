/*
 * Shows the most popular albums as a cached album list, replacing the base toolbar with a single
 * filter entry and placing the filter header above the list. Tapping an album opens AlbumPage with
 * the current list and a request for the same path that carries no cache setting.
 */
using System;
using System.Threading.Tasks;
using Common.Models;
using Common.Models.DataTemplates;
using Common.Models.Locale;
using Common.Models.Route;
using Xamarin.Forms;

namespace Common.Pages.Gallery
{
    internal class TopPage : BaseAlbumPage
    {
        public const string RouterRequestPath = "gallery/top";

        /// <summary>
        /// Unlike the request given to the base, _req carries no cache setting, and it is the
        /// request AlbumPage receives.
        /// </summary>
        private readonly RouteRequest _req = new RouteRequest(RouterRequestPath);

        public TopPage() : base(new RouteRequest(RouterRequestPath, cache: new RouteRequestCache(RouterRequestCacheKey.GalleryTop, RouteRequestCache.CacheValidity)), "ico_photo_white.png")
        {
            this.Title = Translation.T("Populiariausios");

            // Clearing first removes any toolbar items the base added, leaving only the filter
            // entry.
            this.ToolbarItems.Clear();
            this.ToolbarItems.Add(new ToolbarItem(Translation.T("Filtras"), PropertyStorage.IsDarkModeEnabled ? "ico_search_toolbar_white.png" : "ico_search_toolbar.png", async () =>
            {
                Helpers.Reports.Click(GetType(), "Filtras");
                await Navigation.PushAsync(new FilterPage());
            }));
        }

        protected override View Prepend() => this.PrependFilter();

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Helpers.Reports.Page(this.GetType(), TitleReports = "Galerijos - populiariausi");
        }

        protected override async Task ItemTappedCallback(DataModels.AlbumListItem item, DataModels.IGenericPaginator<DataModels.AlbumListItem> list)
        {
            if (!CanExecuteItemTapped)
            {
                return;
            }

            // A null item is reported through Assert and then dropped without navigating.
            Helpers.Reports.Assert(item != null, typeof(TopPage), nameof(ItemTappedCallback), "item == null");
            if (item == null)
            {
                return;
            }

            // The current ticks are stamped just before the push, recording when the last tap went
            // through.
            ItemTappedExecutedAt = DateTime.Now.Ticks;
            await this.Navigation.PushAsync(new AlbumPage(item, _req, list));
        }
    }
}
