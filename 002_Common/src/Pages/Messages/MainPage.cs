using System;
using System.Linq;
using System.Threading.Tasks;
using Common.Models;
using Common.Models.Locale;
using Common.Models.Route;
using Xamarin.Forms;

namespace Common.Pages.Messages
{
    /// <summary>
    /// The Messages tab: chats, requests and the quickie game, in that order. The tabs share the
    /// "Message" filter, so a filter change on one tab refreshes the others through UpdateAll.
    /// </summary>
    public class MainPage : BaseTopTabbedPage
    {
        private readonly ChatsPage _chatsPage = new ChatsPage();

        private readonly RequestsPage _requestsPage = new RequestsPage();

        /// <summary>
        /// The tab opened by the constructor, or null for the first tab.
        /// </summary>
        private readonly Type _preferredPage;

        private bool _isTriggered;

        public QuickiePage QuickiePage { get; } = new QuickiePage();

        /// <summary>
        /// The navigation argument is not used; the page opens on the chats tab.
        /// </summary>
        public MainPage(RouterNavigation nav = null)
        {
            _Constructor();
        }

        public MainPage()
        {
            _Constructor();
        }

        /// <summary>
        /// Opens on the tab of the given page type, for example typeof(QuickiePage).
        /// </summary>
        public MainPage(Type page)
        {
            _preferredPage = page;
            _Constructor();
        }

        private void _Constructor()
        {
            Helpers.Reports.Page(GetType(), TitleReports = "Žinutės");

            AutomationId = "MessagesMainPage";
            Title = Translation.T("Žinutės");

            Children.Add(_chatsPage);
            Children.Add(_requestsPage);
            Children.Add(QuickiePage);

            if (_preferredPage != null)
            {
                CurrentPage = Children.FirstOrDefault(x => x.GetType() == _preferredPage) ?? _chatsPage;
            }

            // The badge store holds the page weakly, so a page that is dropped is not kept.
            BadgeStorage.Instance.SubscribeWhileAlive(this, (page, badges) =>
            {
                page._UpdateBadges();
            });
            // Sets badges straight away so the tabs do not wait for the first update event.
            _UpdateBadges();
        }

        private void _UpdateBadges()
        {
            var chats = BadgeStorage.Instance.Value(BadgeType.UnreadMessageChats);
            var requests = BadgeStorage.Instance.Value(BadgeType.UnreadMessageRequests);

            // A count of "0" removes the tab's badge.
            BadgeStorage.Instance.Set(_chatsPage, chats.Value?.ToString(), ColorPalette.Red.Background);
            BadgeStorage.Instance.Set(_requestsPage, requests.Value?.ToString(), ColorPalette.Red.Background);
        }

        /// <summary>
        /// Runs on the first showing of the tab only: when there are unread requests and no unread
        /// chats, the requests tab is opened instead of the chats tab. A tab chosen by the
        /// constructor, and every later showing, keep the current tab.
        /// </summary>
        public void TriggerOnce()
        {
            if (_isTriggered)
            {
                return;
            }

            _isTriggered = true;

            if (_preferredPage != null || CurrentPage != _chatsPage)
            {
                return;
            }

            var chats = BadgeStorage.Instance.Value(BadgeType.UnreadMessageChats).IntValue ?? 0;
            var requests = BadgeStorage.Instance.Value(BadgeType.UnreadMessageRequests).IntValue ?? 0;

            if (chats == 0 && requests > 0)
            {
                CurrentPage = _requestsPage;
            }
        }

        public void OpenQuickieTab()
        {
            CurrentPage = QuickiePage;
        }

        /// <summary>
        /// Reloads the tabs other than the one shown, after the shared filter or the threads
        /// changed; the shown tab reloads itself. A tab that has not loaded yet loads when it is
        /// first shown, so it is skipped.
        /// </summary>
        public async Task UpdateAll()
        {
            foreach (var child in Children.Where(x => x != CurrentPage).ToList())
            {
                if (child is BasePage basePage && basePage.IsPageLoaded)
                {
                    await basePage.Update(true, true);
                }
                else if (child is QuickiePage quickiePage && quickiePage.IsPageLoaded)
                {
                    await quickiePage.Update(true);
                }
            }
        }

        /// <summary>
        /// In multi-select the tab bars are hidden, so the selection cannot be left by switching
        /// tabs; LeaveSelectionMode shows them again.
        /// </summary>
        public void EnterSelectionMode()
        {
            _SetTabsVisible(false);
        }

        public void LeaveSelectionMode()
        {
            _SetTabsVisible(true);
        }

        private void _SetTabsVisible(bool isVisible)
        {
            IsTabsVisible = isVisible;

            if (Parent is BaseTabbedPage parent)
            {
                parent.IsTabsVisible = isVisible;
            }
        }
    }
}
