/*
 * Hosts the question-game screens as web pages and intercepts their in-page navigation, turning
 * selected link targets into native actions. Each instance subscribes to its own Navigating event,
 * which hands the target URL to NativeRouting. When a parent tab container is known, links to the
 * main, opened or closed paths switch that container's current tab. Otherwise the mutual-wishes,
 * my-wishes and help paths push a native page, with pushes from every instance serialized through
 * one static semaphore. The _path given at construction stops a page from rerouting links that
 * point to its own path.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Common.Models;
using Common.Models.Route;
using Xamarin.Forms;

namespace Common.Pages.QuestionGame
{
    class BasePage : WebPage
    {
        /// <summary>
        /// Relative paths compared against navigation targets; each comparison prefixes a "/"
        /// before calling IsPath.
        /// </summary>
        public const string MainUrl = "zaidimai/labai-nori-susitikt";

        public const string MutualWishesUrl = "questiongameplus/bothwants";
        public const string MyWishesUrl = "questiongameplus/youwant";
        public const string OpenedUrl = "questiongameplus/opened";
        public const string ClosedUrl = "questiongameplus/closed";

        public const string AccountRedirectUrl = "account/redirect/encoded";

        public const string FilterUrl = "questiongameplus/filter";

        /// <summary>
        /// Static, so a single permit is shared by every BasePage instance and only one PushAsync
        /// from this routing runs at a time.
        /// </summary>
        private static readonly SemaphoreSlim NavigationSemaphoreSlimLocker = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Tab container used to switch tabs; left null by the constructor without a parent, which
        /// disables tab switching in NativeRouting.
        /// </summary>
        private readonly MainPage _parent;
        private readonly string _path;

        protected BasePage(MainPage parent, string path, string url, string pageTitle) : base(url, pageTitle, null, true, false)
        {
            _parent = parent;
            _path = path;

            // Removing before adding keeps exactly one subscription of this handler on this
            // instance.
            Navigating -= _OnWebViewOnNavigating;
            Navigating += _OnWebViewOnNavigating;
        }

        protected BasePage(string path, string url, string pageTitle) : base(url, pageTitle, null, true, false)
        {
            _path = path;

            Navigating -= _OnWebViewOnNavigating;
            Navigating += _OnWebViewOnNavigating;
        }

        /// <summary>
        /// Factories that build each tab's page with the container it must switch tabs on.
        /// </summary>
        public static WebPage GameTabItem(MainPage parent)
        {
            return new GameWebPage(parent);
        }

        public static WebPage VotesTabItem(MainPage parent)
        {
            return new UncoveredListPage(parent);
        }

        public static WebPage CoveredVotesTabItem(MainPage parent)
        {
            return new CoveredListPage(parent);
        }

        public static WebPage MutualVotesTabItem(MainPage parent)
        {
            return new MutualListPage(parent);
        }

        private async void _OnWebViewOnNavigating(object sender, WebNavigatingEventArgs args)
        {
            await NativeRouting(args, _parent);
        }

        /// <summary>
        /// Tries routes in a fixed order and stops at the first that handles the URL: the three tab
        /// paths (only with a parent), then mutual wishes, my wishes, and help last, whose result
        /// is not needed. Each candidate page is built before its path is checked.
        /// </summary>
        protected virtual async Task NativeRouting(WebNavigatingEventArgs args, MainPage parent = null)
        {
            var source = args.Url;

            if (parent != null)
            {
                // The main-path redirect is skipped while the current page is on the filter path,
                // so that link stays inside the web view.
                if (IsPath(source, "/" + MainUrl) && !IsPath(CurrentUrl, "/" + FilterUrl) && _OpenTab(args, MainUrl, parent, parent.QuestionGameTabItem))
                {
                    return;
                }

                if (IsPath(source, "/" + OpenedUrl) && _OpenTab(args, OpenedUrl, parent, parent.OpenedTabItem))
                {
                    return;
                }

                if (IsPath(source, "/" + ClosedUrl) && _OpenTab(args, ClosedUrl, parent, parent.ClosedTabItem))
                {
                    return;
                }
            }

            if (await _Check(args, source, MutualWishesUrl, new ListPage("Abipusis", MutualWishesUrl, Router.Authorized(Auth.Ident, Router.Url(new RouteRequest(MutualWishesUrl, new RouteParams().Set("type", "1")))))))
            {
                return;
            }

            if (await _Check(args, source, MyWishesUrl, new ListPage("Tu nori susitikti", MyWishesUrl, Router.Authorized(Auth.Ident, Router.Url(new RouteRequest(MyWishesUrl))))))
            {
                return;
            }

            await _Check(args, source, "questiongameplus/help", new HelpPage());
        }

        /// <summary>
        /// Returns false when this page already shows the path, letting the web view load it
        /// normally. Otherwise it cancels the load before returning and queues the tab change on
        /// the main thread.
        /// </summary>
        private bool _OpenTab(WebNavigatingEventArgs args, string path, MainPage parent, Page page)
        {
            if (_path == path)
            {
                return false;
            }

            args.Cancel = true;

            ExtendedMainThread.BeginInvokeOnMainThread(() =>
            {
                parent.CurrentPage = page;

            }, nameof(_OpenTab));

            return true;
        }

        /// <summary>
        /// Returns true, without pushing, when the target is this page's own path, so routing stops
        /// and the web view proceeds; a different matching path is cancelled and pushed as a native
        /// page under the shared semaphore.
        /// </summary>
        private async Task<bool> _Check(WebNavigatingEventArgs args, string source, string path, Page page)
        {
            if (IsPath(source, "/" + path))
            {
                if (_path == path)
                {
                    return true;
                }

                await NavigationSemaphoreSlimLocker.WaitAsync();

                try
                {
                    args.Cancel = true;

                    await Navigation.PushAsync(page);

                    return true;
                }
                finally
                {
                    // Released in finally so a failed push cannot leave the semaphore held and
                    // block every later push.
                    NavigationSemaphoreSlimLocker.Release();
                }
            }

            return false;
        }
    }
}
