/*
 * Hosts two tabs, UnseenGamePage first and then UnseenPage, with swipe paging turned off on
 * Android so tabs change only by tapping. A shared filter toolbar item opens the filter page that
 * matches the current tab, passing this page so the filter can reach back to it. ReloadGamePage
 * rebuilds the game tab in place, and ShowMembersTab switches to the member list.
 */
using System.Linq;
using Common.Helpers;
using Common.Models;
using Common.Models.Locale;
using Common.Models.Route;
using Xamarin.Forms;
using TabbedPage = Xamarin.Forms.PlatformConfiguration.AndroidSpecific.TabbedPage;

namespace Common.Pages.Members
{
    // ReSharper disable once InheritdocConsiderUsage
    public class UnseenTabbedPage : BaseTopTabbedPage
    {
        public UnseenTabbedPage(RouterNavigation? nav = null)
        {
            _Constructor();
        }

        public UnseenTabbedPage()
        {
            _Constructor();
        }

        private void _Constructor()
        {
            Reports.Page(GetType(), TitleReports = "Nariai - neperžiūrėti");

            AutomationId = "UnseenTabbedPage";
            Title = Translation.T("Neperžiūrėti");

            ToolbarItems.Clear();
            ToolbarItems.Add(
                new ToolbarItem(
                    Translation.T("Filtras"),
                    PropertyStorage.IsDarkModeEnabled ? "ico_search_toolbar_white.png" : "ico_search_toolbar.png",
                    () =>
                    {
                        Reports.Click(GetType(), "Filtras");

                        // ReSharper disable once AsyncVoidLambda
                        ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                        {
                            // The filter page depends on the current tab's type; if the current
                            // tab is neither type, the button does nothing.
                            if (CurrentPage.GetType() == typeof(UnseenPage))
                            {
                                await Navigation.PushAsync(new UnseenFilterPage(this));
                            }

                            if (CurrentPage.GetType() == typeof(UnseenGamePage))
                            {
                                await Navigation.PushAsync(new UnseenFilterGamePage(this));
                            }
                        });
                    }));

            Children.Add(new UnseenGamePage());
            // Passing false means the list tab does not add its own filter item, so only this
            // page's toolbar item is shown.
            Children.Add(new UnseenPage(false));

            TabbedPage.SetIsSwipePagingEnabled(On<Xamarin.Forms.PlatformConfiguration.Android>(), false);
        }

        /// <summary>
        /// Replaces the first tab with a new UnseenGamePage so it loads fresh, then selects the
        /// first tab whose type matches type. If no tab matches, the selection is left unchanged,
        /// and with no tabs at all nothing happens.
        /// </summary>
        public void ReloadGamePage(System.Type type)
        {
            if (Children.ElementAtOrDefault(0) == null)
            {
                return;
            }

            Children.RemoveAt(0);

            Children.Insert(0, new UnseenGamePage());

            foreach (var child in Children)
            {
                if (child.GetType() == type)
                {
                    CurrentPage = child;

                    break;
                }
            }
        }

        public void ShowMembersTab()
        {
            // The tab is found by its exact type, so a subclass of UnseenPage would not match; if
            // none is found, the current tab stays.
            var membersPage = Children.FirstOrDefault(x => x.GetType() == typeof(UnseenPage));
            if (membersPage == null)
            {
                return;
            }

            CurrentPage = membersPage;
        }
    }
}
