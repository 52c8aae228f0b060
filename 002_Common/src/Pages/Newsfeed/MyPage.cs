/*
 * Provides web pages that show a member's newsfeed, loaded from an authorized newsfeed/feed/{id}
 * route. MyPage is the signed-in user's own feed tab, built on the member feed page.
 */
using Common.DataModels;
using Common.Helpers;
using Common.Models;
using Common.Models.Locale;
using Common.Models.Route;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Common.Pages.Newsfeed
{
    class MyPage : ProfileWebPage
    {
        static readonly string PageTitle = "Mano";
        /// <summary>
        /// long.Parse throws if the stored id is missing or not numeric. The base constructor body
        /// runs first, so the title and report set here replace the member-feed ones.
        /// </summary>
        public MyPage() : base(long.Parse(PropertyStorage.Id))
        {
            Reports.Page(this.GetType(), TitleReports = "Srautas - mano");

            this.Title = Translation.T(PageTitle);
        }
    }

    class ProfileWebPage : WebPage
    {
        public ProfileWebPage(MemberItem item, Models.Views.HorizontalScrollView navigation = null) : base(Router.Authorized(Auth.Ident, Router.Url(new RouteRequest($"newsfeed/feed/{item.Id}")), true), null, navigation)
        {
            _Constructor();
        }
        
        public ProfileWebPage(long id, Models.Views.HorizontalScrollView navigation = null) : base(Router.Authorized(Auth.Ident, Router.Url(new RouteRequest($"newsfeed/feed/{id}")), true), null, navigation)
        {
            _Constructor();
        }
        
        /// <summary>
        /// With no member given, the feed for Auth.Id is loaded.
        /// </summary>
        public ProfileWebPage(Models.Views.HorizontalScrollView navigation = null) : base(Router.Authorized(Auth.Ident, Router.Url(new RouteRequest("newsfeed/feed/" + Auth.Id)), true), null, navigation)
        {
            _Constructor();
        }

        void _Constructor()
        {
            Reports.Page(this.GetType(), TitleReports = "Nario srautas");

            Title = Translation.T("Srautas");
        }
    }
}
