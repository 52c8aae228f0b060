/*
 * Wraps the account endpoints: login by email or by a Facebook or Google token, password reset,
 * the two registration steps, location search and logout. Each method builds a RouteRequest from
 * RouteParams and turns it into a URL with Router.Auth; Logout uses Router.Service instead. Most
 * methods log the call through Reports.Call, and all of them fetch the reply through
 * BaseModel.Get. Get returns null when offline or on a network error, and every method except
 * GetRegisterSecondStepData passes that null on to its caller.
 */
using Common.DataModels;
using Common.Helpers;
using Common.Models.Locale;
using Common.Models.Route;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Common.Models.Service
{
    class AuthModel : BaseModel
    {
        public static async Task<Register2Result> Register2(
            string ident,
            string interested,
            int? relationship,
            int? kids,
            int? education,
            int? smoking,
            int? drinking,
            int height,
            int body,
            int eyes,
            int hair,
            int rules,
            int terms
        )
        {
            // Sends the second registration step with every profile answer and the current
            // Translation.Locale as route values; unlike the other calls here, it is not logged
            // through Reports.Call.
            return await Get<Register2Result>(Router.Auth(
                new RouteRequest("/account/Register2", new RouteParams()
                    .Set("ident", ident, true)
                    .Set("interested", interested, true)
                    .Set("relationship", relationship, true)
                    .Set("kids", kids, true)
                    .Set("education", education, true)
                    .Set("smoking", smoking, true)
                    .Set("drinking", drinking, true)
                    .Set("height", height, true)
                    .Set("body", body, true)
                    .Set("eyes", eyes, true)
                    .Set("hair", hair, true)
                    .Set("rules", rules, true)
                    .Set("terms", terms, true)
                    .Set("locale", Translation.Locale, true)
                ), true));

        }

        public static async Task<Register2FormItem> GetRegisterSecondStepData(string ident)
        {
            // The reply wraps the form definition as a JSON string in Properties, which is then
            // deserialized on its own into Register2FormItem.
            var data = await Get<Register2FormResult>(Router.Auth(
                    new RouteRequest("/account/Register2Form", new RouteParams()
                        .Set("ident", ident, true)
                        .Set("locale", Translation.Locale, true)
                    ), true));

            return JsonConvert.DeserializeObject<Register2FormItem>(data.Properties);

        }

        public static async Task<AuthResult> FacebookToken(string token)
        {
            var url = Router.Auth(
                new RouteRequest(
                    "/account/login/facebook",
                    new RouteParams()
                        .Set("token", token, true)
                    ),
                true
            );
            // The last argument is a fixed label stored with the call report; the Google, Login
            // and other methods pass their own labels the same way.
            Reports.Call(typeof(AuthModel), nameof(FacebookToken), url, "Prisijungti su Facebook");
            return await Get<AuthResult>(url);
        }

        public static async Task<AuthResult> GoogleToken(string token)
        {
            var url = Router.Auth(
                new RouteRequest(
                    "/account/login/google",
                    new RouteParams()
                        .Set("token", token, true)
                    ),
                true
            );

            Reports.Call(typeof(AuthModel), nameof(GoogleToken), url, "Prisijungti su google");
            return await Get<AuthResult>(url);
        }

        public static async Task<AuthResult> Login(string email, string password)
        {
            // Adds Translation.Locale next to the credentials, as Register2 and Register2Form do.
            var url = Router.Auth(
                new RouteRequest(
                    "/account/login",
                    new RouteParams()
                        .Set("email", email, true)
                        .Set("password", password, true)
                        .Set("locale",Translation.Locale, true),
                    null,
                    null,
                    true
                ),
                true
            );

            Reports.Call(typeof(AuthModel), nameof(Login), url, "Prisijungti");
            return await Get<AuthResult>(url);
        }

        public static async Task<AuthResult> Remind(string email, string link)
        {
            // The link argument is sent as the url parameter, alongside the email address.
            var url = Router.Auth(
                new RouteRequest(
                    "/account/send-password-reset",
                    new RouteParams()
                        .Set("email", email, true)
                        .Set("url", link, true)
                    ),
                true
            );

            Reports.Call(typeof(AuthModel), nameof(Remind), url, "Priminti slaptažodį");
            return await Get<AuthResult>(url);
        }

        public static async Task<AuthRegisterResult> Register(string email, string password, string name, DateTime birthday, int location, int sex)
        {
            // The birthday is formatted as yyyy-MM-dd, so 7 March 1990 is sent as 1990-03-07;
            // location and sex go as plain integers.
            var req = new RouteRequest(
                "/account/register",
                new RouteParams()
                    .Set("email", email, true)
                    .Set("password", password, true)
                    .Set("name", name, true)
                    .Set("dateofbirth", birthday.ToString("yyyy-MM-dd"), true)
                    .Set("location", location, true)
                    .Set("sex", sex, true)
            );

            var url = Router.Auth(req, true);
            Reports.Call(typeof(AuthModel), nameof(Register), url, "Registracija pirmas žingsnis");
            return await Get<AuthRegisterResult>(url);
        }

        public static async Task<List<LocationAuthItem>> Location(string query)
        {
            // Searches locations by name with fixed query values (limit 5, excludeUnassignedTags
            // true, t 2); the reply deserializes straight into a list of LocationAuthItem.
            var url = Router.Auth(new RouteRequest(
                "/api/location/search",
                new RouteParams()
                    .Set("name", query, true)
                    .Set("limit", "5", true)
                    .Set("excludeUnassignedTags", "true", true)
                    .Set("t", "2", true)
            ), true);

            Reports.Call(typeof(AuthModel), nameof(Location), url, "Vietovės paieška");
            return await Get<List<LocationAuthItem>>(url);
        }

        public static async Task<AuthResult> Logout()
        {
            // Logout builds its URL with Router.Service rather than Router.Auth and sends no
            // parameters.
            var url = Router.Service(new RouteRequest(
                "/account/logout"
            ), true);

            Reports.Call(typeof(AuthModel), nameof(Logout), url, "Atsijungti");
            return await Get<AuthResult>(url);
        }

    }
}
