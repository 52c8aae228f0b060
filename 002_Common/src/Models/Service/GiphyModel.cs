/*
 * Fetches GIF lists for trending items or a search query. The result is a plain list rather than a
 * GenericContainer, so no user update is possible from it.
 */
using Common.DataModels;
using Common.Helpers;
using Common.Models.Route;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Common.Models.Service
{
    class GiphyModel : BaseModel
    {
        public static async Task<List<GiphyItem>> Trending()
        {
            var parms = new RouteRequest("giphy/trending");
            string url = Router.Service(parms);

            var result = await Get<List<GiphyItem>>(url);
            Reports.Call(typeof(GiphyModel), "Trending", url, "GIF - populiariausi");
            return result;
        }

        public static async Task<List<GiphyItem>> Search(string q)
        {
            // The query is passed as given, with no check for null or empty input.
            var parms = new RouteRequest("giphy/search", new RouteParams().Set("q", q));
            string url = Router.Service(parms);

            var result = await Get<List<GiphyItem>>(url);
            Reports.Call(typeof(GiphyModel), "Search", url, "GIF - paieška");
            return result;
        }
    }
}
