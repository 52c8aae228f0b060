/*
 * Wraps the gallery service endpoints for albums, photos, comments, likes and view permissions.
 * Each method builds a RouteRequest from a route path and named parameters, turns it into a URL
 * with Router.Service, awaits BaseModel's Get or Post, and in most methods logs the call with
 * Reports.Call. When the returned container carries a User, most methods pass it to Auth.SetUser,
 * so these calls also refresh the signed-in user. GetAlbumPhotos skips that refresh, and
 * PostToWall is not reported. Results go back to the caller as received, except in
 * PayForAlbumPermission, which reduces the response to a bool.
 */
using Common.DataModels;
using Common.Helpers;
using Common.Models.Route;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Common.Models.Service
{
    class GalleryModel : BaseModel
    {
        /// <summary>
        /// The exact text that the payment response's Data must hold for PayForAlbumPermission to
        /// return true.
        /// </summary>
        private const string StatusSuccessful = "OK";

        /// <returns>Nuotraukų albumų sąrašas</returns>
        public static async Task<GenericContainer<GenericPaginator<AlbumListItem>>> List(RouteRequest req)
        {
            // The caller supplies the whole request, so the route and its parameters are chosen
            // outside this method.
            string url = Router.Service(req);
            var result = await Get<GenericContainer<GenericPaginator<AlbumListItem>>>(url);
            Reports.Call(typeof(GalleryModel), "List", url, "Gauti albumų sąrašą");

            // The null-conditional covers both a missing response and a response without a user;
            // the stored user is replaced only when the server sends one.
            if (result?.User != null)
                Auth.SetUser(result.User);

            return result;
        }

        /// <returns>Visų albumo nuotraukų sąrašas</returns>
        public static async Task<GenericContainer<GenericPaginator<AlbumListItem>>> GetAlbumPhotos(long id)
        {
            // Returns the same container type as List, but does not pass any returned User to
            // Auth.
            var parms = new RouteRequest("gallery/albumphotos", new RouteParams().Set("id", id));
            string url = Router.Service(parms);
            var result = await Get<GenericContainer<GenericPaginator<AlbumListItem>>>(url);
            Reports.Call(typeof(GalleryModel), "List", url, "Visų albumo nuotraukų sąrašas");
            return result;
        }

        /// <returns>Ar mokėjimas atliktas sėkmingai</returns>
        public static async Task<bool> PayForAlbumPermission(long id)
        {
            var parms = new RouteRequest("gallery/payforalbumpermission", new RouteParams().Set("id", id));
            string url = Router.Service(parms);
            var result = await Get<GenericContainer<string>>(url);
            Reports.Call(typeof(GalleryModel), "PayForAlbumPermission", url, "Albumo peržiūra (mokama)");

            if (result?.User != null)
                Auth.SetUser(result.User);

            // Equals is an ordinal, case-sensitive comparison: Data "OK" gives true, while "ok", a
            // null Data or a null result all give false.
            return result?.Data != null && result.Data.Equals(StatusSuccessful);
        }


        /// <summary>
        /// The optional mid and threadId default to 0 and are still sent as messageId and threadId
        /// when left at zero.
        /// </summary>
        public static async Task<GenericContainer<string>> AllowAlbumView(long id, long userId, long mid = 0, long threadId = 0)
        {
            var parms = new RouteRequest("gallery/allowalbumview", new RouteParams()
                .Set("id", id)
                .Set("userId", userId)
                .Set("messageId", mid)
                .Set("threadId", threadId));
            string url = Router.Service(parms);
            var result = await Get<GenericContainer<string>>(url);
            Reports.Call(typeof(GalleryModel), "AllowAlbumView", url, "Suteikti leidimą albumo peržiūrai");

            if (result?.User != null)
                Auth.SetUser(result.User);

            return result;
        }


        /// <summary>
        /// Takes the same four parameters as AllowAlbumView and differs only in its route.
        /// </summary>
        public static async Task<GenericContainer<string>> DenyAlbumView(long id, long userId, long mid = 0, long threadId = 0)
        {
            var parms = new RouteRequest("gallery/denyalbumview", new RouteParams()
                .Set("id", id)
                .Set("userId", userId)
                .Set("messageId", mid)
                .Set("threadId", threadId));
            string url = Router.Service(parms);
            var result = await Get<GenericContainer<string>>(url);
            Reports.Call(typeof(GalleryModel), "DenyAlbumView", url, "Atmesti albumo peržiūros prašymą");

            if (result?.User != null)
                Auth.SetUser(result.User);

            return result;
        }

        public static async Task<GenericContainer<string>> Like(long id, GalleryLikeType type)
        {
            // The enum is cast to int, so the request carries the numeric value of GalleryLikeType
            // rather than its name.
            var parms = new RouteRequest("gallery/like", new RouteParams().Set("id", id).Set("type", (int)type));
            string url = Router.Service(parms);
            var result = await Get<GenericContainer<string>>(url);
            Reports.Call(typeof(GalleryModel), "Like", url, "Mygtuko „Patinka“ paspaudimas ant nuotraukos");

            if (result?.User != null)
                Auth.SetUser(result.User);

            return result;
        }

        public static async Task<GenericContainer<string>> Delete(long id, long albumId)
        {
            // The request sends both the photo id and its album id.
            var parms = new RouteRequest("gallery/delete", new RouteParams().Set("id", id).Set("albumId", albumId));
            string url = Router.Service(parms);
            var result = await Get<GenericContainer<string>>(url);
            Reports.Call(typeof(GalleryModel), "Delete", url, "Nuotraukos trynimas");

            if (result?.User != null)
                Auth.SetUser(result.User);

            return result;
        }

        public static async Task<GenericContainer<string>> DeleteComment(long id, long photoId)
        {
            var parms = new RouteRequest("gallery/deletecomment", new RouteParams().Set("id", id).Set("photoId", photoId));
            string url = Router.Service(parms);
            var result = await Get<GenericContainer<string>>(url);
            Reports.Call(typeof(GalleryModel), "Delete", url, "Nuotraukos komentaro trynimas");

            if (result?.User != null)
                Auth.SetUser(result.User);

            return result;
        }

        public static async Task<GenericContainer<string>> SetAlbumCover(long id, long albumId)
        {
            // The keys here are "photo" and "album", not the "id" and "albumId" used elsewhere in
            // this class.
            var parms = new RouteRequest("gallery/setalbumcover", new RouteParams().Set("photo", id).Set("album", albumId));
            string url = Router.Service(parms);
            var result = await Get<GenericContainer<string>>(url);
            Reports.Call(typeof(GalleryModel), "SetAlbumCover", url, "Nuotraukos trynimas");

            if (result?.User != null)
                Auth.SetUser(result.User);

            return result;
        }

        public static async Task<GenericContainer<string>> DeleteAlbum(long id)
        {
            var parms = new RouteRequest("gallery/deletealbum", new RouteParams().Set("id", id));
            string url = Router.Service(parms);
            var result = await Get<GenericContainer<string>>(url);
            Reports.Call(typeof(GalleryModel), "DeleteAlbum", url, "Ištrinti albumą");

            if (result?.User != null)
                Auth.SetUser(result.User);

            return result;
        }
        public static async Task<GenericContainer<string>> ChangeAlbumTitle(long id, string title)
        {
            var parms = new RouteRequest("gallery/changetitle", new RouteParams().Set("Id", id).Set("Title", title));
            string url = Router.Service(parms);
            // Post gets only the URL built from the route and parameters, with no separate data
            // object.
            var result = await Post<GenericContainer<string>>(url);
            Reports.Call(typeof(GalleryModel), "ChangeAlbumTitle", url, "Pakeisti albumo pavadinimą");

            if (result?.User != null)
                Auth.SetUser(result.User);

            return result;
        }

        public static async Task<GenericContainer<string>> SendAlbumViewRequest(long id)
        {
            var parms = new RouteRequest("gallery/sendrequest", new RouteParams().Set("Id", id));
            string url = Router.Service(parms);
            var result = await Post<GenericContainer<string>>(url);
            Reports.Call(typeof(GalleryModel), "SendAlbumViewRequest", url, "Išsiųsti prašymą albumo peržiūrai");

            if (result?.User != null)
                Auth.SetUser(result.User);

            return result;
        }

        public static async Task<GenericContainer<string>> ChangeAlbumPermissions(long id, long commentsRead, long commentsWrite, long visible, long? visiblePriceCredits = null)
        {
            // The three permission values are sent on every call, whatever their value.
            var parms = new RouteParams().Set("Id", id)
                .Set("VisiblePermission", visible)
                .Set("CommentsReadPermission", commentsRead)
                .Set("CommentsWritePermission", commentsWrite);

            // Price is added only when a value is given. For example, 50 sends Price=50, while
            // null leaves the key out entirely.
            if (visiblePriceCredits != null)
                parms.Set("Price", visiblePriceCredits.Value);

            var req = new RouteRequest("gallery/changepermissions", parms);
            string url = Router.Service(req);
            var result = await Post<GenericContainer<string>>(url);
            Reports.Call(typeof(GalleryModel), "ChangeAlbumPermissions", url, "Pakeisti albumo privatumo nustatymus");

            if (result?.User != null)
                Auth.SetUser(result.User);

            return result;
        }
        /// <summary>
        /// Builds the same permission set as ChangeAlbumPermissions, with Title in place of Id.
        /// </summary>
        public static async Task<GenericContainer<string>> CreateAlbum(string title, long commentsRead, long commentsWrite, long visible, long? visiblePriceCredits = null)
        {
            var parms = new RouteParams().Set("Title", title)
                .Set("VisiblePermission", visible)
                .Set("CommentsReadPermission", commentsRead)
                .Set("CommentsWritePermission", commentsWrite);

            if (visiblePriceCredits != null)
                parms.Set("Price", visiblePriceCredits.Value);

            var req = new RouteRequest("gallery/createalbum", parms);
            string url = Router.Service(req);
            var result = await Post<GenericContainer<string>>(url);
            Reports.Call(typeof(GalleryModel), "CreateAlbum", url, "Sukurti albumą");

            if (result?.User != null)
                Auth.SetUser(result.User);

            return result;
        }

        /// <returns>Atsakymas į lipniuko komentarą</returns>
        public static async Task<GenericContainer<ThreadListItem>> CreateCommentSticker(long id, long pack, long name)
        {
            var parms = new RouteRequest("gallery/emotion", new RouteParams().Set("id", id).Set("pack", pack).Set("name", name));
            string url = Router.Service(parms);
            // Uses Get, while CreateComment below uses Post.
            var result = await Get<GenericContainer<ThreadListItem>>(url);
            Reports.Call(typeof(GalleryModel), "CreateCommentSticker", url, "Albume parašyti komentarą lipniuką ");

            if (result?.User != null)
                Auth.SetUser(result.User);

            return result;
        }

        /// <returns>Atsakymas į komentarą</returns>
        public static async Task<GenericContainer<ThreadListItem>> CreateComment(long photoId, long albumId, string text)
        {
            var parms = new RouteRequest("gallery/createcomment", new RouteParams().Set("PhotoId", photoId).Set("AlbumId", albumId).Set("Text", text));
            string url = Router.Service(parms);
            // The comment text is one of the route parameters; no body object goes with the Post.
            var result = await Post<GenericContainer<ThreadListItem>>(url);
            Reports.Call(typeof(GalleryModel), "CreateComment", url, "Albume parašyti komentarą");

            if (result?.User != null)
                Auth.SetUser(result.User);

            return result;
        }

        /// <summary>
        /// Only albumId and isNewAlbum go into the route; the photo travels in the request body.
        /// </summary>
        public static async Task<GenericContainer<PostToWallResult>> PostToWall(int albumId, int id, string name, bool isNewAlbum)
        {
            var url = Router.Service(new RouteRequest("gallery/posttowall", new RouteParams().Set("albumId", albumId).Set("isNewAlbum", isNewAlbum)));

            // A one-element array maps the photo id, as a string, to its name. For example, id 15
            // and name "a.jpg" give [("15", "a.jpg")].
            var photos = new[] {
                new KeyValuePair<string,string>(id.ToString(), name)
            };

            var data = new PostDataContainer<KeyValuePair<string, string>[]>(photos);
            // This is the only call in the class that passes a body to Post.
            var result = await Post<GenericContainer<PostToWallResult>>(url, data);

            if (result?.User != null)
                Auth.SetUser(result.User);

            return result;
        }

        /// <summary>
        /// Response payload for PostToWall, holding a single success flag.
        /// </summary>
        public class PostToWallResult
        {
            public bool Success { get; set; }
        }
    }
}
