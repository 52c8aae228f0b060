// The signed-out jobs: social sign-in (refused: the server issues no sign-in tokens), the e-mail
// check, and the site's registration, second-step and password-reminder forms. A form is a plain
// HTML page; its submit is a GET to the address in its action with the fields as the query, and
// a done form sends the web view on to the site's own address that the app catches
// (/user/registerdone, /user/remindpassworddone).
using System;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Server
{
    public static partial class Program
    {
        public const int StateActive = 1;
        public const int StateBasic = 3;
        public const int StateUnconfirmed = 6;

        /// <summary>
        /// The site's public address, where its pages send the web view when a form is done.
        /// </summary>
        public const string SiteUrl = "https://www.valdetec.lt";

        private static void _MapGuest(WebApplication app)
        {
            app.MapGet("/account/login/google", _SocialLogin);
            app.MapGet("/account/login/facebook", _SocialLogin);
            app.MapGet("/registration/checkemail", (HttpContext context) => _Container(context, null, _EmailError(_Query(context, "email"))));

            app.MapGet("/registration/continuefromapp", (HttpContext context) => _RegisterForm(context, null));
            app.MapGet("/registration/register", _Register);
            app.MapGet("/user/register2", (HttpContext context) => _Register2Form(context, null));
            app.MapGet("/registration/register2", _Register2);
            app.MapGet("/user/remindpassword", (HttpContext context) => _RemindForm(context, null));
            app.MapGet("/registration/remindpassword", _Remind);
        }

        /// <summary>
        /// A token of a sign-in service: none is issued here, so every one is refused.
        /// </summary>
        private static IResult _SocialLogin(HttpContext context)
        {
            return _Json(new { Code = 3, Description = "Prisijungimas nepavyko. Bandyk dar kartą.", Successful = false, Ident = (string)null, UserState = 0, Age = 0 });
        }

        /// <summary>
        /// Why the address can't be registered, or null when it can.
        /// </summary>
        private static string _EmailError(string email)
        {
            if (string.IsNullOrWhiteSpace(email) || !MailAddress.TryCreate(email.Trim(), out _))
                return "Neteisingas el. pašto adresas.";
            lock (_store.Gate)
            {
                return _store.FindByEmail(email) != null ? "Šis el. pašto adresas jau užregistruotas." : null;
            }
        }

        /// <summary>
        /// Why the name, sex and age can't be taken, or null.
        /// </summary>
        private static string _DetailsError(HttpContext context)
        {
            if (string.IsNullOrWhiteSpace(_Query(context, "name")))
                return "Įrašyk vardą.";
            if (!int.TryParse(_Query(context, "sex"), out var sex) || sex != 1 && sex != 2)
                return "Pasirink lytį.";
            if (!int.TryParse(_Query(context, "age"), out var age) || age < 18 || age > 99)
                return "Registruotis gali 18–99 metų asmenys.";
            return null;
        }

        private static void _SetDetails(HttpContext context, Member member)
        {
            member.Name = _Query(context, "name").Trim();
            member.Sex = int.Parse(_Query(context, "sex"));
            member.Age = int.Parse(_Query(context, "age"));
        }

        private static IResult _RegisterForm(HttpContext context, string error)
        {
            return _Form(context, error, "/registration/register", ("email", "hidden"), ("password", "password"), ("name", "text"), ("sex", "text"), ("age", "text"), ("Latitude", "text"), ("Longitude", "text"));
        }

        /// <summary>
        /// Creates the member from the form and sends the web view to /user/registerdone.
        /// </summary>
        private static IResult _Register(HttpContext context)
        {
            var email = _Query(context, "email")?.Trim();
            var password = _Query(context, "password") ?? string.Empty;
            var error = _EmailError(email) ?? (password.Length < 6 ? "Slaptažodis turi būti ne trumpesnis nei 6 simboliai." : null) ?? _DetailsError(context);
            if (error != null)
                return _RegisterForm(context, error);

            Member member;
            lock (_store.Gate)
            {
                if (_store.FindByEmail(email) != null)
                    return _RegisterForm(context, "Šis el. pašto adresas jau užregistruotas.");
                member = new Member
                {
                    Id = _store.Data.Members.Max(x => x.Id) + 1,
                    Email = email,
                    Password = password,
                    City = "Vilnius",
                    CityId = 1,
                    Online = true,
                    Vip = string.Empty,
                    Birthday = string.Empty,
                    Registered = DateTime.Now
                };
                _SetDetails(context, member);
                _store.Data.Members.Add(member);
            }

            return _RegisterDone(context, member, _store.StartSession(member));
        }

        private static IResult _RegisterDone(HttpContext context, Member member, string ident)
        {
            _SetIdentityCookies(context, member, ident);
            var email = _Base64Url(member.Email);
            return Results.Redirect($"{SiteUrl}/user/registerdone?userId={member.Id}&ident={WebUtility.UrlEncode(ident)}&email={email}&age={member.Age}");
        }

        private static IResult _Register2Form(HttpContext context, string error)
        {
            var member = _store.Identify(null, _Query(context, "ident"));
            if (member == null || member.State != StateBasic)
                error ??= "Registracija jau baigta arba nuoroda negalioja.";
            return _Form(context, error, "/registration/register2", ("ident", "hidden"), ("name", "text"), ("sex", "text"), ("age", "text"), ("Latitude", "text"), ("Longitude", "text"));
        }

        /// <summary>
        /// The Basic account's second step: its details, then it is Active and signed in.
        /// </summary>
        private static IResult _Register2(HttpContext context)
        {
            var ident = _Query(context, "ident");
            var member = _store.Identify(null, ident);
            var error = member == null || member.State != StateBasic ? "Registracija jau baigta arba nuoroda negalioja." : _DetailsError(context);
            if (error != null)
                return _Register2Form(context, error);

            lock (_store.Gate)
            {
                _SetDetails(context, member);
                member.State = StateActive;
            }

            return _RegisterDone(context, member, ident);
        }

        private static IResult _RemindForm(HttpContext context, string error)
        {
            return _Form(context, error, "/registration/remindpassword", ("email", "text"));
        }

        /// <summary>
        /// A reminder goes only to a registered address (nothing is mailed here); then
        /// /user/remindpassworddone.
        /// </summary>
        private static IResult _Remind(HttpContext context)
        {
            lock (_store.Gate)
            {
                if (_store.FindByEmail(_Query(context, "email")) == null)
                    return _RemindForm(context, "Tokiu el. pašto adresu niekas neužsiregistravęs.");
            }

            return Results.Redirect(SiteUrl + "/user/remindpassworddone");
        }

        /// <summary>
        /// A page with one form and its fields, filled from the query.
        /// </summary>
        private static IResult _Form(HttpContext context, string error, string action, params (string Name, string Type)[] fields)
        {
            // The title names the page and, after a refused submit, the error.
            var name = WebUtility.HtmlEncode(context.Request.Path.Value?.Trim('/') + (error == null ? string.Empty : ": " + error));
            var html = new StringBuilder($"<!DOCTYPE html>\n<html><head><title>{name}</title></head><body><h1>{name}</h1>\n");
            html.Append($"<form method=\"get\" action=\"{action}\">\n");
            foreach (var field in fields)
                html.Append($"<input id=\"{field.Name}\" name=\"{field.Name}\" type=\"{field.Type}\" value=\"{WebUtility.HtmlEncode(_Query(context, field.Name) ?? string.Empty)}\">\n");
            html.Append("<button type=\"submit\">Toliau</button>\n</form></body></html>\n");
            return Results.Content(html.ToString(), "text/html; charset=utf-8");
        }
    }
}
