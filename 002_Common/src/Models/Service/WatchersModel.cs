/*
 * Sends a GET to the popup-impression endpoint with recordPositiveChoice as "True" or "False".
 * Nothing is returned; a response carrying a User only refreshes the signed-in user through
 * Auth.SetUser.
 */
using System.Threading.Tasks;
using Common.DataModels;
using Common.Models.Route;

namespace Common.Models.Service
{
    internal class WatchersModel : BaseModel
    {
        public static async Task UpdatePopupImpressionTime(bool recordPositiveChoice)
        {
            var req = new RouteRequest("watchers/updatepopupimpressiontime", new RouteParams().Set("recordPositiveChoice", 
                recordPositiveChoice, true));

            var result = await Get<GenericContainer<string>>(Router.Service(req));

            if (result?.User != null)
            {
                Auth.SetUser(result.User);
            }
        }
    }
}
