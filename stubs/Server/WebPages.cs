// The site's web pages that the app shows in its WebPage (and the guest redirect before them):
// each answers a plain HTML page whose title names its path; the site's pages are not rebuilt.
using System;
using System.Linq;
using System.Net;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Server
{
    public static partial class Program
    {
        /// <summary>
        /// The paths (and what lies under them) of the web pages the app opens; the menu's own web
        /// addresses are added from the seed.
        /// </summary>
        private static readonly string[] WebPagePaths =
        {
            "user/confirm", "user/continuewithoutactivation",
            "account/choosedetails", "christmas/index", "kaledos/narys", "usersettings/hideprofile",
            "verify/whatisphotoverification", "notifications/index", "fortuna/index", "fortuna/member",
            "membertests", "newsfeed/index", "newsfeed/top", "newsfeed/my", "newsfeed/feed", "newsfeed/create",
            "questiongameplus/index", "questiongameplus/filter", "questiongameplus/opened",
            "questiongameplus/closed", "questiongameplus/bothwants", "questiongameplus/youwant",
            "questiongameplus/help", "questiongame/index", "wouldlikegame/index", "beminegame/index",
            "perfectcouplegame/index", "quizgame/index", "game", "around/game", "members/unseengame",
            "facebook/token", "bramelin", "banners/index", "texts/termsofuse", "texts/privacy"
        };

        private static void _MapWebPages(WebApplication app, Store store)
        {
            app.MapGet("/account/redirect/guest/encoded", _RedirectGuestEncoded);

            var menu = store.Data.Navigation.Values.SelectMany(x => x).Select(x => x.Url?.Trim('/'));
            foreach (var path in WebPagePaths.Concat(menu).Where(x => !string.IsNullOrEmpty(x)).Distinct())
            {
                app.MapGet("/" + path, _WebPage);
                app.MapGet("/" + path + "/{**rest}", _WebPage);
            }
        }

        /// <summary>
        /// Signs the web view out and sends it on to the base64url-encoded address.
        /// </summary>
        private static IResult _RedirectGuestEncoded(HttpContext context)
        {
            var target = _RedirectTarget(context);
            if (target == null)
                return Results.BadRequest();

            context.Response.Cookies.Delete(KeyCookieId);
            context.Response.Cookies.Delete(KeyCookieIdent);
            return Results.Redirect(target);
        }

        private static IResult _WebPage(HttpContext context)
        {
            // An ad banner is empty: ad services are not served here.
            var name = WebUtility.HtmlEncode(context.Request.Path.Value?.Trim('/'));
            var body = name.StartsWith("banners/", StringComparison.Ordinal) ? string.Empty : $"<h1>{name}</h1>";
            return Results.Content($"<!DOCTYPE html>\n<html><head><title>{name}</title></head><body>{body}</body></html>\n", "text/html; charset=utf-8");
        }
    }
}
