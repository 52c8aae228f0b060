/*
 * Drives a question game whose backend is chosen at run time from a version number fetched from
 * the server. Main asks for that number, stores it in PropertyStorage.QuestionGameVersion and
 * picks the matching endpoint; VoteAndGetNext and UpdateFilter read the stored value without
 * fetching it again, so they should run after Main. Version 1 maps to the "dotnet" web service
 * paths, built with Router.FullVersion; any other value maps to "questiongameplus" paths built
 * with Router.Service. Vote is a separate call that does go through the reporting and Auth user
 * refresh.
 */
using Common.DataModels;
using Common.Helpers;
using System;
using System.Threading.Tasks;
using Common.Models.Route;

namespace Common.Models.Service
{
    internal class QuestionGameModel : BaseModel
    {
        #region Public
        /// <summary>
        /// The version arrives as a raw string, and a value that cannot be parsed yields 0, which
        /// selects the "questiongameplus" endpoints.
        /// </summary>
        public static async Task<int> GetQuestionGameVersion() {
            var versionStr = await Get<string>(Router.Service(new RouteRequest(
                    "statelessinstallation/questiongameversion"
                )));
            var version = 0;
            // TryParse leaves version at 0 on failure, so a null or empty reply also counts as
            // version 0.
            int.TryParse(versionStr, out version);

            return version;
        }

        public static async Task<GenericContainer<string>> Vote(long id, int adsId = 0) {
            // An adsId of 0 means no ad, and ads_id is then left out of the request entirely. For
            // example, Vote(5) sends only id=5, while Vote(5, 3) also sends ads_id=3.
            var request = adsId == 0
                ? new RouteRequest(
                    "questiongameplus/vote",
                    new RouteParams()
                        .Set("id", id))
                : new RouteRequest(
                    "questiongameplus/vote",
                    new RouteParams()
                        .Set("id", id)
                        .Set("ads_id", adsId));
            var url = Router.Service(request);
            var document = await Get<GenericContainer<string>>(url);
            Reports.Call(typeof(QuestionGameModel), "Vote", url, "Balsavimas žaidime „Noriu susitikti“");
            if (document?.User != null) {
                Auth.SetUser(document.User);
            }
            return document;
        }

        /// <summary>
        /// Calls GetQuestionGameVersion on every run, so each Main makes two requests. The response
        /// is returned as received, with no Reports.Call and no Auth update.
        /// </summary>
        public static async Task<QuestionGameResponse> Main(QuestionGameType gameType, long userId, int ageFrom = 0, int ageTo = 0) {
            PropertyStorage.QuestionGameVersion = await GetQuestionGameVersion();
            // A fetched version of 1 selects the "dotnet" AppV2 service, and any other number
            // selects "questiongameplus/mainv2".
            var questionGameMainServiceUrl = PropertyStorage.QuestionGameVersion == 1
                ? "dotnet/question/webservice.asmx/AppV2"
                : "questiongameplus/mainv2";
            var request = new RouteRequest(
                questionGameMainServiceUrl,
                new RouteParams()
                    .Set("requestType", gameType.ToString())
                    .Set("userId", userId)
                    .Set("ageFrom", ageFrom)
                    .Set("ageTo", ageTo));
            // The path prefix decides the URL builder, so the two backends get different base URLs
            // from Router.
            var url = questionGameMainServiceUrl.StartsWith("dotnet")
                ? Router.FullVersion(request)
                : Router.Service(request);

            var document = await Get<QuestionGameResponse>(url);
            return document;
        }

        /// <summary>
        /// Same as the overload above, but no userId is sent.
        /// </summary>
        public static async Task<QuestionGameResponse> Main(QuestionGameType gameType, int ageFrom = 0, int ageTo = 0) {
            PropertyStorage.QuestionGameVersion = await GetQuestionGameVersion();
            var questionGameMainServiceUrl = PropertyStorage.QuestionGameVersion == 1
                ? "dotnet/question/webservice.asmx/AppV2"
                : "questiongameplus/mainv2";
            var request = new RouteRequest(
                questionGameMainServiceUrl,
                new RouteParams()
                    .Set("requestType", gameType.ToString())
                    .Set("ageFrom", ageFrom)
                    .Set("ageTo", ageTo));
            var url = questionGameMainServiceUrl.StartsWith("dotnet")
                ? Router.FullVersion(request)
                : Router.Service(request);

            var document = await Get<QuestionGameResponse>(url);
            return document;
        }

        /// <summary>
        /// Relies on the version stored by an earlier Main. The vote enum is sent as its integer
        /// value, and gameType goes under "source" as an integer, whereas Main sends it by name.
        /// </summary>
        public static async Task<QuestionGameResponse> VoteAndGetNext(
            QuestionGameType gameType,
            long valentineId,
            QuestionGameVote vote,
            int ageFrom,
            int ageTo) {
            var questionGameMainServiceUrl = PropertyStorage.QuestionGameVersion == 1
                ? "dotnet/question/webservice.asmx/AppVoteV2"
                : "questiongameplus/votev2";
            var request = new RouteRequest(
                questionGameMainServiceUrl,
                new RouteParams()
                    .Set("valentineId", valentineId)
                    .Set("vote", (int)vote)
                    .Set("ageFrom", ageFrom)
                    .Set("ageTo", ageTo)
                    .Set("source", (int)gameType)
                    );
            var url = questionGameMainServiceUrl.StartsWith("dotnet")
                ? Router.FullVersion(request)
                : Router.Service(request);
            var document = await Get<QuestionGameResponse>(url);
            return document;
        }

        /// <summary>
        /// Also reads the stored version instead of fetching it. The game type is sent by name, as
        /// in Main.
        /// </summary>
        public static async Task UpdateFilter(QuestionGameType gameType, int ageFrom, int ageTo) {
            var questionGameMainServiceUrl = PropertyStorage.QuestionGameVersion == 1
                ? "dotnet/question/webservice.asmx/UpdateFilter"
                : "questiongameplus/updatefilter";
            var request = new RouteRequest(
                questionGameMainServiceUrl,
                new RouteParams()
                    .Set("requestType", gameType.ToString())
                    .Set("ageFrom", ageFrom)
                    .Set("ageTo", ageTo));
            var url = questionGameMainServiceUrl.StartsWith("dotnet")
                ? Router.FullVersion(request)
                : Router.Service(request);

            // The reply is discarded, and readFromCache is false so that the call is not answered
            // from the cache.
            await Get<string>(url, readFromCache: false);
        }

        #endregion
    }
}
