/*
 * Lists game albums matched by keyword: the route carries the item's title, slugified, as the name
 * parameter and uses the long-lived Game cache. Tapping an entry opens the game ItemPage for that
 * entry's Id.
 */
using Common.Extensions;
using Common.Helpers;
using Common.Models;
using Common.Models.Route;
using Common.Pages.Gallery;
using System.Threading.Tasks;

namespace Common.Pages.Games
{
    internal class KeywordPage : BaseAlbumPage
    {

        #region Constructors

        public KeywordPage(DataModels.AlbumListItem item) : base(new RouteRequest("games/keyword", new RouteParams().Set("name", item.Title.Slugify(), true),
            new RouteRequestCache(RouterRequestCacheKey.Game, RouteRequestCache.LongCacheValidity)), "ico_photo_white.png", false, false, false)
        {
            Reports.Page(GetType(), TitleReports = "Žaidimai");

            // Falls back to Settings.DefaultTitle when the item has no title.
            Title = item.Title ?? Settings.DefaultTitle;
        }

        #endregion
        #region Override methods

        protected override async Task ItemTappedCallback(DataModels.AlbumListItem item, DataModels.IGenericPaginator<DataModels.AlbumListItem> list)
        {
            Reports.Assert(item != null, typeof(ListPage), "ItemTappedCallback", "item == null");
            // A null item is reported through Reports.Assert and then ignored, so no page is
            // pushed.
            if (item == null)
            {
                return;
            }
            await Navigation.PushAsync(new ItemPage(item.Id));
        }

        #endregion
    }
}
