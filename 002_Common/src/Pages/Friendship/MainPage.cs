/*
 * Top-tabbed container for the friendship lists. The online, friends, followed and blocked pages
 * are added as tabs in that order, and the online tab is registered with BadgeStorage. Whenever
 * the selected tab changes, the container's title is updated on the main thread.
 */
using Common.Models;
using Common.Models.Locale;
using Common.Models.Route;
using Xamarin.Forms;

namespace Common.Pages.Friendship
{
    internal class MainPage : BaseTopTabbedPage
    {
        public MainPage(RouterNavigation nav = null)
        {
            this._Constructor();
        }

        public MainPage()
        {
            this._Constructor();
        }

        private void _Constructor()
        {
            Helpers.Reports.Page(this.GetType(), TitleReports = "Mano pažintys");
            Title = Translation.T("Mano pažintys");

            var online = new OnlinePage();

            Children.Add(online);
            Children.Add(new FriendsPage());
            Children.Add(new FollowedPage());
            Children.Add(new BlockedPage());

            BadgeStorage.Instance.Register(online);

            // The friends, followed and blocked tabs reuse their own Title strings, while the
            // online tab restores the container's own title rather than "Prisijungę". A tab of any
            // other type leaves the title unchanged.
            CurrentPageChanged += (sender, args) =>
            {
                ExtendedMainThread.BeginInvokeOnMainThread(() =>
                {
                    if (CurrentPage is OnlinePage)
                    {
                        Title = Translation.T("Mano pažintys");
                    }
                    else if (CurrentPage is FriendsPage)
                    {
                        Title = Translation.T("Draugai");
                    }
                    else if (CurrentPage is FollowedPage)
                    {
                        Title = Translation.T("Pažymėti");
                    }
                    else if (CurrentPage is BlockedPage)
                    {
                        Title = Translation.T("Blokuojami");
                    }
                });
            };

            AutomationId = "FriendshipMainPage";
        }
    }
}
