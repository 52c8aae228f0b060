/*
 * Lists the gifts in one gift group for a target id: the route carries the id and the group's Id
 * as groupId with the long Gift cache. Tapping a gift opens the gift ItemPage with the same id and
 * the tapped item.
 */
using Common.Extensions;
using Common.Helpers;
using Common.Models;
using Common.Models.Route;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Common.Pages.Gift
{
    internal class ListPage : BasePage
    {

        #region Variables

        /// <summary>
        /// Kept only to pass on to ItemPage, which sends the gift for this id.
        /// </summary>
        private readonly long _id;

        #endregion
        #region Constructors

        public ListPage(long id, DataModels.AlbumListItem item) : base(new RouteRequest("gifts/index", new RouteParams().Set("id", id, true).Set("groupId", item.Id, true),
            new RouteRequestCache(RouterRequestCacheKey.Gift, RouteRequestCache.LongCacheValidity))) 
        {
            Reports.Page(GetType(), TitleReports = "Dovanų sąrašas");

            _id = id;
            Title = item.Title ?? Settings.DefaultTitle;
        }

        #endregion
        #region Overrided methods

        protected override async Task ItemTappedCallback(DataModels.AlbumListItem item, DataModels.IGenericPaginator<DataModels.AlbumListItem> list)
        {
            Reports.Assert(item != null, typeof(ListPage), "ItemTappedCallback", "item == null");
            // Null taps are asserted and ignored.
            if (item == null)
            {
                return;
            }
            await Navigation.PushAsync(new ItemPage(_id, item));
        }

        #endregion
    }
}
