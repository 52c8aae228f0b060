/*
 * Checks an email address with the registration service and returns only the Data string of the
 * reply, or null when there is no response.
 */
using Common.DataModels;
using Common.Helpers;
using System.Threading.Tasks;
using Common.Models.Route;

namespace Common.Models.Service
{
    internal class RegistrationModel : BaseModel
    {
        #region Public

        /// <summary>
        /// No Auth update happens here, even if the container carries a user.
        /// </summary>
        public static async Task<string> CheckEmail(string email) {
            var request = new RouteRequest(
                "registration/checkemail",
                new RouteParams().Set("email", email));
            var url = Router.Service(request);
            var document = await Get<GenericContainer<string>>(url);
            Reports.Call(typeof(AccountModel), "CheckEmail", url, "Email tikrinimas");
            return document?.Data;
        }

        #endregion
    }
}
