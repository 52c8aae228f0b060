using Common.Helpers;
using Common.Models;
using Common.Models.Route;

namespace Common.Pages.Messages
{
    /// <summary>
    /// Conversations list ("Susirašinėjimai"): the threads in which the other member has answered
    /// at least once. New senders wait on RequestsPage until they are answered.
    /// </summary>
    public class ChatsPage : BasePage
    {
        public const string RouterRequestPath = "messages/indexv2";
        const string KeyType = "type";

        /// <summary>
        /// Requests only "Chats" threads, 20 per page, cached under the MessageAll key with the
        /// long validity, like RequestsPage.
        /// </summary>
        public ChatsPage() : base(new RouteRequest(
            RouterRequestPath,
            new RouteParams()
                .Set(KeyType, "Chats")
                .Set("perpage", PerPage.ToString()),
            new RouteRequestCache(RouterRequestCacheKey.MessageAll,
                RouteRequestCache.LongCacheValidity),
            null, false),
            Models.Locale.Translation.T("Susirašinėjimai"))
        {
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Analytics run only when the navigation check accepts this appearance.
            if (!NavigationHelper.ValidatesOnAppearing(this.Navigation, this))
            {
                return;
            }
            Reports.Page(this.GetType(), TitleReports = "Žinutės - susirašinėjimai");
        }
    }
}
