/*
 * Turns deep-link strings into pages. RouterNavigation parses a URI with the "dr" scheme into a
 * lowercase controller (the host) and action (the path), keeps its query as RouteParams and stores
 * any AdsId found there in PropertyStorage. Type resolves the page type through the shared
 * RouterNavigationMap by trying "controller/action", then "controller/index", then the bare
 * controller. Page creates that page, passing the navigation object to its constructor when the
 * page has one and otherwise using a parameterless constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Extensions;
using Common.Helpers;
using Common.Pages;
using Common.Pages.Account;
using Common.Pages.Friendship;
using Common.Pages.Games;
using Common.Pages.Gallery;
using Common.Pages.Members;
using Common.Pages.MemberTests;
using Common.Pages.Messages;
using Common.Pages.Newsfeed;
using Common.Pages.Payments;
using Common.Pages.PhotoCompetition;
using Common.Pages.QuestionGame;
using Common.Pages.Stats;
using Common.Pages.UserSettings;
using Xamarin.Forms;
using Game = Common.Pages.Games.MainPage;

namespace Common.Models.Route
{
    public class RouterNavigation
    {
        public readonly string Action;

        public readonly string Controller;

        public readonly RouteParams Params;

        /// <summary>
        /// Any early return or exception leaves Controller, Action and Params null, which makes
        /// Type return null and Exists return false.
        /// </summary>
        public RouterNavigation(string input)
        {
            try
            {
                if (string.IsNullOrEmpty(input))
                {
                    return;
                }

                // A malformed string makes the Uri constructor throw; the exception is reported
                // together with the input and swallowed.
                var uri = new Uri(input);

                if (!"dr".Equals(uri.Scheme))
                {
                    return;
                }

                var host = uri.Host;

                if (string.IsNullOrEmpty(host))
                {
                    return;
                }

                Controller = host.ToLower();
                Action = uri.AbsolutePath.ToLower().TrimStart('/');
                
                Params = new RouteParams(uri.Query);

                if (Params == null)
                {
                    return;
                }

                var adsId = Params.AdsId();

                if (string.IsNullOrEmpty(adsId))
                {
                    return;
                }

                PropertyStorage.AdsId = adsId;
            }
            catch (Exception e)
            {
                Reports.Exception(e, input);
            }
        }

        public bool Exists()
        {
            return Type() != null;
        }

        public bool External()
        {
            if (Controller == null || Action == null)
            {
                return false;
            }

            // True only for the link with controller "app" and action "fullversion".
            return Controller.Equals(ExternalController) && Action.Equals(ExternalAction);
        }

        public Type Type()
        {
            if (Controller == null)
            {
                return null;
            }

            // An "index" action skips straight to the default key, because the first lookup would
            // be the same one.
            if (Action != null && !DefaultAction.Equals(Action))
            {
                var key = _Format(Controller, Action);

                if (NavigationMap.TryGetValue(key, out var type))
                {
                    return type;
                }
            }

            var defaultKey = _Format(Controller, DefaultAction);

            if (NavigationMap.TryGetValue(defaultKey, out var typeValue))
            {
                return typeValue;
            }

            return NavigationMap.TryGetValue(Controller, out var ccc) ? ccc : null;
        }

        public Page Page()
        {
            var pageType = Type();

            try
            {
                // First tries a constructor that takes this RouterNavigation; if creation fails,
                // the error is reported and the parameterless constructor is tried.
                var pageTypeInstance = (Page) Activator.CreateInstance(pageType, this);

                return pageTypeInstance;
            }
            catch (Exception e)
            {
                Reports.Exception(e, $"RouterNavigation.Page ({pageType.FullName})");

                return Page(pageType);
            }
        }

        public static Dictionary<string, string> Query(Uri uri)
        {
            if (uri == null || string.IsNullOrEmpty(uri.Query))
            {
                return null;
            }

            // Splits the query after its leading '?' on '&' and then '='; the key is the first
            // part and the value is the second or null. Example: "?a=1&b" gives a → "1" and b →
            // null; "c=d=e" gives c → "d".
            var bla = uri.Query.Substring(1).Split('&')
                .Select(q => q.Split('=')).SafeToDictionary(q => q.FirstOrDefault(),
                    q => q.Skip(1).FirstOrDefault());

            return bla;
        }

        public static Page Page(Type type)
        {
            try
            {
                // Returns null when creation fails, so callers must check for null.
                var pageInstance = (Page) Activator.CreateInstance(type);

                return pageInstance;
            }
            catch (Exception e)
            {
                Reports.Exception(e, $"RouterNavigation.Page ({type.FullName})");
                
                return null;
            }
        }

        public string Path()
        {
            // With an empty action this yields a trailing slash, e.g. "around/".
            return _Format(Controller, Action);
        }

        private static string _Format(string controller, string action)
        {
            return $"{controller}/{action}";
        }

        private const string DefaultAction = "index";

        private const string ExternalController = "app";
        private const string ExternalAction = "fullversion";

        private static readonly RouterNavigationMap NavigationMap = new RouterNavigationMap();
    }

    /// <summary>
    /// Maps lowercase route keys to page types; keys must stay lowercase because RouterNavigation
    /// lowercases the controller and action before lookup. Keys are either "controller/action" or a
    /// bare controller, and several keys may share one page type.
    /// </summary>
    public class RouterNavigationMap : Dictionary<string, Type>
    {
        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so a repeated route makes construction fail;
        /// the map is built in a static field initializer of RouterNavigation.
        /// </summary>
        public RouterNavigationMap()
        {
            Add("darkmode", typeof(DarkModePage));

            Add("members/all", typeof(Pages.Members.MainPage));
            Add("members/new", typeof(Pages.Members.NewestPage));
            Add("members/online", typeof(Pages.Members.MainPage));
            Add("members/popular", typeof(PopularPage));
            Add("members/unseen", typeof(UnseenTabbedPage));

            Add("around/index", typeof(AroundTabbedPage));
            
            Add("members/ident", typeof(IdentPage));

            Add("stats/index", typeof(Pages.Stats.MainPage));
            Add("account/interested", typeof(Pages.Account.AboutPage));

            Add("watchers/index2", typeof(WatchersPage));

            Add("voting/index2", typeof(Pages.Stats.MainPage));

            Add("gallery/top", typeof(Pages.Gallery.MainPage));
            Add("gallery/new", typeof(Pages.Gallery.MainPage));
            Add("gallery/requests", typeof(RequestPage));
            Add("gallery/openedrequests", typeof(RequestPage));

            Add("messages/open", typeof(Pages.Messages.MainPage));
            Add("newsfeed/my", typeof(Pages.Messages.MainPage));
            Add("messages/profile", typeof(Pages.Messages.ProfilePage));

            Add("friendship/online", typeof(Pages.Friendship.MainPage));
            Add("friendship/friends", typeof(Pages.Friendship.MainPage));
            Add("friendship/followed", typeof(Pages.Friendship.MainPage));
            Add("friendship/invites", typeof(InvitesPage));

            Add("comments/index", typeof(Pages.Stats.CommentsPage));

            Add("account/vipsettings", typeof(VipSettingsPage));
            
            Add("payments/vip", typeof(VipPage));
            Add("payments/vipgold", typeof(VipGoldPage));
            
            Add("payments/credits", typeof(CreditsPage));
            Add("vip/credits", typeof(CreditsPage));
            
            Add("games/index", typeof(Game));

            Add("photocompetition/index", typeof(Pages.PhotoCompetition.MainPage));
            Add("photocompetition/new", typeof(Pages.PhotoCompetition.MainPage));
            Add("photocompetition/old", typeof(Pages.PhotoCompetition.MainPage));

            Add("fortuna/index", typeof(Pages.Fortuna.MainPage));

            Add("questiongameplus/index", typeof(GamePage));
            Add("questiongame/index", typeof(QuestionGamePage));

            Add("questiongameplus/closed", typeof(CoveredListPage));

            Add("christmas/index", typeof(ChristmasPage));

            Add("subscriptions/index", typeof(Pages.Subscriptions.MainPage));

            Add("account/otherinfo", typeof(OtherInfoPage));

            Add("game/christmas", typeof(ChristmasGamePage));
            Add("game/valentine", typeof(ValentineGamePage));
            Add("game/helloween", typeof(HelloweenGamePage));
            Add("game/john", typeof(JohnGamePage));
            Add("game/easter", typeof(EasterGamePage));
            Add("game/uzgavenes", typeof(UzgavenesGamePage));
            Add("game/demesys", typeof(DemesysGamePage));
            Add("game/love", typeof(LoveGamePage));

            Add("quizgame/index", typeof(QuizGamePage));
            Add("wouldlikegame/index", typeof(WouldLikeGamePage));
            Add("beminegame/index", typeof(TaggingGamePage));
            Add("perfectcouplegame/index", typeof(PerfectCoupleGamePage));

            Add("newsfeed/index", typeof(Pages.Newsfeed.MainPage));
            Add("usersettings/index", typeof(Pages.UserSettings.MainPage));

            Add("notifications/index", typeof(NotificationsPage));

            Add("account/editdetails", typeof(EditDetailsPage));
            Add("account/choosedetails", typeof(ChooseDetailsPage));
            Add("account/index", typeof(Pages.Account.MainPage));

            Add("gallery/profilealbums", typeof(Pages.Gallery.MyPage));
            Add("gallery/facebook", typeof(FacebookImportPage));

            // Only the "mytest" action is mapped for membertests; other actions under this
            // controller, including index, resolve to null.
            Add("membertests/mytest", typeof(Pages.MemberTests.MainPage));
        }
    }
}
