/*
 * Records the user's app-rating feedback on the service: one call logs a positive response and the
 * other sends a negative one with the user's message. Both bypass the cache and discard the reply.
 */
using System.Threading.Tasks;
using Common.Models.Route;

namespace Common.Models.Service
{
    public class RateAppModel : BaseModel
    {
        public static async Task LogPositiveFeedback() =>
            await Get<object>(
                Router.Service(new RouteRequest("rateapp/logpositivefeedback")), readFromCache: false);
        public static async Task LogNegativeFeedback(string message) =>
            await Get<object>(
                Router.Service(new RouteRequest(
                    "rateapp/lognegativefeedback",
                    new RouteParams().Set("message", message))), readFromCache: false);
    }
}
