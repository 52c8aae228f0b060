/*
 * Filter page for the around list on the "around/filter" route. Closing runs the same steps as the
 * game filter: flag AroundPage and AroundGamePage for reload, reload through the parent tabbed
 * page when one was given, then drop the MemberAround cache. The form and location sections are
 * empty layouts, while the gender section is left to FilterPage.
 */
using Common.DataModels;
using Common.Helpers;
using Common.Models;
using Common.Models.Db;
using Common.Models.Locale;
using Common.Models.Route;
using Common.Models.Views;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Button = Xamarin.Forms.Button;

namespace Common.Pages.Members
{
    class AroundFilterPage : FilterPage
    {
        readonly AroundTabbedPage _tabbedParent;

        public AroundFilterPage() : 
            base(new RouteRequest("around/filter", Router.Filter("Around", new RouteParams()))) {

            Reports.Page(this.GetType(), TitleReports = "Nariai - filtras");
        }

        public AroundFilterPage(AroundTabbedPage parent) :
            base(new RouteRequest("around/filter", Router.Filter("Around", new RouteParams())))
        {
            _tabbedParent = parent;
            Reports.Page(this.GetType(), TitleReports = "Nariai - filtras");
        }

        /// <summary>
        /// The cache drop is awaited, so the callback completes only after the MemberAround entries
        /// are gone.
        /// </summary>
        protected override async Task CloseCallback()
        {
            PropertyStorage.SetShouldReloadPage(typeof(AroundPage));
            PropertyStorage.SetShouldReloadPage(typeof(AroundGamePage));

            _tabbedParent?.ReloadGamePage(typeof(AroundFilterPage));

            await CacheDbModel.Instance.DropAsync(new List<RouterRequestCacheKey> {
                RouterRequestCacheKey.MemberAround
            });
        }

        protected override StackLayout Form(ScrollView parent, MemberFilterItem data)
        {
            return new StackLayout();
        }

        /// <summary>
        /// Returns "Member", while the route's filter params are built under the name "Around".
        /// </summary>
        protected override string FilterPrefix()
        {
            return "Member";
        }

        protected override StackLayout FormLocation(FilterItem data)
        {
            return new StackLayout();
        }
    }
}
