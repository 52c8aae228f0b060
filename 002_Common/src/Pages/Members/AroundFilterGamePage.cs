/*
 * Filter page for the around game. FilterPage gets the "around/gamefilter" route with "Around"
 * filter params, and the overrides return empty layouts for the form, gender and location
 * sections. When the filter closes, it flags AroundPage and AroundGamePage for reload and asks the
 * parent tabbed page, if there is one, to reload the game tab. It then drops the cached
 * MemberAround data so the list is fetched again.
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
    class AroundFilterGamePage : FilterPage
    {
        /// <summary>
        /// Null when the page is built with the parameterless constructor; CloseCallback then skips
        /// the tab reload.
        /// </summary>
        readonly AroundTabbedPage _tabbedParent;

        public AroundFilterGamePage() : 
            base(new RouteRequest("around/gamefilter", Router.Filter("Around", new RouteParams()))) {

            Reports.Page(this.GetType(), TitleReports = "Nariai - filtras");
        }

        public AroundFilterGamePage(AroundTabbedPage parent) :
            base(new RouteRequest("around/gamefilter", Router.Filter("Around", new RouteParams())))
        {
            _tabbedParent = parent;
            Reports.Page(this.GetType(), TitleReports = "Nariai - filtras");
        }

        protected override async Task CloseCallback()
        {
            PropertyStorage.SetShouldReloadPage(typeof(AroundPage));
            PropertyStorage.SetShouldReloadPage(typeof(AroundGamePage));

            _tabbedParent?.ReloadGamePage(typeof(AroundGamePage));

            await CacheDbModel.Instance.DropAsync(new List<RouterRequestCacheKey> {
                RouterRequestCacheKey.MemberAround
            });
        }

        protected override StackLayout Form(ScrollView parent, MemberFilterItem data)
        {
            return new StackLayout();
        }

        protected override StackLayout FormGender(FilterItem data)
        {
            return new StackLayout();
        }

        /// <summary>
        /// Filter keys for this page use the "Around" prefix, the same name as the route's filter
        /// params.
        /// </summary>
        protected override string FilterPrefix()
        {
            return "Around";
        }

        protected override StackLayout FormLocation(FilterItem data)
        {
            return new StackLayout();
        }
    }
}
