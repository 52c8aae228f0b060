/*
 * Posts error text to the log endpoints. Empty data is dropped, and so is any text that mentions
 * the endpoint's own path, so a failure reported by one of these calls is not posted back to the
 * same endpoint.
 */
using Common.DataModels;
using Common.Helpers;
using Common.Models.Route;
using System.Threading.Tasks;

namespace Common.Models.Service
{
    class LogModel : BaseModel
    {
        public static async Task JsonError(string data)
        {
            // The check ignores case. For example, data containing "/LOG/JsonError" is skipped.
            if (string.IsNullOrEmpty(data) || data.ToLower().Contains("/log/jsonerror"))
                return;

            var parms = new RouteParams().Set("data", data);
            var url = Router.Service(new RouteRequest("/log/jsonerror", parms));
            await Post<string>(url, false);
        }

        public static async Task RedirectError(string data)
        {
            // Same guard as JsonError, applied to the redirect-error path.
            if (string.IsNullOrEmpty(data) || data.ToLower().Contains("/log/redirecterror"))
                return;

            var parms = new RouteParams().Set("data", data);
            var url = Router.Service(new RouteRequest("/log/redirecterror", parms));
            await Post<string>(url, false);
        }
    }
}
