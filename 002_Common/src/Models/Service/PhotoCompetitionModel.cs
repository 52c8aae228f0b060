/*
 * Covers the photo competition endpoints: listing entries page by page, voting on an image and
 * joining a competition. Each method follows the same path of Router.Service, the inherited Get, a
 * Reports.Call log entry and Auth.SetUser whenever the response includes a user.
 */
using Common.DataModels;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Common.Models.Route;
using Common.Helpers;

namespace Common.Models.Service
{
    internal class PhotoCompetitionModel : BaseModel
    {
        #region Public

        /// <summary>
        /// The caller supplies the whole RouteRequest, so path and paging choices stay outside this
        /// method. The result is a GenericPaginator page of items.
        /// </summary>
        public static async Task<GenericContainer<GenericPaginator<PhotoCompetitionItem>>> List(RouteRequest req) {
            var url = Router.Service(req);
            var document = await Get<GenericContainer<GenericPaginator<PhotoCompetitionItem>>>(url);
            Reports.Call(typeof(PhotoCompetitionModel), "List", url, "Gauti fotokonkurso nuotraukas");
            if (document?.User != null) {
                Auth.SetUser(document.User);
            }
            return document;
        }

        /// <summary>
        /// The competition id, the image id under the key "img" and the integer grade are all sent
        /// in one Get request.
        /// </summary>
        public static async Task<GenericContainer<PhotoCompetitionItem>> Vote(long id, long imgId, int grade) {
            var request = new RouteRequest(
                "photocompetition/vote",
                new RouteParams()
                .Set("id", id)
                .Set("img", imgId)
                .Set("grade", grade));
            var url = Router.Service(request);
            var document = await Get<GenericContainer<PhotoCompetitionItem>>(url);
            Reports.Call(typeof(PhotoCompetitionModel), "Vote", url, "Balsuoti už fotokonkurso nuotrauką");
            if (document?.User != null) {
                Auth.SetUser(document.User);
            }
            return document;
        }

        /// <summary>
        /// Only a file string is sent in the route parameters, with no stream or byte content.
        /// </summary>
        public static async Task<GenericContainer<string>> Participate(long id, string file) {
            var request = new RouteRequest(
                "photocompetition/participate",
                new RouteParams()
                .Set("id", id)
                .Set("file", file));
            var url = Router.Service(request);
            var document = await Get<GenericContainer<string>>(url);
            Reports.Call(typeof(PhotoCompetitionModel), "Participate", url, "Dalyvauti fotokonkurse");
            if (document?.User != null) {
                Auth.SetUser(document.User);
            }
            return document;
        }

        #endregion
    }
}
