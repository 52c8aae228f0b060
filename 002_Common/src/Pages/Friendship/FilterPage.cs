/*
 * Friendship filter screen stored under the "Friendship" prefix, which is the same prefix
 * InvitesPage reads. When CloseCallback runs, the invites page is flagged to reload and its cached
 * list is dropped, so the next visit fetches a list that matches the new filter.
 */
using Common.Models.Locale;
using Common.Models.Route;
using System.Linq;
using System.Threading.Tasks;
using Common.Models;
using Xamarin.Forms;
using Db = Common.Models.Db;

namespace Common.Pages.Friendship
{
    internal class FilterPage : GenericBaseFilterPage<DataModels.FilterItem>
    {
        public FilterPage() : base(new RouteRequest("friendship/filter"))
        {
            Helpers.Reports.Page(this.GetType(), TitleReports = "Mano pažintys - filtras");
        }

        protected override string FilterPrefix() => "Friendship";

        protected override DataModels.FilterItem FilterItem(DataModels.FilterItem data) => data;

        protected override async Task CloseCallback()
        {
            PropertyStorage.SetShouldReloadPage(typeof(InvitesPage));
            await Db.CacheDbModel.Instance.DropAsync(new[]
            {
                RouterRequestCacheKey.FriendshipInvite,
            }.ToList());
        }
    }
}
