/*
 * Uploads images to the service, either as photo competition entries or into an album. Each upload
 * posts the image under the "image" field, logs the call and refreshes the user from the reply.
 * Album uploads that succeed are then published with GalleryModel.PostToWall, so a single call may
 * make two requests. Both album overloads share the same steps and differ only in whether the
 * image arrives as bytes or as a stream.
 */
using Common.DataModels;
using Common.Helpers;
using System;
using System.Threading.Tasks;
using Common.Models.Route;

namespace Common.Models.Service
{
    internal class UploadModel : BaseModel
    {
        #region Public

        /// <summary>
        /// A null stream is asserted and turned into a null result without any request being sent.
        /// </summary>
        public static async Task<GenericContainer<string>> PhotoCompetitionUpload(System.IO.Stream stream) {
            Reports.Assert(stream != null, typeof(UploadModel), "PhotoCompetitionUpload", "stream == null");
            if (stream == null)
                return null;
            var url = Router.Service(new RouteRequest("upload/photocompetitionupload"));
            var document = await Post<GenericContainer<string>>(url, "image", stream);
            Reports.Call(typeof(UploadModel), "PhotoCompetitionUpload", url, "Įkelti nuotrauką į fotokonkursą");
            if (document?.User != null) {
                Auth.SetUser(document.User);
            }
            return document;
        }

        /// <summary>
        /// The album upload reply: the new image's Id and Name, whether the upload succeeded, an
        /// IsSafe flag and an error message.
        /// </summary>
        public class AlbumUploadResult
        {
            public int Id { get; set; }
            public string Name { get; set; }
            public bool Success { get; set; }
            public bool IsSafe { get; set; }
            public string ErrorMessage { get; set; }
        }

        /// <summary>
        /// Takes the image as a byte array and has no default for justCreated. The flag is passed
        /// on unchanged to PostToWall.
        /// </summary>
        public static async Task<GenericContainer<AlbumUploadResult>> AlbumUpload(long id, byte[] item, bool justCreated) {
            var request = new RouteRequest(
                "upload/albumupload",
                new RouteParams().Set("albumId", id));
            var url = Router.Service(request);
            // The album id travels in the route parameters, and the bytes are posted under
            // "image".
            var albumResponse = await Post<GenericContainer<AlbumUploadResult>>(url, "image", item);
            Reports.Call(typeof(UploadModel), "AlbumUpload", url, "Įkelti nuotrauką į albumą");
            // Returning on null before the User check keeps the later member accesses from running
            // on a missing response.
            if (albumResponse == null)
                return null;
            if (albumResponse.User != null) {
                Auth.SetUser(albumResponse.User);
            }
            // The response is not null here, and Data is checked before it is read. Only a
            // successful upload with a positive id is posted to the wall.
            if (albumResponse.Data != null && albumResponse.Data.Success && albumResponse.Data.Id > 0) {
                await GalleryModel.PostToWall((int)id, albumResponse.Data.Id, albumResponse.Data.Name, justCreated);
            }
            return albumResponse;
        }

        /// <summary>
        /// Stream variant of the upload above, where justCreated defaults to false.
        /// </summary>
        public static async Task<GenericContainer<AlbumUploadResult>> AlbumUpload(long id, System.IO.Stream stream, bool justCreated = false) {
            Reports.Assert(stream != null, typeof(UploadModel), "AlbumUpload", "stream == null");
            if (stream == null)
                return null;
            var request = new RouteRequest(
                "upload/albumupload",
                new RouteParams().Set("albumId", id));
            var url = Router.Service(request);
            var albumResponse = await Post<GenericContainer<AlbumUploadResult>>(url, "image", stream);
            Reports.Call(typeof(UploadModel), "AlbumUpload", url, "Įkelti nuotrauką į albumą");
            // A failed or empty response ends here, with no wall post and no Auth update.
            if (albumResponse == null)
                return null;
            if (albumResponse.User != null) {
                Auth.SetUser(albumResponse.User);
            }
            // Uses the same rule as the byte overload, so the wall post happens only for a
            // successful upload with a positive image id.
            if (albumResponse.Data != null && albumResponse.Data.Success && albumResponse.Data.Id > 0) {
                await GalleryModel.PostToWall((int)id, albumResponse.Data.Id, albumResponse.Data.Name, justCreated);
            }
            return albumResponse;
        }

        #endregion
    }
}
