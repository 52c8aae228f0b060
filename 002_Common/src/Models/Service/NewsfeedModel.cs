/*
 * Wraps the newsfeed endpoints of the service. Each static method builds a RouteRequest, turns it
 * into a URL with Router.Service, sends it through the inherited Get or Post, logs the call with
 * Reports.Call and returns the deserialized GenericContainer. Whenever a response carries a User,
 * Auth.SetUser stores it, so every newsfeed call also refreshes the signed-in user. Creating posts
 * and comments goes through Post, while deleting, liking and sticker comments are sent as Get
 * requests with their ids in the route parameters. A null response is passed back to the caller
 * unchanged.
 */
using Common.DataModels;
using Common.Helpers;
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.Models.Route;

namespace Common.Models.Service
{
    internal class NewsfeedModel : BaseModel
    {
        #region Public
        /// <summary>
        /// The text travels only as a route parameter, and Post is called with the URL alone,
        /// unlike the stream overload below.
        /// </summary>
        public static async Task<GenericContainer<string>> Create(string text) {
            var request = new RouteRequest(
                "newsfeed/create",
                new RouteParams().Set("text", text));
            var url = Router.Service(request);
            var document = await Post<GenericContainer<string>>(url);
            Reports.Call(typeof(NewsfeedModel), "Create", url, "Sukurti srauto įrašą");
            if (document?.User != null) {
                Auth.SetUser(document.User);
            }
            return document;
        }

        public static async Task<GenericContainer<string>> Create(
            string text,
            System.IO.Stream stream) {
            // A null stream is reported through Reports.Assert and then returns null before any
            // request is built, so callers must handle a null result.
            Reports.Assert(stream != null, typeof(NewsfeedModel), "Create", "stream == null");
            if (stream == null)
                return null;
            var request = new RouteRequest(
                "newsfeed/create",
                new RouteParams().Set("text", text));
            var url = Router.Service(request);
            // The stream is handed to Post under the field name "image", while the text still goes
            // in the route parameters.
            var document = await Post<GenericContainer<string>>(url, "image", stream);
            Reports.Call(typeof(NewsfeedModel), "Create", url, "Idėti nuotrauką į srautą");
            if (document?.User != null) {
                Auth.SetUser(document.User);
            }
            return document;
        }

        /// <summary>
        /// The endpoint path comes from the caller, so one method serves several feed lists. The
        /// optional from value may be null and is wrapped by Router.Filter under the "Newsfeed"
        /// key.
        /// </summary>
        public static async Task<GenericContainer<IList<NewsfeedListItem>>> List(string path, long? from) {
            var url = Router.Service(new RouteRequest(
                path,
                Router.Filter("Newsfeed",
                                new RouteParams().Set("from", from))
                ));
            var document = await Get<GenericContainer<IList<NewsfeedListItem>>>(url);
            Reports.Call(typeof(NewsfeedModel), "List", url, "Gauti srauto įrašų sąrašą");
            if (document?.User != null) {
                Auth.SetUser(document.User);
            }
            return document;
        }

        /// <summary>
        /// Deletion is sent as a Get with the entry id as a route parameter.
        /// </summary>
        public static async Task<GenericContainer<string>> Delete(long id) {
            var request = new RouteRequest(
                "newsfeed/delete", new RouteParams().Set("id", id));
            var url = Router.Service(request);
            var document = await Get<GenericContainer<string>>(url);
            Reports.Call(typeof(NewsfeedModel), "Delete", url, "Ištrinti srauto įrašą");
            if (document?.User != null) {
                Auth.SetUser(document.User);
            }
            return document;
        }

        public static async Task<GenericContainer<string>> Like(long id) {
            var request = new RouteRequest(
                "newsfeed/like", new RouteParams().Set("id", id));
            var url = Router.Service(request);
            var document = await Get<GenericContainer<string>>(url);
            Reports.Call(typeof(NewsfeedModel), "Like", url, "Balsuoti patinka už srauto įrašą");
            if (document?.User != null) {
                Auth.SetUser(document.User);
            }
            return document;
        }

        /// <summary>
        /// Sends a sticker as a comment on entry id, with pack and name passed alongside it. The
        /// reply is a ThreadListItem rather than a plain string.
        /// </summary>
        public static async Task<GenericContainer<ThreadListItem>> CreateCommentSticker(long id, long pack, long name) {
            var request = new RouteRequest("newsfeed/emotion",
                        new RouteParams()
                            .Set("id", id)
                            .Set("pack", pack)
                            .Set("name", name));
            var url = Router.Service(request);
            var document = await Get<GenericContainer<ThreadListItem>>(url);
            Reports.Call(typeof(NewsfeedModel), "CreateCommentSticker", url, "Parašyti komentarą-lipniuką srauto įraše");
            if (document?.User != null) {
                Auth.SetUser(document.User);
            }
            return document;
        }

        /// <summary>
        /// Unlike the other methods, the keys here are written as Id and Text. The created comment
        /// comes back as a ThreadListItem.
        /// </summary>
        public static async Task<GenericContainer<ThreadListItem>> CreateComment(long id, string text) {
            var request = new RouteRequest("newsfeed/createcomment",
                        new RouteParams()
                            .Set("Id", id)
                            .Set("Text", text));
            var url = Router.Service(request);
            var document = await Post<GenericContainer<ThreadListItem>>(url);
            Reports.Call(typeof(NewsfeedModel), "CreateComment", url, "Parašyti komentarą srauto įraše");
            if (document?.User != null) {
                Auth.SetUser(document.User);
            }
            return document;
        }

        /// <summary>
        /// Both the comment id and its entryId are required, and the result data is a plain string.
        /// </summary>
        public static async Task<GenericContainer<string>> DeleteComment(long id, long entryId) {
            var request = new RouteRequest(
                "newsfeed/deletecomment", new RouteParams().Set("id", id).Set("entryId", entryId));
            var url = Router.Service(request);
            var document = await Get<GenericContainer<string>>(url);
            Reports.Call(typeof(GalleryModel), "Delete", url, "Srauto komentaro trynimas");
            if (document?.User != null) {
                Auth.SetUser(document.User);
            }
            return document;
        }
        #endregion
    }
}
