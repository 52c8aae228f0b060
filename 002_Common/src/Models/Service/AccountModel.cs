/*
 * Wraps the account-related server endpoints as static async calls that share no instance state.
 * Most methods follow one pattern: build RouteParams, turn a relative route into a request with
 * Router.Service, send it with the inherited Get or Post, log the call with Reports.Call, and,
 * when the response container carries a User, pass it to Auth.SetUser so the locally held user
 * stays in step with the server. Most methods return the raw GenericContainer. A few unwrap it
 * into a scalar (int?, bool, an enum or a data object), with a fixed fallback when the response or
 * its Data is null. Photo deletion is the exception: it builds a full URL with Router.FullVersion
 * and returns the raw body.
 */
using Common.DataModels;
using Common.Extensions;
using Common.Helpers;
using Common.Models.Route;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Common.Models.Service
{
    internal class AccountModel : BaseModel
    {
        /// <summary>
        /// Compared against the response Data in IsVip. string.Equals(string) is ordinal and
        /// case-sensitive, so only this exact lowercase text counts as true; "True" or " true" give
        /// false.
        /// </summary>
        const string KeyBoolValueTrue = "true";

        /// <summary>
        /// Sends the locale as a query parameter over GET. The returned container may be null, and
        /// callers get it back unchanged.
        /// </summary>
        public static async Task<GenericContainer<string>> SetLocale(string locale)
        {
            var request = Router.Service(new RouteRequest("account/SetLocale", new RouteParams()
                .Set("locale", locale)));

            var result = await Get<GenericContainer<string>>(request);

            // Logging runs after the await, so it still happens when the result is null. If Get
            // throws, the exception propagates past this line and nothing is logged.
            Reports.Call(typeof(AccountModel), nameof(SetLocale), request, "Kalbos keitimas");

            // The null-conditional covers a null container. Only a non-null User replaces the one
            // held by Auth, so a response without a user leaves the current one in place.
            if (result?.User != null)
                Auth.SetUser(result.User);

            return result;
        }

        /// <summary>
        /// Sends an empty parameter set, so the server acts on the signed-in account alone.
        /// </summary>
        public static async Task<GenericContainer<string>> RestoreProfilePhoto()
        {
            var request = Router.Service(new RouteRequest("account/restoreprofilephoto", new RouteParams()));

            var result = await Get<GenericContainer<string>>(request);

            Reports.Call(typeof(AccountModel), nameof(RestoreProfilePhoto), request, "Atstatyti buvusia profilio nuotrauka");

            if (result?.User != null)
                Auth.SetUser(result.User);

            return result;
        }

        /// <summary>
        /// Same shape as RestoreProfilePhoto: an empty parameter set sent over GET, followed by a
        /// user refresh.
        /// </summary>
        public static async Task<GenericContainer<string>> DiscardUncroppedPhoto()
        {
            var request = Router.Service(new RouteRequest("account/discarduncroppedphoto", new RouteParams()));

            var result = await Get<GenericContainer<string>>(request);

            Reports.Call(typeof(AccountModel), nameof(DiscardUncroppedPhoto), request, "Nuotrauka be veido");

            if (result?.User != null)
                Auth.SetUser(result.User);

            return result;
        }

        /// <summary>
        /// Sends the same route and "id" parameter as AgreeInvite. The two methods differ only in
        /// the name and description written to the log.
        /// </summary>
        public static async Task<GenericContainer<string>> AcceptFriendshipRequest(long id)
        {
            var request = Router.Service(new RouteRequest("account/agreeinvite", new RouteParams()
                .Set("id", id)));

            var result = await Get<GenericContainer<string>>(request);

            Reports.Call(typeof(AccountModel), nameof(AcceptFriendshipRequest), request, "Kvietimas draugauti");

            if (result?.User != null)
                Auth.SetUser(result.User);

            return result;
        }

        /// <summary>
        /// Sends the same route and "id" parameter as IgnoreInvite. Only the logged name and
        /// description differ.
        /// </summary>
        public static async Task<GenericContainer<string>> RejectFriendshipRequest(long id)
        {
            var request = Router.Service(new RouteRequest("account/ignoreinvite", new RouteParams()
               .Set("id", id)));

            var result = await Get<GenericContainer<string>>(request);

            Reports.Call(typeof(AccountModel), nameof(RejectFriendshipRequest), request, "Kvietimas draugauti");

            if (result?.User != null)
                Auth.SetUser(result.User);

            return result;
        }

        public static async Task<GenericContainer<string>> CancelFriendshipRequest(long id)
        {
            var request = Router.Service(new RouteRequest("account/cancelinvite", new RouteParams()
                .Set("id", id)));

            var result = await Get<GenericContainer<string>>(request);

            // Logged under the literal name "CancelInvitation" rather than nameof, so renaming
            // this method does not change its log label.
            Reports.Call(typeof(AccountModel), "CancelInvitation", request, "Kvietimas draugauti atšauktas");

            if (result?.User != null)
                Auth.SetUser(result.User);

            return result;
        }

        /// <summary>
        /// Sends the member id to the "befriends" route. Whatever state change follows is decided
        /// by the server, and the refreshed user reflects it.
        /// </summary>
        public static async Task<GenericContainer<string>> ToggleBeFriends(long id)
        {
            var request = Router.Service(new RouteRequest("account/befriends", new RouteParams()
                .Set("id", id)));

            var result = await Get<GenericContainer<string>>(request);

            Reports.Call(typeof(AccountModel), nameof(ToggleBeFriends), request, "Kvietimas draugauti");

            if (result?.User != null)
                Auth.SetUser(result.User);

            return result;
        }

        /// <summary>
        /// The action text is appended verbatim to "account/" and becomes the endpoint, so action
        /// "x" calls "account/x". The bool is always sent under the key "value".
        /// </summary>
        public static async Task<GenericContainer<string>> SetVipSetting(string action, bool value)
        {
            var request = Router.Service(new RouteRequest("account/" + action, new RouteParams()
                .Set("value", value)));

            var result = await Get<GenericContainer<string>>(request);

            Reports.Call(typeof(AccountModel), nameof(SetVipSetting), request, "Vip nustatymo keitimas");

            if (result?.User != null)
                Auth.SetUser(result.User);

            return result;
        }

        /// <summary>
        /// The "value" flag is added with Set to the parameters the caller supplies, rather than to
        /// a fresh RouteParams as the other methods do.
        /// </summary>
        public static async Task<GenericContainer<string>> SetVipFilter(bool value, RouteParams param)
        {
            var request = Router.Service(new RouteRequest("account/setfilter", param.Set("value", value)));

            var result = await Get<GenericContainer<string>>(request);

            Reports.Call(typeof(AccountModel), nameof(SetVipFilter), request, "Vip filtro nustatymo keitimas");

            if (result?.User != null)
                Auth.SetUser(result.User);

            return result;
        }

        /// <summary>
        /// Returns no result. Callers see the outcome only through the user that Auth.SetUser
        /// stores.
        /// </summary>
        public static async Task SetDarkMode(bool value)
        {
            var request = Router.Service(new RouteRequest("account/setdarkmode", new RouteParams()
                .Set("value", value)));

            var result = await Get<GenericContainer<string>>(request);

            Reports.Call(typeof(AccountModel), nameof(SetDarkMode), request, "Perjungti dark mode");

            if (result?.User != null)
                Auth.SetUser(result.User);
        }

        /// <summary>
        /// Sends the member id to the "follow" route over GET and returns the container as is.
        /// </summary>
        public static async Task<GenericContainer<string>> ToggleFollow(long id)
        {
            var request = Router.Service(new RouteRequest("account/follow", new RouteParams()
                .Set("id", id)));

            var result = await Get<GenericContainer<string>>(request);

            Reports.Call(typeof(AccountModel), nameof(ToggleFollow), request, "Pažymėti narį");

            if (result?.User != null)
                Auth.SetUser(result.User);

            return result;
        }

        /// <summary>
        /// Only "id" is always sent. The reason is sent only when supplied, cast to int so the
        /// server receives the enum's number. The description is sent only when non-empty, so an
        /// empty string and null both leave it out.
        /// </summary>
        public static async Task<GenericContainer<string>> Report(long id, BLockReason? reason = null, string description = null)
        {
            RouteParams param = new RouteParams().Set("id", id);

            if (reason != null)
                param.Set("reason", (int)reason);

            if (!string.IsNullOrEmpty(description))
                param.Set("description", description);

            var request = Router.Service(new RouteRequest("account/report", param));

            var result = await Get<GenericContainer<string>>(request);

            Reports.Call(typeof(AccountModel), nameof(Report), request, "Pranešti apie narį");

            if (result?.User != null)
                Auth.SetUser(result.User);

            return result;
        }

        /// <summary>
        /// Builds the same optional parameters as Report and sends them to "account/block".
        /// </summary>
        public static async Task<GenericContainer<string>> ToggleBlock(long id, BLockReason? reason = null, string description = null)
        {
            RouteParams param = new RouteParams().Set("id", id);

            if (reason != null)
                param.Set("reason", (int)reason);

            if (!string.IsNullOrEmpty(description))
                param.Set("description", description);

            var request = Router.Service(new RouteRequest("account/block", param));

            var result = await Get<GenericContainer<string>>(request);

            Reports.Call(typeof(AccountModel), nameof(ToggleBlock), request, "Užblokuoti narį");

            if (result?.User != null)
                Auth.SetUser(result.User);

            return result;
        }

        /// <summary>
        /// Passes null instead of an empty RouteParams. Both forms appear in this class for routes
        /// that take no parameters.
        /// </summary>
        public static async Task<GenericContainer<string>> VipTime()
        {
            var request = Router.Service(new RouteRequest("account/viptime", null));

            var result = await Get<GenericContainer<string>>(request);

            Reports.Call(typeof(AccountModel), nameof(VipTime), request, "VIP galiojimo laikas");

            if (result?.User != null)
                Auth.SetUser(result.User);

            return result;
        }

        /// <summary>
        /// The only call here whose container payload is typed as VipFilterFormItem rather than a
        /// string.
        /// </summary>
        public static async Task<GenericContainer<VipFilterFormItem>> VipFilterForm()
        {
            var request = Router.Service(new RouteRequest("account/vipfilterform", null));

            var result = await Get<GenericContainer<VipFilterFormItem>>(request);

            Reports.Call(typeof(AccountModel), nameof(VipFilterForm), request, "Vip filtro duomenys");

            if (result?.User != null)
                Auth.SetUser(result.User);

            return result;
        }

        /// <summary>
        /// Same request as AcceptFriendshipRequest, logged under its own name.
        /// </summary>
        public static async Task<GenericContainer<string>> AgreeInvite(long id)
        {
            var request = Router.Service(new RouteRequest("account/agreeinvite", new RouteParams()
                .Set("id", id)));

            var result = await Get<GenericContainer<string>>(request);

            Reports.Call(typeof(AccountModel), nameof(AgreeInvite), request, "Priimti kvietimą draugauti");

            if (result?.User != null)
                Auth.SetUser(result.User);

            return result;
        }

        /// <summary>
        /// Same request as RejectFriendshipRequest, logged under its own name.
        /// </summary>
        public static async Task<GenericContainer<string>> IgnoreInvite(long id)
        {
            var request = Router.Service(new RouteRequest("account/ignoreinvite", new RouteParams()
                .Set("id", id)));

            var result = await Get<GenericContainer<string>>(request);

            Reports.Call(typeof(AccountModel), nameof(IgnoreInvite), request, "Atmesti kvietimą draugauti");

            if (result?.User != null)
                Auth.SetUser(result.User);

            return result;
        }

        /// <summary>
        /// The five text fields travel in the POST body as a dictionary, not as route parameters,
        /// so the route itself carries nothing. Null arguments stay in the dictionary as null
        /// values.
        /// </summary>
        public static async Task<GenericContainer<string>> UpdateOtherInfo(string music, string bookFilm, string sport, string hobby, string character)
        {
            var request = Router.Service(new RouteRequest("account/otherinfo", new RouteParams()));

            Dictionary<string, string> content = new Dictionary<string, string>()
            {
                { "Music", music },
                { "BookFilm", bookFilm },
                { "Sport", sport },
                { "Hobby", hobby },
                { "Character", character }
            };

            // Unlike the other Post calls, this one passes a true flag and the content dictionary
            // along with the request.
            var result = await Post<GenericContainer<string>>(request, true, content);

            Reports.Call(typeof(AccountModel), nameof(UpdateOtherInfo), request, "Atnaujinti kitą profilio informaciją");

            if (result?.User != null)
                Auth.SetUser(result.User);

            return result;
        }

        /// <summary>
        /// Enumerable.ToList throws ArgumentNullException when interested is null. An empty array
        /// adds no ids and sends only "About".
        /// </summary>
        public static async Task<GenericContainer<string>> UpdateAbout(string value, int[] interested)
        {
            RouteParams param = new RouteParams().Set("About", value);
            // Each id is Set under the same key "InterestedInIds" with a false third argument.
            // Update and UpdateMainInfo use the same pattern for their multi-value lists.
            interested.ToList().ForEach(item => param.Set("InterestedInIds", item, false));

            var request = Router.Service(new RouteRequest("account/interested", param));

            var result = await Post<GenericContainer<string>>(request);

            Reports.Call(typeof(AccountModel), nameof(UpdateAbout), request, "Atnaujinti noriu susipažinti informaciją");

            if (result?.User != null)
                Auth.SetUser(result.User);

            return result;
        }

        /// <summary>
        /// Reads Selected[0] from Show, Year, Month and Day, so each selection must hold at least
        /// one item or indexing throws. This overload and the next neither log the call nor refresh
        /// Auth from the response.
        /// </summary>
        public static async Task<GenericContainer<string>> Update(AccountEditModel model)
        {
            RouteParams param = new RouteParams()
                .Set("Name", model.Name)
                .Set("Nickname", model.Nickname)
                .Set(nameof(model.Show), model.Show.Selected[0])
                .Set(nameof(model.Year), model.Year.Selected[0])
                .Set(nameof(model.Month), model.Month.Selected[0])
                .Set(nameof(model.Day), model.Day.Selected[0])
                .Set("CityName", model.Location)
                .Set("CityId", model.LocationId);

            // Adds every selected interest, not just the first, using the repeated-key pattern
            // described in UpdateAbout.
            model.InterestedIn.Selected.ToList().ForEach(item => param.Set("InterestedInIds", item, false));

            var request = Router.Service(new RouteRequest("account/edit", param));

            var result = await Post<GenericContainer<string>>(request);

            return result;
        }

        /// <summary>
        /// Every field sends its first selection after passing it through GreaterThanZeroOrEmpty.
        /// Every selection must therefore be non-empty before this is called.
        /// </summary>
        public static async Task<GenericContainer<string>> Update(AccountEditDetailsModel model)
        {
            RouteParams param = new RouteParams()
                .Set(nameof(model.Relationship), model.Relationship.Selected[0].GreaterThanZeroOrEmpty())
                .Set(nameof(model.Kids), model.Kids.Selected[0].GreaterThanZeroOrEmpty())
                .Set(nameof(model.Height), model.Height.Selected[0].GreaterThanZeroOrEmpty())
                .Set(nameof(model.BodyType), model.BodyType.Selected[0].GreaterThanZeroOrEmpty())
                .Set(nameof(model.Eyes), model.Eyes.Selected[0].GreaterThanZeroOrEmpty())
                .Set(nameof(model.Hair), model.Hair.Selected[0].GreaterThanZeroOrEmpty())
                .Set(nameof(model.Education), model.Education.Selected[0].GreaterThanZeroOrEmpty())
                .Set(nameof(model.Occupation), model.Occupation.Selected[0].GreaterThanZeroOrEmpty())
                .Set(nameof(model.Income), model.Income.Selected[0].GreaterThanZeroOrEmpty())
                .Set(nameof(model.Smoking), model.Smoking.Selected[0].GreaterThanZeroOrEmpty())
                .Set(nameof(model.Drinking), model.Drinking.Selected[0].GreaterThanZeroOrEmpty());

            var request = Router.Service(new RouteRequest("account/editdetails", param));

            var result = await Post<GenericContainer<string>>(request);

            return result;
        }

        /// <summary>
        /// Sends the main profile and details in a single POST. The location goes under
        /// "vietove_txt" and "vietove" here, while the AccountEditModel overload uses "CityName"
        /// and "CityId" on a different route.
        /// </summary>
        public static async Task<GenericContainer<string>> UpdateMainInfo(string name, string nickname, int show, int year, int month, int day, List<int> interestedInIds,
            string location, int locationId, int relationship, int kids, int height, int bodyType, int eyes, int hair, int education, int occupation,
            int income, int smoking, int drinking)
        {
            RouteParams param = new RouteParams()
                .Set("Name", name)
                .Set("Nickname", nickname)
                .Set("Show", show)
                .Set("Year", year)
                .Set("Month", month)
                .Set("Day", day)
                .Set("vietove_txt", location)
                .Set("vietove", locationId)
                .Set("Relationship", relationship)
                .Set("Kids", kids)
                .Set("Height", height)
                .Set("BodyType", bodyType)
                .Set("Eyes", eyes)
                .Set("Hair", hair)
                .Set("Education", education)
                .Set("Occupation", occupation)
                .Set("Income", income)
                .Set("Smoking", smoking)
                .Set("Drinking", drinking);

            // foreach throws NullReferenceException on a null list. An empty list sends no
            // interest ids.
            foreach (int item in interestedInIds)
                param.Set("InterestedInIds", item, false);

            var request = Router.Service(new RouteRequest("account/maininfo", param));

            var result = await Post<GenericContainer<string>>(request);

            Reports.Call(typeof(AccountModel), nameof(UpdateMainInfo), request, "Atnaujinti kitą profilio informaciją");

            if (result?.User != null)
                Auth.SetUser(result.User);

            return result;
        }

        /// <summary>
        /// Never returns null. A missing response or missing Data yields a new, empty CreditsShare,
        /// so callers cannot tell "no answer" apart from an empty share.
        /// </summary>
        public static async Task<CreditsShare> CreditsShare()
        {
            var request = Router.Service(new RouteRequest("account/creditsshare", null));

            var result = await Get<GenericContainer<CreditsShare>>(request);

            // Logged under the Credits method name, so both credit calls share one log label.
            Reports.Call(typeof(AccountModel), nameof(Credits), request, "Kreditų kiekis");

            if (result == null)
                return new CreditsShare();

            // By this point result is known to be non-null, so only User needs checking before the
            // refresh.
            if (result.User != null)
                Auth.SetUser(result.User);

            if (result.Data == null)
                return new CreditsShare();

            return result.Data;
        }

        /// <summary>
        /// Returns null rather than 0 when the amount is unknown. This keeps a failed or unparsable
        /// response apart from a real zero balance.
        /// </summary>
        public static async Task<int?> Credits()
        {
            var request = Router.Service(new RouteRequest("account/credits", null));

            var result = await Get<GenericContainer<string>>(request);

            Reports.Call(typeof(AccountModel), nameof(Credits), request, "Kreditų kiekis");

            if (result == null)
                return null;

            if (result.User != null)
                Auth.SetUser(result.User);

            if (result.Data == null)
                return null;

            // int.TryParse accepts only a whole number, so "25" gives 25, while "25.0", "" or a
            // value beyond the int range give null.
            if (int.TryParse(result.Data, out int credits))
                return credits;

            return null;
        }

        /// <summary>
        /// Makes no Reports.Call. It returns false on a null response, on null Data, and on any
        /// Data other than exactly "true".
        /// </summary>
        public static async Task<bool> IsVip()
        {
            var request = Router.Service(new RouteRequest("account/isvip", null));

            var result = await Get<GenericContainer<string>>(request);

            if (result == null)
                return false;

            if (result.User != null)
                Auth.SetUser(result.User);

            if (result.Data == null)
                return false;

            return result.Data.Equals(KeyBoolValueTrue);
        }

        /// <summary>
        /// Uses POST, while DeleteTag uses GET. The HTTP verb sent differs between the two, even
        /// though both pass just an id.
        /// </summary>
        public static async Task<GenericContainer<string>> AddTag(long id)
        {
            var request = Router.Service(new RouteRequest("account/addtag", new RouteParams()
                .Set("id", id)));

            var result = await Post<GenericContainer<string>>(request);

            Reports.Call(typeof(AccountModel), nameof(AddTag), request, "Pridėti pomėgį");

            if (result?.User != null)
                Auth.SetUser(result.User);

            return result;
        }

        public static async Task<GenericContainer<string>> DeleteTag(long id)
        {
            var request = Router.Service(new RouteRequest("account/deletetag", new RouteParams()
                .Set("id", id)));

            var result = await Get<GenericContainer<string>>(request);

            Reports.Call(typeof(AccountModel), nameof(DeleteTag), request, "Pašalinti pomėgį");

            if (result?.User != null)
                Auth.SetUser(result.User);

            return result;
        }

        /// <summary>
        /// Issues a GET on the same route that SetCropPhotoSuggestion posts to. The HTTP verb is
        /// what separates reading the suggestions from choosing one. The payload arrives as a list
        /// of string dictionaries.
        /// </summary>
        public static async Task<GenericContainer<List<Dictionary<string, string>>>> CropPhotoSuggestions()
        {
            var request = Router.Service(new RouteRequest("account/cropphotosuggestions", null));

            var result = await Get<GenericContainer<List<Dictionary<string, string>>>>(request);

            Reports.Call(typeof(AccountModel), nameof(CropPhotoSuggestions), request, "Kirpimo pasiūlymai");

            if (result?.User != null)
                Auth.SetUser(result.User);

            return result;
        }

        /// <summary>
        /// Sends the chosen key as a route parameter by POST to the shared crop-suggestions route.
        /// </summary>
        public static async Task<GenericContainer<string>> SetCropPhotoSuggestion(string key)
        {
            var param = new RouteParams().Set("key", key);

            var request = Router.Service(new RouteRequest("account/cropphotosuggestions", param));

            var result = await Post<GenericContainer<string>>(request);

            Reports.Call(typeof(AccountModel), nameof(SetCropPhotoSuggestion), request, "Kirpimo pasiūlymo pasirinkimas");

            if (result?.User != null)
                Auth.SetUser(result.User);

            return result;
        }

        /// <summary>
        /// The explicit null check after the assert means this method returns null instead of
        /// posting, whatever Assert itself does. The stream is not disposed here, so the caller
        /// keeps ownership of it.
        /// </summary>
        public static async Task<GenericContainer<string>> UploadProfile(Stream stream, int? position = null, bool saveToUserGallery = true)
        {
            Reports.Assert(stream != null, typeof(AccountModel), nameof(UploadProfile), "stream == null");

            if (stream == null)
                return null;

            // position stays nullable and goes through Set as is. saveToUserGallery defaults to
            // true.
            var param = new RouteParams().Set("position", position).Set("saveToUserGallery", saveToUserGallery);

            var request = Router.Service(new RouteRequest("upload/profileupload", param));

            // The stream is posted under the part name "image". UploadProfileCropped uses the same
            // name.
            var result = await Post<GenericContainer<string>>(request, "image", stream);

            Reports.Call(typeof(AccountModel), nameof(UploadProfile), request, "Įkelti profilio nuotrauką (nekirptą)");

            if (result?.User != null)
                Auth.SetUser(result.User);

            return result;
        }

        /// <summary>
        /// Identical to UploadProfile except for the "profileuploadcropped" route and the logged
        /// name and description.
        /// </summary>
        public static async Task<GenericContainer<string>> UploadProfileCropped(Stream stream, int? position = null, bool saveToUserGallery = true)
        {
            Reports.Assert(stream != null, typeof(AccountModel), nameof(UploadProfileCropped), "stream == null");

            if (stream == null)
                return null;

            var param = new RouteParams().Set("position", position).Set("saveToUserGallery", saveToUserGallery);

            var request = Router.Service(new RouteRequest("upload/profileuploadcropped", param));

            var result = await Post<GenericContainer<string>>(request, "image", stream);

            Reports.Call(typeof(AccountModel), nameof(UploadProfileCropped), request, "Įkelti profilio nuotrauką");

            if (result?.User != null)
                Auth.SetUser(result.User);

            return result;
        }

        /// <summary>
        /// Takes a different path from the rest of the class: the URL is built with
        /// Router.FullVersion, Auth.Ident is passed explicitly as a parameter, and cache is forced
        /// to "false".
        /// </summary>
        public static async Task<string> DeleteProfilePhoto(int position)
        {
            const string KeyCache = "cache";
            const string ValueFalse = "false";

            var param = new RouteParams().Set("indeksas", position).Set("ident", Auth.Ident).Set(KeyCache, ValueFalse);

            var url = Router.FullVersion(new RouteRequest("darbai/mobile/trinti2.cfm", param));

            // Logs the built URL rather than a request object, and does so before the call is
            // sent, so the entry is written even when the GET fails.
            Reports.Call(typeof(AccountModel), nameof(DeleteProfilePhoto), url, "Ištrinti profilio nuotrauką");

            // Returns the raw body string without a GenericContainer, so no user refresh happens
            // here.
            return await Get<string>(url);
        }

        /// <summary>
        /// Passes null parameters, so the route alone tells the server what to do.
        /// </summary>
        public static async Task<GenericContainer<string>> SetDefaultPhoto()
        {
            var request = Router.Service(new RouteRequest("account/SetDefaultPhoto", null));

            var result = await Get<GenericContainer<string>>(request);

            Reports.Call(typeof(AccountModel), nameof(SetDefaultPhoto), request, "Uždėti pagrindinę nuotrauką");

            if (result?.User != null)
                Auth.SetUser(result.User);

            return result;
        }

        /// <summary>
        /// Makes no log entry and returns nothing. The only visible effect is a possible user
        /// refresh.
        /// </summary>
        public static async Task CloseVipSilverPopup()
        {
            var request = Router.Service(new RouteRequest("account/closevipsilverpopup", null));

            var result = await Get<GenericContainer<string>>(request);

            if (result?.User != null)
                Auth.SetUser(result.User);
        }

        /// <summary>
        /// Deserialized straight into DefaultSearchValues instead of a GenericContainer, so there
        /// is no user to refresh. The result may be null and is returned unchecked.
        /// </summary>
        public static async Task<DefaultSearchValues> DefaultSearchValues()
        {
            var request = Router.Service(new RouteRequest("account/defaultsearchvalues", null));

            var result = await Get<DefaultSearchValues>(request);

            return result;
        }

        /// <summary>
        /// Parses Data as an int and casts it to FriendshipStatus. Casting does not check the
        /// number, so "2" gives (FriendshipStatus)2 even when no member has that value. A null
        /// response, null Data or non-numeric text all return FriendshipStatus.None.
        /// </summary>
        public static async Task<FriendshipStatus> GetFriendshipStatus(long id)
        {
            var request = Router.Service(new RouteRequest("account/friendshipstatus", new RouteParams()
                .Set("id", id)));

            var result = await Post<GenericContainer<string>>(request);

            Reports.Call(typeof(AccountModel), nameof(AddTag), request, "Pridėti pomėgį");

            if (result == null)
                return FriendshipStatus.None;

            if (result.User != null)
                Auth.SetUser(result.User);

            if (int.TryParse(result.Data, out int credits))
                return (FriendshipStatus)credits;

            return FriendshipStatus.None;
        }
    }
}
