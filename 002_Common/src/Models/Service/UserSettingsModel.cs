/*
 * Sends user-settings changes to the service, one static method per form. Each method builds a
 * RouteParams, wraps it in a RouteRequest with its own path and turns it into an endpoint with
 * Router.Service, which adds json content type, device token and metadata, so the parameters
 * travel in the posted URL's query. Once the post returns, the call is logged through Reports.Call
 * whatever came back, and a response carrying a User refreshes the signed-in user through
 * Auth.SetUser. A null response is passed back as is.
 */
using Common.DataModels;
using Common.Helpers;
using Common.Models.Route;
using System;
using System.Threading.Tasks;

namespace Common.Models.Service
{
    public class UserSettingsModel : BaseModel
    {
        /// <summary>
        /// A null email or repeatEmail is left out of the query, since Set adds nothing for null.
        /// </summary>
        public static async Task<GenericContainer<string>> ChangeEmail(string email, string repeatEmail)
        {
            var param = new RouteParams()
                .Set("email", email, true)
                .Set("repeatEmail", repeatEmail, true);

            var req = new RouteRequest("usersettings/changeemail", param);
            // With meta true, Router.Service also adds OS, version and app keys, plus theme,
            // geolocation and user-agent keys when they are available.
            var endpoint = Router.Service(req, true);

            var response = await Post<GenericContainer<string>>(endpoint);

            Reports.Call(typeof(UserSettingsModel), "Save", endpoint, "Pakeisti el. paštą");

            if (response?.User != null)
            {
                Auth.SetUser(response.User);
            }

            return response;
        }

        /// <summary>
        /// Besides refreshing the user, this is the only method here that also stores the user's id
        /// and CookieToken through Auth.Set when the response carries a User.
        /// </summary>
        public static async Task<GenericContainer<string>> ChangePassword(string oldPassword, string newPassword, string confirmPassword)
        {
            var param = new RouteParams()
                .Set("oldPassword", oldPassword, true)
                .Set("newPassword", newPassword, true)
                .Set("confirmPassword", confirmPassword, true);

            var req = new RouteRequest("usersettings/changepassword", param);
            var endpoint = Router.Service(req, true);

            var response = await Post<GenericContainer<string>>(endpoint);

            Reports.Call(typeof(UserSettingsModel), "Save", endpoint, "Pakeisti slaptažodį");

            if (response?.User != null)
            {
                Auth.SetUser(response.User);
                // Auth.Set takes the id as text, so the numeric Id is converted with ToString
                // before being stored with the token.
                Auth.Set(response.User.Id.ToString(), response.User.CookieToken);
            }

            return response;
        }

        /// <summary>
        /// The caller's RouteParams goes into the request itself, so Router.Service adds _ct,
        /// _token and metadata to that same object; a null param is replaced by an empty set.
        /// </summary>
        public static async Task<GenericContainer<string>> CometNotifications(RouteParams param)
        {
            var req = new RouteRequest("usersettings/cometnotifications", param);
            var endpoint = Router.Service(req, true);

            var response = await Post<GenericContainer<string>>(endpoint);

            Reports.Call(typeof(UserSettingsModel), "Save", endpoint, "Pakeisti slaptažodį");

            if (response?.User != null)
            {
                Auth.SetUser(response.User);
            }

            return response;
        }

        /// <summary>
        /// The int is sent as its decimal text, for example 2 as "2".
        /// </summary>
        public static async Task<GenericContainer<string>> EmailNotifications(int value)
        {
            var param = new RouteParams()
                .Set("emailNotification", value, true);

            var req = new RouteRequest("usersettings/emailnotifications", param);
            var endpoint = Router.Service(req, true);

            var response = await Post<GenericContainer<string>>(endpoint);

            Reports.Call(typeof(UserSettingsModel), "Save", endpoint, "Pakeisti email notifikacijų nustatymus");

            if (response?.User != null)
            {
                Auth.SetUser(response.User);
            }

            return response;
        }

        /// <summary>
        /// Each bool is sent as "True" or "False" under a dotted key; Router.Format sorts the keys,
        /// so the CommentSettings keys come before the VotingSettings keys in the query.
        /// </summary>
        public static async Task<GenericContainer<string>> StatsNotifications(
            bool profile,
            bool video,
            bool gallery,
            bool feed,
            bool galleryComment,
            bool feedComment)
        {
            // Each Set uses unique true, so a key repeated in this chain would keep only its last
            // value.
            var param = new RouteParams()
                .Set("VotingSettings.Profile", profile, true)
                .Set("VotingSettings.Video", video, true)
                .Set("VotingSettings.Gallery", gallery, true)
                .Set("VotingSettings.Feed", feed, true)
                .Set("CommentSettings.Gallery", galleryComment, true)
                .Set("CommentSettings.Feed", feedComment, true);

            var req = new RouteRequest("usersettings/statsnotifications", param);
            var endpoint = Router.Service(req, true);

            var response = await Post<GenericContainer<string>>(endpoint);

            Reports.Call(typeof(UserSettingsModel), "Save", endpoint, "Pakeisti email notifikacijų nustatymus");

            if (response?.User != null)
            {
                Auth.SetUser(response.User);
            }

            return response;
        }

        /// <summary>
        /// Gifts, SearchEngines and ProfileVisibility follow the same pattern, each sending one int
        /// setting to its own path.
        /// </summary>
        public static async Task<GenericContainer<string>> Gifts(int giftSetting)
        {
            var param = new RouteParams()
                .Set("giftSetting", giftSetting, true);

            var req = new RouteRequest("usersettings/gifts", param);
            var endpoint = Router.Service(req, true);

            var response = await Post<GenericContainer<string>>(endpoint);

            Reports.Call(typeof(UserSettingsModel), "Save", endpoint, "Pakeisti dovanų rodymo nustatymus");

            if (response?.User != null)
            {
                Auth.SetUser(response.User);
            }

            return response;
        }

        public static async Task<GenericContainer<string>> SearchEngines(int searchEngineSetting)
        {
            var param = new RouteParams()
                .Set("searchEngineSetting", searchEngineSetting, true);

            var req = new RouteRequest("usersettings/searchengines", param);
            var endpoint = Router.Service(req, true);

            var response = await Post<GenericContainer<string>>(endpoint);

            Reports.Call(typeof(UserSettingsModel), "Save", endpoint, "Pakeisti anketos duomenų rodymo paieškos sistemose nustatymus");

            if (response?.User != null)
            {
                Auth.SetUser(response.User);
            }

            return response;
        }

        public static async Task<GenericContainer<string>> ProfileVisibility(int privacySetting)
        {
            var param = new RouteParams()
                .Set("privacySetting", privacySetting, true);

            var req = new RouteRequest("usersettings/profilevisibility", param);
            var endpoint = Router.Service(req, true);

            var response = await Post<GenericContainer<string>>(endpoint);

            Reports.Call(typeof(UserSettingsModel), "Save", endpoint, "Pakeisti anketos rodymo nustatymus");

            if (response?.User != null)
            {
                Auth.SetUser(response.User);
            }

            return response;
        }
    }
}
