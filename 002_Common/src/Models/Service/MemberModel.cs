/*
 * Wraps the member-related service calls in static async methods. Each one builds a RouteRequest,
 * turns it into a URL with Router, fetches and deserializes the response through the inherited
 * Get, and records the call with Reports.Call. List and both vote methods also pass any user
 * returned with the response to Auth.SetUser, so the local user stays in step with the server.
 * Tags is the only method that builds its URL with Router.FullVersion instead of Router.Service.
 */
using Common.DataModels;
using Common.Helpers;
using Common.Models.Route;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static Common.DataModels.ServiceModel;

namespace Common.Models.Service
{

    class MemberModel : BaseModel
    {

        /// <summary>
        /// Narių sąrašas
        /// </summary>
        /// <remarks>Nariai filtruojami pagal Filtrą, surikiuojami ir supuslapiuojami, grąžinamas ir filtro elementų sąrašas</remarks>
        public static async Task<GenericContainer<GenericPaginatorIndexedKeys<MemberListItem>>> List(RouteRequest req)
        {

            string url = Router.Service(req);
            var r = await Get<GenericContainer<GenericPaginatorIndexedKeys<MemberListItem>>>(url);

            // The report is recorded only after Get returns, so a request that throws is not
            // logged here; Random, SubscriptionFilter, MarkMembersAsSeen and Tags log before
            // sending.
            Reports.Call(typeof(MemberModel), nameof(List), url, "Gauti narių sąrašą");

            // The null-conditional check covers a null response, which is then returned to the
            // caller unchanged.
            if (r?.User is not null)
            {
                Auth.SetUser(r.User);
            }

            return r;

        }


        /// <summary>
        /// Atsitiktiniai nariai
        /// </summary>
        /// <remarks>Grąžina tik nariu profilių nuotraukas atsitiktine tvarka</remarks>
        public static async Task<List<string>> Random(int limit)
        {

            // The limit goes to the endpoint as the "limit" route parameter, for example limit 5
            // asks for five photo paths.
            string url = Router.Service(new RouteRequest("/members/random", new RouteParams().Set("limit", limit)));

            Reports.Call(typeof(MemberModel), "Members", url, "Nariu sarasas (tik nuotraukos, random)");

            return await Get<List<string>>(url);

        }


        public static async Task<GenericContainer<string>> SubscriptionFilter(string ident, DateTime date)
        {

            string url = Router.Service(new RouteRequest("members/subscriptionfilter", new RouteParams()
                .Set("ident", ident)
                .Set("date", date)));

            Reports.Call(typeof(MemberModel), nameof(SubscriptionFilter), url, "Gauti prenumeratos narių sąrašą");

            return await Get<GenericContainer<string>>(url);

        }

        public static async Task<GenericContainer<string>> MarkMembersAsSeen(List<long> list)
        {

            string url = Router.Service(new RouteRequest("members/markmembersasseen", new RouteParams()
                .Set("ids", string.Join(",", list.Select(n => n.ToString()).ToArray()))));

            Reports.Call(typeof(MemberModel), nameof(MarkMembersAsSeen), url, "Pažymėti narius kaip peržiūrėtus");

            return await Get<GenericContainer<string>>(url);

        }

        /// <summary>
        /// Visi nariu pomegiai kaip iterpimai
        /// </summary>
        /// <remarks>Fieltruojami salimosios paieskos metu</remarks>
        public static async Task<List<MemberTagItem>> Tags(string q)
        {

            // The search text goes to the endpoint as the "name" parameter.
            string url = Router.FullVersion(new RouteRequest("profiletags/tags/search", new RouteParams()
                .Set("name", q)));

            Reports.Call(typeof(MemberModel), nameof(Tags), url, "Gauti pomėgių sąrašą");

            return await Get<List<MemberTagItem>>(url);

        }

        public static async Task<GenericContainer<AngelDevilItem>> VoteAngel(long id)
        {

            // VoteDevil calls the same endpoint and differs only in the "type" value.
            RouteRequest req = new("members/voteprofile", new RouteParams()
                .Set("id", id)
                .Set("type", AngelDevilTypes.Angel));

            string url = Router.Service(req);

            var r = await Get<GenericContainer<AngelDevilItem>>(url);

            Reports.Call(typeof(MemberModel), nameof(VoteAngel), url, "Balsuoti „Angeliukas“");

            // Same user refresh as in List.
            if (r?.User is not null)
            {
                Auth.SetUser(r.User);
            }

            return r;

        }

        public static async Task<GenericContainer<AngelDevilItem>> VoteDevil(long id)
        {

            RouteRequest req = new("members/voteprofile", new RouteParams()
                .Set("id", id)
                .Set("type", AngelDevilTypes.Devil));

            string url = Router.Service(req);

            var r = await Get<GenericContainer<AngelDevilItem>>(url);

            Reports.Call(typeof(MemberModel), nameof(VoteDevil), url, "Balsuoti „Angeliukas“");

            // Same user refresh as in List.
            if (r?.User is not null)
            {
                Auth.SetUser(r.User);
            }

            return r;

        }

    }
}
