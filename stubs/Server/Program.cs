// Stands in for the site's web servers (the JSON API, the auth host, the image host): the
// endpoints the app calls, on 127.0.0.1:5080 (--urls overrides), answering JSON in the shapes of
// the app's DataModels from the state in Store.cs, seeded from seed.json beside it (--seed
// overrides; --MinAppVersion marks older apps expired). Hosts are ignored and paths matched
// case-insensitively, so the app reaches it for every host through COMMON_SERVER_URL.
// Start: dotnet run --project stubs/Server
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Server
{
    public static partial class Program
    {
        public const string DefaultUrl = "http://127.0.0.1:5080";
        public const string KeyCookieId = "CI";
        public const string KeyCookieIdent = "IDENT";
        /// <summary>
        /// The path of the menu's NavigationItem.
        /// </summary>
        public const string NavigationPath = "/navigation/index";
        /// <summary>
        /// Members a page of a member list: few, so the seeded lists have a next page.
        /// </summary>
        public const int MemberPageSize = 6;

        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
        {
            PropertyNamingPolicy = null,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        /// <summary>
        /// The state of the server answering the current request (tests may run several).
        /// </summary>
        private static readonly AsyncLocal<Store> Current = new AsyncLocal<Store>();

        private static Store _store => Current.Value;

        /// <summary>
        /// The scheme and host the current request came to: the server's own address.
        /// </summary>
        private static readonly AsyncLocal<string> Origin = new AsyncLocal<string>();

        public static void Main(string[] args)
        {
            Build(args).Run();
        }

        /// <summary>
        /// The server, not yet started; tests may start it on a free port with --urls.
        /// </summary>
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            if (string.IsNullOrEmpty(builder.Configuration["urls"]))
                builder.WebHost.UseUrls(DefaultUrl);

            builder.Logging.SetMinimumLevel(LogLevel.Warning);

            var seed = builder.Configuration["seed"] ?? Path.Combine(AppContext.BaseDirectory, "seed.json");
            var store = new Store(seed);
            if (builder.Configuration["MinAppVersion"] != null)
                store.MinAppVersion = builder.Configuration["MinAppVersion"];

            // Tests reach the state through the server's services.
            builder.Services.AddSingleton(store);

            var app = builder.Build();
            app.Use(async (context, next) =>
            {
                Current.Value = store;
                Origin.Value = context.Request.Scheme + "://" + context.Request.Host;
                // "//account/login" and "/account/login" alike.
                context.Request.Path = new PathString("/" + context.Request.Path.Value?.TrimStart('/'));
                await next();
            });
            app.UseRouting();

            // ---- Auth host ----
            app.MapGet("/account/login", _Login);
            app.MapGet("/account/redirect/encoded", _RedirectEncoded);

            // ---- Service host ----
            app.MapGet("/account/logout", _Logout);
            app.MapGet("/account/setlocale", _SetLocale);
            app.MapGet("/account/isvip", _IsVip);
            app.MapGet("/account/index", _Account);
            app.MapGet("/account/setinvisiblebrowse", (HttpContext context) => _VipSetting(context, (me, value) => me.InvisibleBrowse = value));
            app.MapGet("/account/setinvisibleonlinestatus", (HttpContext context) => _VipSetting(context, (me, value) => me.InvisibleOnlineStatus = value));
            app.MapGet("/installation/token", _InstallationToken);
            app.MapGet("/installation/badges", _Badges);
            app.MapGet(NavigationPath, _Navigation);

            app.MapGet("/members/all", (HttpContext context) => _MemberList(context, (me, all) => all.OrderByDescending(x => x.ShownOnline).ThenBy(x => x.Id)));
            app.MapGet("/members/online", (HttpContext context) => _MemberList(context, (me, all) => all.Where(x => x.ShownOnline)));
            app.MapGet("/members/onlineonly", (HttpContext context) => _MemberList(context, (me, all) => all.Where(x => x.ShownOnline)));
            app.MapGet("/members/unseen", (HttpContext context) => _MemberList(context, (me, all) => all.Where(x => !me.Seen.Contains(x.Id)).OrderByDescending(x => x.Registered)));
            app.MapGet("/members/new", (HttpContext context) => _MemberList(context, (me, all) => all.OrderByDescending(x => x.Registered)));
            app.MapGet("/members/popular", (HttpContext context) => _MemberList(context, (me, all) => all.OrderByDescending(x => _store.Data.Visits.Count(v => v.To == x.Id)).ThenBy(x => x.Id), true));
            app.MapGet("/members/birthday", (HttpContext context) => _MemberList(context, (me, all) => all.Where(x => x.Birthday == DateTime.Now.ToString("MM-dd"))));
            app.MapGet("/around/index", (HttpContext context) => _MemberList(context, (me, all) => _Around(context, me, all)));
            app.MapGet("/members/markmembersasseen", _MarkMembersAsSeen);

            app.MapGet("/watchers/index2", (HttpContext context) => _ActivityList(context, _store.Data.Visits, true));
            app.MapGet("/voting/index2", (HttpContext context) => _ActivityList(context, _store.Data.Votes, false));
            app.MapGet("/comments/index", (HttpContext context) => _ActivityList(context, _store.Data.Comments, false));

            app.MapGet("/statelessinstallation/questiongameversion", () => _Json("2"));
            app.MapGet("/questiongameplus/mainv2", _QuestionGameMain);

            _MapWebPages(app, store);
            _MapGuest(app);
            _MapProfilePhotos(app);
            _MapLive(app);
            _MapGames(app);
            _MapSubscriptions(app);
            _MapFriendship(app);
            _MapFilters(app);
            _MapProfile(app);
            _MapMessages(app);
            _MapTranslate(app);
            _MapAccount(app);
            _MapGalleries(app);
            _MapNewsfeed(app);
            _MapUserSettings(app);
            _MapPayments(app);
            _MapChats(app);
            _MapGifts(app);
            _MapThreadCards(app);
            _MapVoice(app);
            app.MapGet("/rateapp/logpositivefeedback", (HttpContext context) => _RateApp(context, null));
            app.MapGet("/rateapp/lognegativefeedback", (HttpContext context) => _RateApp(context, _Query(context, "message") ?? string.Empty));

            // ---- Image host ----
            app.MapGet("/{**path}", _Image);

            return app;
        }

        #region === Auth ===

        private static IResult _Login(HttpContext context)
        {
            var email = _Query(context, "email");
            var password = _Query(context, "password");

            if (string.IsNullOrWhiteSpace(email) || string.IsNullOrEmpty(password))
                return _Json(new { Code = 1, Description = "Užpildyk visus prisijungimo laukelius!", Successful = false, Ident = (string)null, UserState = 0, Age = 0 });

            var member = _store.FindByEmail(email);
            if (member == null || member.Password != password)
                return _Json(new { Code = 2, Description = "Neteisingi prisijungimo duomenys!", Successful = false, Ident = (string)null, UserState = 0, Age = 0 });

            // Unconfirmed: no session until the e-mail is confirmed. Basic: a session for the
            // registration's second step (user/register2?ident), not yet the app's.
            if (member.State == StateUnconfirmed)
                return _Json(new { Code = 0, Description = string.Empty, Successful = true, Ident = (string)null, UserState = member.State, Age = member.Age });
            var ident = _store.StartSession(member);
            if (member.State == StateBasic)
                return _Json(new { Code = 0, Description = string.Empty, Successful = true, Ident = ident, UserState = member.State, Age = member.Age });
            lock (_store.Gate)
            {
                member.Locale = _Query(context, "locale") ?? string.Empty;
            }
            _SetIdentityCookies(context, member, ident);

            return _Json(new { Code = 0, Description = string.Empty, Successful = true, Ident = ident, UserState = member.State, Age = member.Age });
        }

        /// <summary>
        /// Signs the web view in with the ident and sends it on to the base64url-encoded address; an
        /// unknown ident goes to the service host's root, where the app signs out.
        /// </summary>
        private static IResult _RedirectEncoded(HttpContext context)
        {
            var ident = _Query(context, "ident");
            var member = _store.Identify(null, ident);
            if (member == null)
                return Results.Redirect(context.Request.Scheme + "://" + context.Request.Host + "/");

            var target = _RedirectTarget(context);
            if (target == null)
                return Results.BadRequest();

            _SetIdentityCookies(context, member, ident);
            return Results.Redirect(target);
        }

        /// <summary>
        /// The absolute address in the base64url-encoded "url" parameter, or null.
        /// </summary>
        private static string _RedirectTarget(HttpContext context)
        {
            string target;
            try
            {
                var url = (_Query(context, "url") ?? string.Empty).Replace('-', '+').Replace('_', '/');
                target = Encoding.UTF8.GetString(Convert.FromBase64String(url.PadRight(url.Length + (4 - url.Length % 4) % 4, '=')));
            }
            catch (FormatException)
            {
                return null;
            }

            return Uri.TryCreate(target, UriKind.Absolute, out _) ? target : null;
        }

        private static IResult _Logout(HttpContext context)
        {
            var ident = context.Request.Cookies[KeyCookieIdent];
            if (_User(context) != null)
                _store.EndSession(ident);

            context.Response.Cookies.Delete(KeyCookieId);
            context.Response.Cookies.Delete(KeyCookieIdent);

            return _Json(new { Code = 0, Description = string.Empty, Successful = true, Ident = (string)null, UserState = 0, Age = 0 });
        }

        private static void _SetIdentityCookies(HttpContext context, Member member, string ident)
        {
            var options = new CookieOptions { Path = "/", Expires = DateTimeOffset.Now.AddYears(1), HttpOnly = true };
            context.Response.Cookies.Append(KeyCookieId, member.Id.ToString(), options);
            context.Response.Cookies.Append(KeyCookieIdent, ident, options);
        }

        /// <summary>
        /// The member the CI and IDENT cookies name, or null; the call keeps the member online.
        /// </summary>
        private static Member _User(HttpContext context)
        {
            var me = _store.Identify(context.Request.Cookies[KeyCookieId] ?? string.Empty, context.Request.Cookies[KeyCookieIdent]);
            if (me != null)
                me.LastCall = DateTime.Now;
            return me;
        }

        #endregion

        #region === Account and installation ===

        private static IResult _SetLocale(HttpContext context)
        {
            var me = _User(context);
            if (me != null)
            {
                lock (_store.Gate)
                {
                    me.Locale = _Query(context, "locale") ?? string.Empty;
                }
            }

            return _Container(context, me, string.Empty);
        }

        /// <summary>
        /// The signed-in member's own profile (MemberItem): photos by position from 1, the album
        /// photos, place and state; ProfileCompletionStatus 2 (details missing) when incomplete.
        /// </summary>
        private static IResult _Account(HttpContext context)
        {
            var me = _User(context);
            if (me == null)
                return _Container(context, null, null);

            object item;
            lock (_store.Gate)
            {
                item = _MemberItem(me);
            }

            return _Container(context, me, item);
        }

        /// <summary>
        /// MemberItem: a member's profile, one's own or another's; with the viewer, what is
        /// between the two (see _Between).
        /// </summary>
        private static object _MemberItem(Member member, Member viewer = null, HttpContext context = null)
        {
            var distance = context != null && viewer != null && viewer.Id != member.Id ? _Distance(context, viewer, member) : null;
            var between = _Between(viewer ?? member, member);
            return _WithAccount(member, new
            {
                member.Id,
                member.Name,
                member.Age,
                member.Sex,
                member.Photo,
                Photos = member.Photos.Select((photo, i) => new { Position = i + 1, Photo = photo }).ToDictionary(x => x.Position.ToString(), x => x.Photo),
                GalleryPhotos = _store.Data.Albums.Where(x => x.Owner == member.Id && _Type(viewer ?? member, x) == TypeAllowed).SelectMany(x => _PhotosOf(x).Select(p => _PhotoItem(p, x, viewer ?? member))).ToList(),
                GalleryAlbums = _store.Data.Albums.Where(x => x.Owner == member.Id).Select(x => _AlbumItem(x, viewer ?? member)).ToList(),
                // Others don't see the gifts of a member who chose "Nerodyti".
                Gifts = viewer != null && viewer.Id != member.Id && member.GiftSetting == 2 ? new List<object>() : _GiftsOf(member),
                Tags = _TagItems(member, null),
                LocationCityId = member.CityId,
                LocationCity = member.City,
                LocationRegionId = _City(member.CityId)?.RegionId,
                LocationRegion = _City(member.CityId)?.Region,
                LocationCountryId = CountryId,
                LocationCountry = Country,
                DistanceToCurrentUser = distance > 0 ? $"{Math.Ceiling(distance.Value)} km" : null,
                Status = member.ShownOnline ? 1 : 0,
                StatusText = member.ShownOnline ? (member.Sex == 1 ? "Prisijungusi" : "Prisijungęs") : string.Empty,
                member.Birthday,
                Registered = member.Registered.ToString("yyyy-MM-dd"),
                TotalPhotos = member.Photos.Count,
                TotalFriends = _FriendsOf(member).Count(),
                TotalNewsfeed = _store.Data.NewsfeedEntries.Count(x => x.From == member.Id),
                between.IsFriend,
                between.IsFollowed,
                between.IsBlocked,
                between.IsInvited,
                between.HasEverAnswered,
                between.HasCommunicatedBefore,
                between.IsQuestionGameVoted,
                between.IsQuestionGameVotedForMe,
                between.RateConversationButton,
                between.Epithet,
                IsVipDiamond = member.Vip == "diamond",
                IsVipGold = member.Vip == "gold",
                IsVipSilver = member.Vip == "silver",
                ProfileCompletionStatus = member.ProfileComplete ? 0 : 2,
                member.HasQuiz,
                IsChristmasTreeButtonVisible = _store.Data.ChristmasSeason
            });
        }

        /// <summary>
        /// The member answered the rate-app request: not asked again; a negative answer's text
        /// (empty when the page only opened) is kept.
        /// </summary>
        private static IResult _RateApp(HttpContext context, string negative)
        {
            var me = _User(context);
            if (me == null)
                return _Container(context, null, null);

            lock (_store.Gate)
            {
                me.RateApp = false;
                if (!string.IsNullOrEmpty(negative))
                    _store.Feedback.Add((me.Id, negative));
            }

            return _Container(context, me, null);
        }

        private static IResult _IsVip(HttpContext context)
        {
            var me = _User(context);
            return _Container(context, me, me == null ? null : me.IsVip ? "true" : "false");
        }

        /// <summary>
        /// A VIP setting from the menu footer (value=True/False); VIP members only.
        /// </summary>
        private static IResult _VipSetting(HttpContext context, Action<Member, bool> set)
        {
            var me = _User(context);
            if (me == null)
                return _Container(context, null, null);

            if (!me.IsVip)
                return _Container(context, me, "Ši funkcija skirta tik VIP nariams.");

            lock (_store.Gate)
            {
                set(me, _IsTrue(_Query(context, "value")));
            }

            return _Container(context, me, string.Empty);
        }

        /// <summary>
        /// Keeps the device's push token (_token) for the signed-in member.
        /// </summary>
        private static IResult _InstallationToken(HttpContext context)
        {
            var me = _User(context);
            if (me == null)
                return Results.Unauthorized();

            lock (_store.Gate)
            {
                me.PushToken = _Query(context, "_token");
            }

            return _Json(string.Empty);
        }

        /// <summary>
        /// Every BadgeType (1..25) once, counted from the state.
        /// </summary>
        private static IResult _Badges(HttpContext context)
        {
            var me = _User(context);
            if (me == null)
                return Results.Unauthorized();

            var counts = new Dictionary<int, int>();
            lock (_store.Gate)
            {
                var data = _store.Data;
                var visits = data.Visits.Count(x => x.To == me.Id && x.New);
                var votes = data.Votes.Count(x => x.To == me.Id && x.New && _StatCounted(me, x, false));
                var comments = data.Comments.Count(x => x.To == me.Id && x.New && _StatCounted(me, x, true));
                var myGameVotes = data.GameVotes.Where(x => x.From == me.Id).Select(x => x.To).ToHashSet();
                var covered = data.GameVotes.Where(x => x.To == me.Id && !myGameVotes.Contains(x.From)).ToList();
                var threads = _FilteredThreads(context, me, null);

                counts[1] = threads.Count(x => x.Unread > 0);                            // Messages
                counts[2] = visits + votes + comments;                                    // Stats
                counts[5] = comments;                                                     // Comments
                counts[7] = _ContactsOnline(me).Count();                                  // FriendshipOnline
                counts[9] = covered.Count;                                                // QuestionGame
                counts[17] = visits;                                                      // Watchers
                counts[18] = votes;                                                       // ProfileVotes
                counts[19] = covered.Count(x => x.New);                                   // QuestionGameNew
                counts[20] = _Others(me).Count(x => !me.Seen.Contains(x.Id));             // UnseenMembers
                counts[21] = data.GameVotes.Count(x => x.To == me.Id && myGameVotes.Contains(x.From)); // QuestionGameMutual
                counts[22] = threads.Count(x => !x.IsRequest && x.Unread > 0);            // UnreadMessageChats
                counts[23] = threads.Count(x => x.IsRequest && x.Unread > 0);             // UnreadMessageRequests
                counts[24] = _Others(me).Count(x => x.ShownOnline);                       // OnlineMembers
                counts[25] = threads.Count(x => x.IsRequest);                             // MessageRequests
            }

            var list = Enumerable.Range(1, 25).Where(type => _InScope(context, type)).Select(type =>
            {
                counts.TryGetValue(type, out var count);
                // NotificationType 1: Red, 0: None.
                return new { Type = type, NotificationType = count > 0 ? 1 : 0, Value = count.ToString(), IntValue = count };
            });

            return _Json(list);
        }

        /// <summary>
        /// The menu: the signed-in member and the seeded sections, titled in the member's locale.
        /// </summary>
        private static IResult _Navigation(HttpContext context)
        {
            var me = _User(context);
            if (me == null)
                return _Json(new { User = (object)null });

            var english = me.Locale == "eng";
            var navigation = _store.Data.Navigation.ToDictionary(
                x => x.Key,
                x => x.Value.Select(item => new
                {
                    Title = english && !string.IsNullOrEmpty(item.TitleEng) ? item.TitleEng : item.Title,
                    item.Icon,
                    item.IconId,
                    item.Url,
                    item.UrlApp,
                    item.BadgeType,
                    item.BackButtonVisible,
                    item.Featured
                }).ToList());

            return _Json(new
            {
                HideByVersion = false,
                Debug = false,
                WebTracking = false,
                Version = new { },
                Updatable = false,
                Store = string.Empty,
                User = _UserItem(context, me),
                Navigation = navigation,
                me.InvisibleBrowse,
                me.InvisibleOnlineStatus
            });
        }

        #endregion

        #region === Members and stats ===

        /// <summary>
        /// A page of the members the selection gives; a VIP-only list is hidden from the others.
        /// </summary>
        private static IResult _MemberList(HttpContext context, Func<Member, IEnumerable<Member>, IEnumerable<Member>> select, bool vipOnly = false)
        {
            var me = _User(context);
            if (me == null)
                return _Container(context, null, null);

            List<Member> members;
            List<object> items;
            lock (_store.Gate)
            {
                members = select(me, _Filter(context, _Others(me))).ToList();
                items = members.Select(x => _ListItem(x, null, me)).ToList();
            }

            var page = _Page(context, items, MemberPageSize);
            _SubscriptionNotice(context, me, page);
            page["TotalOnline"] = members.Count(x => x.ShownOnline);
            page["IsHidden"] = vipOnly && !me.IsVip;
            page["SearchParams"] = _SearchParams(context);

            return _Container(context, me, page);
        }

        private static IResult _MarkMembersAsSeen(HttpContext context)
        {
            var me = _User(context);
            if (me != null)
            {
                lock (_store.Gate)
                {
                    foreach (var id in (_Query(context, "ids") ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries))
                    {
                        if (int.TryParse(id, out var value))
                            me.Seen.Add(value);
                    }
                }
            }

            return _Container(context, me, string.Empty);
        }

        /// <summary>
        /// What others did to the signed-in member, newest first; a visitor counts once. Listing
        /// them marks them seen. Parent: the number of listed members.
        /// </summary>
        private static IResult _ActivityList(HttpContext context, List<Activity> source, bool distinct)
        {
            var me = _User(context);
            if (me == null)
                return _Container(context, null, null);

            List<object> items;
            lock (_store.Gate)
            {
                var activities = source.Where(x => x.To == me.Id && _store.Find(x.From) != null).OrderByDescending(x => x.Date).ToList();
                if (distinct)
                    activities = activities.GroupBy(x => x.From).Select(x => x.First()).ToList();

                items = activities.Select(x => _ListItem(_store.Find(x.From), x, me)).ToList();
                foreach (var activity in source.Where(x => x.To == me.Id))
                {
                    activity.New = false;
                }
            }

            var page = _Page(context, items, 24);
            page["IsSubscribed"] = false;
            page["TotalOnline"] = null;
            page["IsHidden"] = false;

            return _Container(context, me, page, items.Count.ToString());
        }

        /// <summary>
        /// The seeded cities' coordinates, by city id.
        /// </summary>
        private static readonly Dictionary<int, (double Lat, double Lng)> CityCoordinates = new Dictionary<int, (double, double)>
        {
            [1] = (54.6872, 25.2797), [2] = (54.8985, 23.9036), [3] = (55.7033, 21.1443),
            [4] = (55.7348, 24.3575), [5] = (54.6379, 24.9347), [6] = (55.2883, 23.9740)
        };

        /// <summary>
        /// The phone's location: the _lat and _lng every request carries, if it has one.
        /// </summary>
        private static (double Lat, double Lng)? _Location(HttpContext context)
        {
            var culture = System.Globalization.CultureInfo.InvariantCulture;
            if (!double.TryParse(_Query(context, "_lat"), System.Globalization.NumberStyles.Float, culture, out var lat) ||
                !double.TryParse(_Query(context, "_lng"), System.Globalization.NumberStyles.Float, culture, out var lng))
                return null;
            return (lat, lng);
        }

        /// <summary>
        /// The distance in km to a member's city from the phone's location, or without one from
        /// the viewer's own city; null when a city has no coordinates.
        /// </summary>
        private static double? _Distance(HttpContext context, Member me, Member member)
        {
            var from = _Location(context);
            if (from == null && CityCoordinates.TryGetValue(me.CityId, out var own))
                from = own;
            if (from is not { } start || !CityCoordinates.TryGetValue(member.CityId, out var city))
                return null;
            // Haversine.
            double Rad(double degrees) => degrees * Math.PI / 180;
            var a = Math.Pow(Math.Sin(Rad(city.Lat - start.Lat) / 2), 2) + Math.Cos(Rad(start.Lat)) * Math.Cos(Rad(city.Lat)) * Math.Pow(Math.Sin(Rad(city.Lng - start.Lng) / 2), 2);
            return 2 * 6371 * Math.Asin(Math.Sqrt(a));
        }

        /// <summary>
        /// Members nearest first from the phone's location (the _lat and _lng every request
        /// carries); without one, those in the member's city.
        /// </summary>
        private static IEnumerable<Member> _Around(HttpContext context, Member me, IEnumerable<Member> all)
        {
            if (_Location(context) == null)
                return all.Where(x => x.CityId == me.CityId);
            return all.OrderBy(x => _Distance(context, me, x) ?? double.MaxValue).ThenBy(x => x.Id);
        }

        private static IEnumerable<Member> _Others(Member me)
        {
            return _store.Data.Members.Where(x => x.Id != me.Id && x.State == StateActive && !x.IsAdmin);
        }

        /// <summary>
        /// The member search filter: lytis (sex), amzius/amzius2 (age, unless ignoreAge), vietove
        /// (city id), prisijunge (online), nuotrauka (with a photo), vardas (name), pomegis (a tag's
        /// id), pomegis2 (a tag's name or part of it), and the detailed groups' keys (repeated: the
        /// member's value is one of them).
        /// </summary>
        private static IEnumerable<Member> _Filter(HttpContext context, IEnumerable<Member> members)
        {
            var ignoreAge = _IsTrue(_Query(context, "ignoreAge"));
            if (int.TryParse(_Query(context, "lytis"), out var sex) && sex > 0)
                members = members.Where(x => x.Sex == sex);
            if (!ignoreAge && int.TryParse(_Query(context, "amzius"), out var ageFrom) && ageFrom > 0)
                members = members.Where(x => x.Age >= ageFrom);
            if (!ignoreAge && int.TryParse(_Query(context, "amzius2"), out var ageTo) && ageTo > 0)
                members = members.Where(x => x.Age <= ageTo);
            if (int.TryParse(_Query(context, "vietove"), out var city) && city > 0)
                members = members.Where(x => x.CityId == city);
            if (_IsTrue(_Query(context, "prisijunge")))
                members = members.Where(x => x.ShownOnline);
            if (_IsTrue(_Query(context, "nuotrauka")))
                members = members.Where(x => x.Photos.Count > 0);
            if (int.TryParse(_Query(context, "pomegis"), out var tag) && tag > 0)
                members = members.Where(x => x.Tags.Contains(tag));

            var name = _Query(context, "vardas");
            if (!string.IsNullOrWhiteSpace(name))
                members = members.Where(x => x.Name.Contains(name.Trim(), StringComparison.CurrentCultureIgnoreCase));

            var tagName = _Query(context, "pomegis2");
            if (!string.IsNullOrWhiteSpace(tagName))
            {
                var tags = _store.Data.Tags.Where(x => _Matches(x.Name, tagName)).Select(x => x.Id).ToList();
                members = members.Where(x => x.Tags.Any(tags.Contains));
            }

            foreach (var property in _store.Data.FilterProperties)
            {
                var chosen = _Chosen(context, property).ToList();
                if (chosen.Count > 0)
                    members = members.Where(x => x.Properties.TryGetValue(property.Group, out var value) && chosen.Contains(value));
            }

            return members;
        }

        /// <summary>
        /// The filter's keys sent, as a query string (the list's filter chip).
        /// </summary>
        private static string _SearchParams(HttpContext context)
        {
            var keys = new[] { "lytis", "amzius", "amzius2", "vietove", "vietovep", "prisijunge", "nuotrauka", "vardas", "pomegis2" }.Concat(_store.Data.FilterProperties.Select(x => x.Key));
            var parts = keys.SelectMany(key => context.Request.Query[key].Where(x => !string.IsNullOrEmpty(x)).Select(x => key + "=" + Uri.EscapeDataString(x)));
            return string.Join("&", parts);
        }

        #endregion

        #region === Question game ===

        /// <summary>
        /// Cards: members of the other sex in the age range (ageFrom/ageTo, else the member's saved
        /// range) whom the member has not voted for yet; AroundMe keeps those of the same city. A
        /// userId puts that member first.
        /// </summary>
        private static IResult _QuestionGameMain(HttpContext context)
        {
            var me = _User(context);
            if (me == null)
                return Results.Unauthorized();

            int.TryParse(_Query(context, "ageFrom"), out var ageFrom);
            int.TryParse(_Query(context, "ageTo"), out var ageTo);
            int.TryParse(_Query(context, "userId"), out var userId);
            var aroundMe = string.Equals(_Query(context, "requestType"), "AroundMe", StringComparison.OrdinalIgnoreCase);

            List<Member> cards;
            List<Member> newVoters;
            lock (_store.Gate)
            {
                if (ageFrom > 0 && ageTo >= ageFrom)
                {
                    me.GameAgeFrom = ageFrom;
                    me.GameAgeTo = ageTo;
                }
                else if (me.GameAgeFrom == 0)
                {
                    me.GameAgeFrom = Math.Max(18, me.Age - 15);
                    me.GameAgeTo = Math.Min(70, me.Age + 15);
                }

                var voted = _store.Data.GameVotes.Where(x => x.From == me.Id).Select(x => x.To).Concat(me.GameSkipped).ToHashSet();
                // New cards: members who voted for this one, not voted for back and not seen yet.
                newVoters = _store.Data.GameVotes.Where(x => x.To == me.Id && x.New && !voted.Contains(x.From))
                    .OrderByDescending(x => x.Date).Select(x => _store.Find(x.From)).Where(x => x != null).ToList();
                cards = _Others(me)
                    .Where(x => x.Sex != me.Sex && x.Adult && x.Age >= me.GameAgeFrom && x.Age <= me.GameAgeTo && !voted.Contains(x.Id))
                    .Where(x => !aroundMe || x.CityId == me.CityId)
                    .ToList();

                var asked = _store.Find(userId);
                if (asked != null && asked.Id != me.Id)
                    cards = new[] { asked }.Concat(cards.Where(x => x.Id != asked.Id)).ToList();
            }

            return _Json(new
            {
                CurrentAgeRange = new { From = me.GameAgeFrom, To = me.GameAgeTo },
                AgeRangeLimits = new { From = 18, To = 70 },
                Users = cards.Take(10).Select(x => new
                {
                    x.Id,
                    x.Photo,
                    x.Name,
                    x.Age,
                    x.City,
                    // In metres; 0 where a city has no coordinates.
                    Distance = (int)Math.Round((_Distance(context, me, x) ?? 0) * 1000),
                    Photos = _Photos(x),
                    PhotoVerified = false
                }),
                // The first card's member already voted yes for this one.
                GoingToBeMutual = cards.Count > 0 && _store.Data.GameVotes.Any(x => x.From == cards[0].Id && x.To == me.Id),
                GotDailyFreePoint = false,
                HasNewCards = newVoters.Count > 0,
                IsInterestedInDating = true,
                HasPhotoWithFace = me.Photos.Count > 0,
                FreePointsDisabled = true,
                VotesUntilFreePoint = 0,
                GotFreePoint = false,
                TopVotes = newVoters.Select(x => new KeyValuePair<string, string>(x.Photo, x.Name)).ToList()
            });
        }

        #endregion

        #region === Images ===

        /// <summary>
        /// Media paths: [/{profile|crop|preview|blur}/{w}x{h} | /blur/{r}/{s}/{w}x{h}] then
        /// /nuotraukos/dideles[2]/{xx}/{name} (a member's photo), /galerija/{a}/{b}/{c}/{name} (an
        /// album photo) or /images/app/... (the app's static images); /media/... names a seeded GIF
        /// by its Giphy id (a blank PNG of its size). A photo a member uploaded is drawn at that
        /// size (unsized: as sent), the others are a blank PNG of that size (unsized: 200x200; an
        /// album photo's full-HD "fhd_" version 1080x1620).
        /// </summary>
        private static IResult _Image(HttpContext context, string path)
        {
            var segments = (path ?? string.Empty).Split('/', StringSplitOptions.RemoveEmptyEntries).ToList();
            int width = 200, height = 200;
            var blur = segments.Count > 1 && segments[0].Equals("blur", StringComparison.OrdinalIgnoreCase);
            // /blur/{r}/{s}/{w}x{h}, or /blur/{w}x{h} blurred by 10.
            var sized = blur && segments[1].Contains('x');
            var sigma = !blur ? 0 : !sized && float.TryParse(segments.ElementAtOrDefault(2), out var value) ? value : 10;

            var skip = blur && !sized ? 3
                : segments.Count > 0 && new[] { "profile", "crop", "preview", "blur" }.Contains(segments[0], StringComparer.OrdinalIgnoreCase) ? 1
                : 0;
            if (skip > 0)
            {
                if (segments.Count <= skip)
                    return _NotFound(context);

                var size = segments[skip].Split('x', 'X');
                if (size.Length != 2 || !int.TryParse(size[0], out width) || !int.TryParse(size[1], out height))
                    return _NotFound(context);

                segments = segments.Skip(skip + 1).ToList();
            }

            if (segments.Count == 4 && segments[0].Equals("nuotraukos", StringComparison.OrdinalIgnoreCase)
                || segments.Count == 5 && segments[0].Equals("galerija", StringComparison.OrdinalIgnoreCase))
            {
                // A gallery photo's name may carry a size prefix before the stored name.
                var name = Path.GetFileNameWithoutExtension(segments[segments.Count - 1]);
                var kept = _KeptPhoto(name);
                if (kept != null)
                {
                    kept = _Fitted(kept, skip > 0 ? width : 0, skip > 0 ? height : 0, sigma);
                    return Results.Bytes(kept, kept[0] == 0x89 ? "image/png" : "image/jpeg");
                }
                if (!_store.Data.Members.Any(x => x.Photos.Any(photo => name.EndsWith(photo, StringComparison.Ordinal))) && !_IsAlbumPhoto(name))
                    return _NotFound(context);
                if (skip == 0 && name.StartsWith("fhd_", StringComparison.Ordinal))
                    (width, height) = (1080, 1620);
            }
            else if (segments.Count > 1 && segments[0].Equals("media", StringComparison.OrdinalIgnoreCase))
            {
                var gif = _store.Data.Gifs.FirstOrDefault(x => path.Contains(x.Id, StringComparison.Ordinal));
                if (gif == null)
                    return _NotFound(context);
                (width, height) = (gif.Width, gif.Height);
            }
            else if (!(segments.Count > 2 && segments[0].Equals("images", StringComparison.OrdinalIgnoreCase) && segments[1].Equals("app", StringComparison.OrdinalIgnoreCase)))
            {
                return _NotFound(context);
            }

            return Results.Bytes(Placeholder.Png(width, height), "image/png");
        }

        private static IResult _NotFound(HttpContext context)
        {
            Console.Error.WriteLine($"404 {context.Request.Method} {context.Request.Path}");
            return Results.NotFound();
        }

        #endregion

        #region === Shapes ===

        /// <summary>
        /// GenericContainer: User (null when nobody is signed in: the app then signs out), Data,
        /// Parent.
        /// </summary>
        private static IResult _Container(HttpContext context, Member me, object data, string parent = null)
        {
            return _Json(new { User = me == null ? null : _UserItem(context, me), Data = data, Parent = parent });
        }

        /// <summary>
        /// NavigationUserItem of the signed-in member.
        /// </summary>
        private static object _UserItem(HttpContext context, Member me)
        {
            var ident = context.Request.Cookies[KeyCookieIdent];
            return new
            {
                me.Id,
                me.Sex,
                me.Age,
                me.CityId,
                Location = new { me.City, me.CityId, Country = "Lietuva", CountryId = 1 },
                me.Name,
                // None when the member has no photo: the menu then offers to upload one.
                Photo = me.Photos.Count > 0 ? me.Photo : null,
                HasPhotoWithFace = me.Photos.Count > 0,
                IsEroClubMember = false,
                IsVipShare = me.VipShare,
                IsBillingEnabled = true,
                IsProfileComplete = me.ProfileComplete,
                IsVipDiamond = me.Vip == "diamond",
                IsVipGold = me.Vip == "gold",
                IsVipSilver = me.Vip == "silver",
                IsAdsEnabled = false,
                AdsIndex = 0,
                IsAdnetAdsEnabled = false,
                IsInterstitialAdsEnabled = false,
                Restrictions = 0,
                me.Credits,
                CreditsShare = _CreditsShare(me),
                Ident = ident,
                CookieToken = ident,
                State = 1,
                IsForeigner = _IsForeigner(me),
                ShowRateAppRequest = me.RateApp,
                ShowWatchersPopup = _ShowWatchersPopup(me),
                WatchersCount = _store.Data.Visits.Where(x => x.To == me.Id).Select(x => x.From).Distinct().Count(),
                ShowVipSilver3Popup = _ShowVipSilver3(me),
                BannersUpdated = 0,
                AppTheme = 0,
                me.Registered,
                IsImportFacebookPhotosEnabled = me.FacebookImport,
                IsWebViewAdsEnabled = false,
                IsAppExpired = _IsAppExpired(context),
                AdsVisibility = 0,
                MembershipPricing = 0,
                IsMessageSummaryEnabled = true,
                IsGalleryEmpty = !_store.Data.Albums.Any(x => x.Owner == me.Id && _PhotosOf(x).Count > 0)
            };
        }

        /// <summary>
        /// True when MinAppVersion is set and the app's _ver is below it (or not a version).
        /// </summary>
        private static bool _IsAppExpired(HttpContext context)
        {
            if (string.IsNullOrEmpty(_store.MinAppVersion) || !Version.TryParse(_store.MinAppVersion, out var min))
                return false;

            return !Version.TryParse(_Query(context, "_ver"), out var version) || version < min;
        }

        /// <summary>
        /// MemberListItem; with an activity, its date, kind and text; with the viewer, whether the
        /// viewer is the member's friend, marked or blocked the member.
        /// </summary>
        private static object _ListItem(Member member, Activity activity, Member viewer = null)
        {
            return new
            {
                member.Id,
                SubId = activity?.SubId,
                SubType = activity == null ? (long?)null : activity.SubType,
                member.Name,
                member.Age,
                member.Sex,
                member.IsAdmin,
                Subtitle = activity?.Text ?? string.Empty,
                Location = member.City,
                member.Photo,
                Photos = _Photos(member),
                Status = member.ShownOnline ? 1 : 0,
                StatusText = member.ShownOnline ? (member.Sex == 1 ? "Prisijungusi" : "Prisijungęs") : string.Empty,
                IsNew = activity?.New ?? member.Registered > DateTime.Now.AddDays(-7),
                IsVipDiamond = member.Vip == "diamond",
                IsVipGold = member.Vip == "gold",
                IsVipSilver = member.Vip == "silver",
                Date = activity == null ? null : _DateText(activity.Date),
                DateTime = activity?.Date,
                IsProfileVisible = true,
                HasPhotoWithFace = member.Photos.Count > 0,
                Badges = 0,
                IsPhotoVerified = member.PhotoVerified,
                IsFriend = viewer != null && _IsFriend(viewer, member),
                IsFollowed = viewer != null && _Marked(_store.Data.Follows, viewer, member),
                IsBlocked = viewer != null && _Marked(_store.Data.Blocks, viewer, member)
            };
        }

        /// <summary>
        /// AlbumListItem for each photo; Type 1: Allowed.
        /// </summary>
        private static IEnumerable<object> _Photos(Member member)
        {
            return member.Photos.Select((photo, i) => new { Id = member.Id * 100L + i, UserId = (long)member.Id, member.Sex, Title = string.Empty, Photo = photo, Type = 1, IsAllowed = true });
        }

        /// <summary>
        /// GenericPaginator fields: page (from first, 1 unless given; none or less is the first),
        /// perpage.
        /// </summary>
        private static Dictionary<string, object> _Page<T>(HttpContext context, List<T> all, int pageSize, int first = 1)
        {
            int.TryParse(_Query(context, "page"), out var page);
            page = Math.Max(page, first);
            if (int.TryParse(_Query(context, "perpage"), out var perPage) && perPage > 0)
                pageSize = perPage;

            var hasNext = (page - first + 1) * pageSize < all.Count;
            return new Dictionary<string, object>
            {
                ["Member"] = null,
                ["List"] = all.Skip((page - first) * pageSize).Take(pageSize).ToList(),
                ["CurrentPage"] = page,
                ["PageSize"] = pageSize,
                ["PreviousPage"] = page > first ? page - 1 : 0,
                ["NextPage"] = hasNext ? page + 1 : 0,
                ["HasPreviousPage"] = page > first,
                ["HasNextPage"] = hasNext,
                ["TotalCount"] = all.Count
            };
        }

        private static string _DateText(DateTime date)
        {
            return date.Date == DateTime.Today ? date.ToString("HH:mm") : date.ToString("yyyy-MM-dd");
        }

        private static string _Query(HttpContext context, string key)
        {
            var values = context.Request.Query[key];
            return values.Count > 0 ? values[0] : null;
        }

        private static bool _IsTrue(string value)
        {
            return value == "1" || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase) || string.Equals(value, "on", StringComparison.OrdinalIgnoreCase);
        }

        private static IResult _Json(object data)
        {
            return Results.Json(data, JsonOptions, "application/json");
        }

        #endregion
    }
}
