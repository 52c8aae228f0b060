using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.DataModels;
using Common.Models;
using Common.Models.Db;
using Common.Models.Route;

namespace Common.Pages.Messages
{
    /// <summary>
    /// Message filter by gender, age and location ("Miestas, amžius"). Its "Message" prefix is the
    /// one every messages tab reads, so saving it applies to chats, requests and the quickie game.
    /// </summary>
    internal class FilterPage : GenericBaseFilterPage<FilterItem>
    {
        private readonly Action _filterChangedCallback;

        public FilterPage(Action filterChangedCallback) : base(new RouteRequest("messages/filter"))
        {
            Helpers.Reports.Page(GetType(), TitleReports = "Žinutės - filtras");

            _filterChangedCallback = filterChangedCallback;
        }

        protected override string FilterPrefix()
        {
            return "Message";
        }

        protected override FilterItem FilterItem(FilterItem data)
        {
            return data;
        }

        /// <summary>
        /// On close, the message lists are flagged for reload and their cached responses are
        /// dropped, so they refetch under the new filter; then the opener is told.
        /// </summary>
        protected override async Task CloseCallback()
        {
            PropertyStorage.SetShouldReloadPage(typeof(ChatsPage));
            PropertyStorage.SetShouldReloadPage(typeof(RequestsPage));
            PropertyStorage.SetShouldReloadPage(typeof(QuickiePage));

            if (Settings.IsDbCacheEnabled)
            {
                await CacheDbModel.Instance.DropAsync(new List<RouterRequestCacheKey>
                {
                    RouterRequestCacheKey.MessageAll,
                    RouterRequestCacheKey.MessageUnread,
                    RouterRequestCacheKey.MessageImportant,
                });
            }

            _filterChangedCallback?.Invoke();
        }
    }
}
