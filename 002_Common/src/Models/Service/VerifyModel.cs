/*
 * Uploads an image for checking and returns the service's face and pose match flags. ConfirmAsync
 * posts the bytes under the field name "image" to a token-bearing endpoint from Router.Service,
 * logs the call, and refreshes the signed-in user when the response carries one.
 */
using System.Threading.Tasks;
using Common.DataModels;
using Common.Helpers;
using Common.Models.Route;

namespace Common.Models.Service
{
    internal class VerifyModel : BaseModel
    {
        public static async Task<GenericContainer<ImageServiceVerifyResult>> ConfirmAsync (byte[] bytes)
        {
            var req = new RouteRequest("verify/confirm");
            var endpoint = Router.Service(req);
            GenericContainer<ImageServiceVerifyResult> response;

            response = await Post<GenericContainer<ImageServiceVerifyResult>>(endpoint, "image", bytes);

            Reports.Call(typeof(VerifyModel), "ConfirmAsync", endpoint, "Įkelti nuotrauką į patikrinimą");
            
            if (response == null)
            {
                return null;
            }

            if (response.User != null)
            {
                Auth.SetUser(response.User);
            }
            
            return response;
        }
    }

    /// <summary>
    /// One verdict, used for both FaceMatch and PoseMatch.
    /// </summary>
    public class ImageServiceMatch
    {
        public bool Match { get; set; }
    }

    public class ImageServiceVerifyResult
    {
        public ImageServiceMatch FaceMatch { get; set; }

        public ImageServiceMatch PoseMatch { get; set; }
    }
}
