/*
 * Shows the top-level games list and routes each tapped entry to a keyword page or an album page
 * depending on its Id. Both constructors share one static cache setting and finish in
 * _Constructor, which sets the translated title and turns off item title translation.
 */
using Common.Extensions;
using Common.Helpers;
using Common.Models;
using Common.Models.Route;
using Common.Pages.Gallery;
using System.Threading.Tasks;
using Xamarin.Forms;
using Locale = Common.Models.Locale;

namespace Common.Pages.Games
{
    internal class MainPage : BaseAlbumPage
    {
        #region Constants

        public const string RouterRequestPath = "games/index";

        #endregion
        #region Variables

        private static readonly string PageTitle = "Žaidimai";
        /// <summary>
        /// Shared by both constructors, so the index request is cached under the Game key with the
        /// long validity either way.
        /// </summary>
        private static readonly RouteRequestCache RequestCache = new RouteRequestCache(RouterRequestCacheKey.Game, RouteRequestCache.LongCacheValidity);

        #endregion
        #region Constructors

        public MainPage(RouterNavigation nav = null) : base(new RouteRequest(nav, RequestCache), "ico_photo_white.png", false, false, false)
        {
            _Constructor();
        }

        public MainPage() : base(new RouteRequest("games/index", null, RequestCache), "ico_photo_white.png", false, false, false)
        {
            _Constructor();
        }

        #endregion
        #region Override methods

        protected override async Task ItemTappedCallback(DataModels.AlbumListItem item, DataModels.IGenericPaginator<DataModels.AlbumListItem> list)
        {
            Reports.Assert(item != null, typeof(MainPage), "ItemTappedCallback", "item == null");
            if (item == null)
            {
                return;
            }
            // Id 0 or below opens KeywordPage, which routes by the slugified title; Id 12 opens
            // ListPage, which routes by id. The cast gives both branches the common type
            // BaseAlbumPage.
            var page = item.Id <= 0 ? (BaseAlbumPage) new KeywordPage(item) : new ListPage(item);
            await Navigation.PushAsync(page);
        }

        #endregion
        #region Private methods

        private void _Constructor()
        {
            Reports.Page(GetType(), TitleReports = PageTitle);

            Title = Locale.Translation.T(PageTitle);
            TranslateItemTitle = false;
        }

        #endregion

    }
}
