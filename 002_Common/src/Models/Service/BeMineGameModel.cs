/*
 * Fetches a user's game state. When the reply also carries a user, it refreshes the signed-in user
 * through Auth.SetUser.
 */
using Common.DataModels;
using Common.Models.Locale;
using Common.Models.Route;
using System;
using System.Threading.Tasks;

namespace Common.Models.Service
{
    class BeMineGameModel : BaseModel
    {
        public static async Task<GameStatusItem> Status(long id)
        {
            var url = Router.Service(new RouteRequest(
                "beminegame/getuserstate",
                new RouteParams()
                    .Set("userId", id, true)
            ), true);

            var generic = await Get<GenericContainer<GameStatusItem>>(url);

            // Get returns null when offline or on a network error, and that null is passed on.
            if (generic == null)
            {
                return null;
            }

            if (generic.User != null)
            {
                Auth.SetUser(generic.User);
            }

            return generic.Data;
        }

  
    }
}
