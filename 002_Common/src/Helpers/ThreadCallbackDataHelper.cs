using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.DataModels;
using Common.Extensions;
using Xamarin.Forms;

namespace Common.Helpers
{
    /// <summary>
    /// Carries a changed or removed thread into the thread lists (the Messages.BasePage tabs such
    /// as chats and requests) of the main page on the navigation stack. Each list decides itself
    /// whether the thread belongs on it.
    /// </summary>
    public static class ThreadCallbackDataHelper
    {
        /// <summary>
        /// True when the navigation holds the main page with at least one thread list, so a
        /// thread update has somewhere to go.
        /// </summary>
        public static bool Validate(INavigation navigation)
        {
            return _ThreadListPages(navigation).Any();
        }

        /// <summary>
        /// Moves the thread to the top of every thread list that takes it; scroll asks the list to
        /// scroll to the top as well.
        /// </summary>
        public static async Task Callback(ThreadListItem item, INavigation navigation, bool scroll = true)
        {
            if (item == null)
                return;

            foreach (var page in _ThreadListPages(navigation))
            {
                await page.Update(item, scroll);
            }
        }

        /// <summary>
        /// Removes the thread from every thread list. A null id (no thread yet) does nothing.
        /// </summary>
        public static async Task DeleteCallback(long? threadId, INavigation navigation)
        {
            if (threadId == null)
                return;

            foreach (var page in _ThreadListPages(navigation))
            {
                await page.Delete(threadId.Value);
            }
        }

        private static List<Pages.Messages.BasePage> _ThreadListPages(INavigation navigation)
        {
            var result = new List<Pages.Messages.BasePage>();

            var mainPage = navigation?.GetMainPage();
            if (mainPage == null)
                return result;

            _Collect(mainPage, result);

            return result;
        }

        private static void _Collect(Page page, List<Pages.Messages.BasePage> result)
        {
            if (page is Pages.Messages.BasePage threadListPage)
            {
                result.Add(threadListPage);
                return;
            }

            if (page is TabbedPage tabbedPage)
            {
                foreach (var child in tabbedPage.Children)
                {
                    _Collect(child, result);
                }
            }
        }
    }
}
