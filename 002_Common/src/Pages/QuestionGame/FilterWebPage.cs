/*
 * Shows the authorized filter route in a web view and turns any link to another path on the site
 * into native navigation: the load is cancelled, the game page is flagged for reload, the question
 * game tab is selected and this page is popped.
 */
using System;
using System.Threading.Tasks;
using Common.Helpers;
using Common.Models;
using Common.Models.Locale;
using Common.Models.Route;
using Xamarin.Forms;

namespace Common.Pages.QuestionGame
{
    class FilterWebPage : BasePage
    {
        public const string RouterRequestPath = "questiongameplus/filter";

        public FilterWebPage(MainPage parent) : base(parent, RouterRequestPath, Router.Authorized(Auth.Ident, Router.Url(new RouteRequest(RouterRequestPath))), Translation.T(PageTitle))
        {
            _Constructor();
        }

        private void _Constructor()
        {
            Reports.Page(GetType(), TitleReports = "Ar norėtum susitikti?");

            Title = Translation.T(PageTitle);
        }

        private static readonly string PageTitle = "Filtras";

        /// <inheritdoc />
        protected override async Task NativeRouting(WebNavigatingEventArgs args, MainPage parent = null)
        {
            var url = args.Url;
            // The filter path itself and the encoded account redirect are excluded so they still
            // load in place, and URLs off this host also go to the base routing.
            if (url.Contains(Settings.HostNoSchema + "/") && !IsPath(url, "/account/redirect/encoded") && !IsPath(url, "/" + RouterRequestPath))
            {
                await SemaphoreSlimLocker.WaitAsync();
                try
                {
                    // Cancelling stops the web view from loading the target inside this page.
                    args.Cancel = true;
                    PropertyStorage.SetShouldReloadPage(typeof(GameWebPage), nameof(NativeRouting));
                    ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                    {
                        // The parent argument is optional, so without it only the pop happens.
                        if (parent != null) parent.CurrentPage = parent.QuestionGameTabItem;
                        await NavigationPopAsync();
                    }, nameof(NativeRouting));
                }
                finally
                {
                    SemaphoreSlimLocker.Release();
                }
            }
            else await base.NativeRouting(args, parent);
        }
    }
}
