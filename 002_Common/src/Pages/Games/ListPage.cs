/*
 * Lists the games inside one album: the route passes the album's Id as the id parameter with the
 * long Game cache, the page title comes from the album, and tapping a game pushes the Games
 * ItemPage for its Id.
 */
using Common.Extensions;
using Common.Helpers;
using Common.Models;
using Common.Models.Route;
using Common.Pages.Gallery;
using System.Threading.Tasks;

namespace Common.Pages.Games
{
    internal class ListPage : BaseAlbumPage
    {

        #region Constructors

        public ListPage(DataModels.AlbumListItem item) : base(new RouteRequest("games/list", new RouteParams().Set("id", item.Id, true),
            new RouteRequestCache(RouterRequestCacheKey.Game, RouteRequestCache.LongCacheValidity)), "ico_photo_white.png", false, false, false) 
        {
            Reports.Page(GetType(), TitleReports = "Žaidimai");

            // Uses Settings.DefaultTitle when the album title is null.
            Title = item.Title ?? Settings.DefaultTitle;
        }

        #endregion
        #region Override methods

        protected override async Task ItemTappedCallback(DataModels.AlbumListItem item, DataModels.IGenericPaginator<DataModels.AlbumListItem> list)
        {
            Reports.Assert(item != null, typeof(ListPage), "ItemTappedCallback", "item == null");
            // Null items are asserted and dropped without navigating.
            if (item == null)
            {
                return;
            }
            await Navigation.PushAsync(new ItemPage(item.Id));
        }

        #endregion
    }
}
