/*
 * Shows the top newsfeed entries as an authorized web page with a toolbar button that opens a
 * filter screen. Each constructor and each filter update runs the same setup, which rebuilds the
 * toolbar so the button carries the latest route parameters.
 */
using Common.DataModels;
using Common.Helpers;
using Common.Models;
using Common.Models.Locale;
using Common.Models.Route;
using Newtonsoft.Json;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Common.Pages.Newsfeed
{
    class TopPage : WebPage
    {
        static readonly string PageTitle = "Top";
        public const string RouterRequestPath = "newsfeed/top";

        /// <summary>
        /// The route comes from the navigation object rather than the fixed top path.
        /// </summary>
        public TopPage(RouterNavigation nav = null) : base(Router.Authorized(Auth.Ident, Router.Url(new RouteRequest(nav)), true), Translation.T(PageTitle))
        {
            _Constructor();
        }
        
        public TopPage() : base(Router.Authorized(Auth.Ident, Router.Url(new RouteRequest(RouterRequestPath)), true), Translation.T(PageTitle))
        {
            _Constructor();
        }
    
        public TopPage(RouteParams routeParams) : base(Router.Authorized(Auth.Ident, Router.Url(new RouteRequest(RouterRequestPath, routeParams)), true), Translation.T(PageTitle))
        {
            _Constructor(routeParams);
        }

        public void FilterUpdated(RouteParams routeParams)
        {
            // This runs first so the toolbar's filter button captures the new parameters before
            // the page reloads with them.
            this._Constructor(routeParams);
            OpenUrl(Router.Authorized(Auth.Ident, Router.Url(new RouteRequest(RouterRequestPath, routeParams)), true));
        }

        void _Constructor(RouteParams routeParams = null)
        {
            Reports.Page(this.GetType(), TitleReports = "Srautas - top");
        
            Title = Models.Locale.Translation.T(PageTitle);

            // Cleared so that repeated setup never stacks duplicate filter buttons.
            ToolbarItems.Clear();
            ToolbarItems.Add(new ToolbarItem(Models.Locale.Translation.T("Filtras"), Models.PropertyStorage.IsDarkModeEnabled ? "ico_search_toolbar_white.png" : "ico_search_toolbar.png", () => {
                Reports.Click(this.GetType(), "Filtras");
                ExtendedMainThread.BeginInvokeOnMainThread(async () => {
                    // The parent passed here is null when this page is not hosted in a MainPage,
                    // since "as" yields null on a type mismatch.
                    await this.Navigation.PushAsync(new Newsfeed.FilterPage((this.Parent as MainPage), routeParams));
                });
            }));
        }

        protected override void OnAppearing()
		{
			base.OnAppearing();
            if (!NavigationHelper.ValidatesOnAppearing(Navigation, this)) return;
			ReloadNavigationBadges();
		}
	}
}
