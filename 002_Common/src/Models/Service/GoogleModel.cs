/*
 * Sends a token to the Google endpoints and reads back plain strings rather than containers. Both
 * calls are logged with an empty description.
 */
using Common.DataModels;
using Common.Helpers;
using Common.Models.Route;
using System.Net.Http;
using System.Threading.Tasks;

namespace Common.Models.Service
{
    class GoogleModel : BaseModel
    {
        public static async Task<string> GetUserEmail(string token)
        {
            var parms = new RouteParams().Set("token", token);
            string url = Router.Service(new RouteRequest("google/getuseremail", parms));
            // Returns whatever string the service sends, null included.
            var result = await Get<string>(url);
            Reports.Call(typeof(GoogleModel), "GetUserEmail", url, "");
            return result;
        }

        public static async Task<bool> ActivateEmail(string token, string email)
        {
            var parms = new RouteParams().Set("token", token).Set("email", email);
            var url = Router.Service(new RouteRequest("google/activateemail", parms));
            var result = await Get<string>(url);
            Reports.Call(typeof(GoogleModel), "ActivateEmail", url, "");
            // ToLower makes the match case-insensitive: "True" or "TRUE" give true, while null,
            // "1" or any other text give false.
            return result?.ToLower() == "true";
        }
    }
}
