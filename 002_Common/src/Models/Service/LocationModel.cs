/*
 * Both methods query miestai.cfm through Router.FullVersion instead of Router.Service. They differ
 * only in the t parameter (2 for Search, 1 for Choose) and in the item type they return. Each call
 * is logged before its request.
 */
using Common.DataModels;
using Common.Helpers;
using Common.Models.Route;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Common.Models.Service
{
    class LocationModel : BaseModel
    {
        public static async Task<List<LocationSearchItem>> Search(string q)
        {
            string url = Router.FullVersion(new RouteRequest("miestai.cfm", new RouteParams().Set("t", 2).Set("q", q)));
            Reports.Call(typeof(LocationModel), "Search", url, "Vietovės paieška");
            return await Get<List<LocationSearchItem>>(url);
        }

        public static async Task<List<LocationChooseItem>> Choose(string q)
        {
            string url = Router.FullVersion(new RouteRequest("miestai.cfm", new RouteParams().Set("t", 1).Set("q", q)));
            Reports.Call(typeof(LocationModel), "Choose", url, "Pasirinkti vietovę");
            return await Get<List<LocationChooseItem>>(url);
        }
    }
}
