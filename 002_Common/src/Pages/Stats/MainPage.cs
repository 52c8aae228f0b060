/*
 * Builds a top-tabbed container with watchers, voting and comments tabs, and keeps each tab's
 * badge in step with badge updates. Every BadgeUpdated event writes each notification's count onto
 * the matching tab. It also marks that tab's page type for reload when the count is not "0".
 * Switching to the watchers or voting tab clears its badge, for VIP users only.
 */
using System.Collections.Generic;
using Common.Models;
using Common.Models.Locale;
using Common.Models.Route;
using Xamarin.Forms;

namespace Common.Pages.Stats
{
    public class MainPage : BaseTopTabbedPage
    {
        public const string RouterRequestPath = "stats/index";

        /// <summary>
        /// Object initializers run after the page's constructor, so these titles replace any title
        /// that constructor sets.
        /// </summary>
        private readonly Page _watchersPage = new WatchersPage
                                              {
                                                  Title = Translation.T("Peržiūros")
                                              };

        private readonly Page _votingPage = new VotingPage
                                            {
                                                Title = Translation.T("Balsavimai")
                                            };

        private readonly Page _commentsPage = new CommentsPage
                                              {
                                                  Title = Translation.T("Komentarai")
                                              };

        public MainPage(RouterNavigation nav = null)
        {
            _Constructor();
        }

        public MainPage()
        {
            _Constructor();
        }

        private void _Constructor()
        {
            Helpers.Reports.Page(GetType(), TitleReports = "Anketos statistika");

            Title = Translation.T("Veiksmai anketoje");

            // Tab order follows the order of these Add calls: watchers, voting, comments.
            Children.Add(_watchersPage);
            Children.Add(_votingPage);
            Children.Add(_commentsPage);

            // Each MainPage built adds its own handler to the shared BadgeStorage.Instance.
            BadgeStorage.Instance.BadgeUpdated += badges =>
            {
                foreach (KeyValuePair<BadgeType, Common.DataModels.NotificationItem> notification in badges)
                {
                    // Counts are compared as text, so only the exact string "0" skips the reload
                    // flag; a count of 3 sets the badge to "3" and marks the page for reload.
                    string value = notification.Value.Value.ToString();

                    // Notifications of any other BadgeType are passed over.
                    switch (notification.Value.Type)
                    {
                        case BadgeType.Watchers:
                            BadgeStorage.Instance.Set(_watchersPage, value, ColorPalette.Red.Background);

                            if (value != "0")
                            {
                                PropertyStorage.SetShouldReloadPage(typeof(WatchersPage));
                            }
                            break;

                        case BadgeType.ProfileVotes:
                            BadgeStorage.Instance.Set(_votingPage, value, ColorPalette.Red.Background);

                            if (value != "0")
                            {
                                PropertyStorage.SetShouldReloadPage(typeof(VotingPage));
                            }
                            break;

                        case BadgeType.Comments:
                            BadgeStorage.Instance.Set(_commentsPage, value, ColorPalette.Red.Background);

                            if (value != "0")
                            {
                                PropertyStorage.SetShouldReloadPage(typeof(CommentsPage));
                            }
                            break;
                    }
                }
            };

            CurrentPageChanged += (sender, e) =>
            {
                // The comments tab is not in this check, so selecting it leaves its badge
                // unchanged.
                if (CurrentPage is WatchersPage || CurrentPage is VotingPage)
                {
                    if (PropertyStorage.IsVip)
                    {
                        BadgeStorage.Instance.Reset(CurrentPage);
                    }
                }
            };
        }
    }
}
