/*
 * Gives an epithet of the given type to a user and returns the server's reply container.
 */
using Common.DataModels;
using Common.Helpers;
using Common.Models.Locale;
using Common.Models.Route;
using System.Threading.Tasks;

namespace Common.Models.Service
{
    class EpithetModel : BaseModel
    {
        public static async Task<GenericContainer<string>> Give(long userId, int type)
        {
            var misc = new RouteParams()
                .Set("id", userId, true)
                .Set("type", type, true);

            var request = new RouteRequest(
                "members/giveepithet",
                misc
            );

            var url = Router.Service(request, true);

            var value = await Post<GenericContainer<string>>(url);

            Reports.Call(typeof(MessageModel), "GiveEpithet", url, "Epitetai");

            // The null-conditional stops an offline or failed post, which yields null, from
            // throwing; a user in the reply refreshes the signed-in one.
            if (value?.User != null)
            {
                Auth.SetUser(value.User);
            }

            return value;
        }
    }


}
