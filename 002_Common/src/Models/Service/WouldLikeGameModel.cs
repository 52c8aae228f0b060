/*
 * Fetches a GameStatusItem for a user id with a GET built by Router.FullVersion, so the URL gets
 * that method's fixed host and metadata but no _ct or _token.
 */
using System.Threading.Tasks;
using Common.DataModels;
using Common.Models.Route;

namespace Common.Models.Service
{
    internal class WouldLikeGameModel : BaseModel
    {
        public static async Task<GameStatusItem> Status (long id)
        {
            var req = new RouteRequest("wouldlike/game/getuserstate", new RouteParams().Set("userId", id, true));

            return await Get<GameStatusItem>(Router.FullVersion(req));
        }
    }
}
