// The member's settings (usersettings/*): the list of what may be changed, the e-mail and the
// password (the next sign-in takes the new ones), the notification choices, and the site's
// hide-or-delete page, whose deletion ends every sign-in of the member.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Server
{
    /// <summary>
    /// The member's choices on the settings pages: a key of each list's Values; the stats
    /// notifications (the menu's badges) by name.
    /// </summary>
    public sealed partial class Member
    {
        public int EmailNotification { get; set; } = 1;
        public int GiftSetting { get; set; } = 1;
        public int SearchEngineSetting { get; set; } = 1;
        public int PrivacySetting { get; set; } = 1;
        public HashSet<string> StatsOff { get; } = new HashSet<string>();
        /// <summary>
        /// The VIP filter of who may write to the member (account/setfilter): on or off, the
        /// sex (0 both), the ages, a photo required.
        /// </summary>
        public bool VipFilter { get; set; }
        public int FilterSex { get; set; }
        public int FilterAgeFrom { get; set; } = 18;
        public int FilterAgeTo { get; set; } = 99;
        public bool FilterPhoto { get; set; }
        public bool FilterNoShortTerm { get; set; }
        public bool FilterNoMarriage { get; set; }
    }

    public static partial class Program
    {
        public const int StateDeleted = 2;

        /// <summary>
        /// The settings list: Group 0 sign-in, 1 notifications; Action the page the app opens.
        /// </summary>
        private static readonly (int Group, string Title, string Action)[] SettingsList =
        {
            (0, "El. pašto adresas", "ChangeEmail"), (0, "Slaptažodis", "ChangePassword"),
            (1, "Įvykiai debesėlyje", "CometNotifications"), (1, "Pranešimai el. paštu", "EmailNotifications"),
            (1, "Veiksmai anketoje", "StatsNotifications"), (1, "Gautų dovanų rodymas", "Gifts"),
            (1, "Paieškos sistemos", "SearchEngines"), (1, "Anketos rodymas", "ProfileVisibility")
        };

        private static readonly Dictionary<int, string> EmailNotificationValues = new() { [1] = "Iš karto", [2] = "Kartą per dieną", [3] = "Niekada" };
        private static readonly Dictionary<int, string> GiftValues = new() { [1] = "Rodyti anketoje", [2] = "Nerodyti" };
        private static readonly Dictionary<int, string> SearchEngineValues = new() { [1] = "Įtraukti", [2] = "Neįtraukti" };
        private static readonly Dictionary<int, string> PrivacyValues = new() { [1] = "Visiems", [2] = "Tik prisijungusiems nariams" };
        private static readonly string[] VotingStats = { "VotingSettings.Profile", "VotingSettings.Gallery", "VotingSettings.Feed" };
        private static readonly string[] CommentStats = { "CommentSettings.Gallery", "CommentSettings.Feed" };

        private static void _MapUserSettings(WebApplication app)
        {
            app.MapGet("/usersettings/index", (HttpContext context) => _Signed(context, me => SettingsList.Select(x => new { x.Group, x.Title, x.Action }).ToList()));
            app.MapPost("/usersettings/changeemail", _ChangeEmail);
            app.MapPost("/usersettings/changepassword", _ChangePassword);
            _MapChoice(app, "emailnotifications", "emailNotification", EmailNotificationValues, me => me.EmailNotification, (me, x) => me.EmailNotification = x);
            _MapChoice(app, "gifts", "giftSetting", GiftValues, me => me.GiftSetting, (me, x) => me.GiftSetting = x);
            _MapChoice(app, "searchengines", "searchEngineSetting", SearchEngineValues, me => me.SearchEngineSetting, (me, x) => me.SearchEngineSetting = x);
            _MapChoice(app, "profilevisibility", "privacySetting", PrivacyValues, me => me.PrivacySetting, (me, x) => me.PrivacySetting = x);
            app.MapGet("/usersettings/statsnotifications", (HttpContext context) => _Signed(context, me => new
            {
                VotingSettings = new { Profile = _StatOn(me, 0), Video = false, Gallery = _StatOn(me, 1), Feed = _StatOn(me, 2) },
                CommentSettings = new { Gallery = _StatOn(me, 3), Feed = _StatOn(me, 4) }
            }));
            app.MapPost("/usersettings/statsnotifications", _SaveStatsNotifications);
            app.MapGet("/usersettings/hideprofile/delete", _DeleteProfile);

            app.MapGet("/account/vipsettings", (HttpContext context) => _Signed(context, me => new object[]
            {
                new { Text = "Prisijungimo būklės slėpimas", Type = 8, Group = 0, Action = "SetInvisibleOnlineStatus", Enabled = me.InvisibleOnlineStatus },
                new { Text = "Nematomas naršymas", Type = 6, Group = 1, Action = "SetInvisibleBrowse", Enabled = me.InvisibleBrowse },
                new { Text = "Gaunamų žinučių filtras", Type = 7, Group = 2, Action = "SetFilter", Enabled = me.VipFilter }
            }));
            app.MapGet("/account/vipfilterform", (HttpContext context) => _Signed(context, me => new
            {
                Sex = me.FilterSex,
                AgeFrom = new { Selected = new[] { me.FilterAgeFrom }, Values = Ages },
                AgeTo = new { Selected = new[] { me.FilterAgeTo }, Values = Ages },
                PhotoWithFace = me.FilterPhoto,
                NoShortTermRelationship = me.FilterNoShortTerm,
                NoMarriage = me.FilterNoMarriage
            }));
            app.MapGet("/account/setfilter", (HttpContext context) => _Signed(context, me => _SetFilter(context, me)));
        }

        private static readonly Dictionary<int, string> Ages = Enumerable.Range(18, 82).ToDictionary(x => x, x => x.ToString());

        /// <summary>
        /// VIP members only; value=False turns the filter off, True saves the form's values.
        /// </summary>
        private static string _SetFilter(HttpContext context, Member me)
        {
            if (!me.IsVip)
                return "Ši funkcija skirta tik VIP nariams.";
            if (!_IsTrue(_Query(context, "value")))
            {
                me.VipFilter = false;
                return "Filtras išjungtas.";
            }
            int.TryParse(_Query(context, "Sex"), out var sex);
            var from = int.TryParse(_Query(context, "AgeFrom"), out var f) && Ages.ContainsKey(f) ? f : 18;
            var to = int.TryParse(_Query(context, "AgeTo"), out var t) && Ages.ContainsKey(t) ? t : 99;
            if (from > to)
                return "Amžius nuo negali būti didesnis nei amžius iki.";
            (me.VipFilter, me.FilterSex, me.FilterAgeFrom, me.FilterAgeTo) = (true, sex is 1 or 2 ? sex : 0, from, to);
            (me.FilterPhoto, me.FilterNoShortTerm, me.FilterNoMarriage) = (_IsTrue(_Query(context, "PhotoWithFace")), _IsTrue(_Query(context, "NoShortTermRelationship")), _IsTrue(_Query(context, "NoMarriage")));
            return "Filtras išsaugotas.";
        }

        /// <summary>
        /// Whether the receiver's VIP filter (when on) lets the writer write: sex, age, photo.
        /// </summary>
        private static bool _PassesVipFilter(Member receiver, Member writer)
        {
            return !receiver.VipFilter || !receiver.IsVip
                || (receiver.FilterSex == 0 || receiver.FilterSex == writer.Sex) && writer.Age >= receiver.FilterAgeFrom && writer.Age <= receiver.FilterAgeTo && (!receiver.FilterPhoto || writer.Photos.Count > 0);
        }

        /// <summary>
        /// The signed-in member's answer, read under the gate; no member, no data.
        /// </summary>
        private static IResult _Signed(HttpContext context, Func<Member, object> data)
        {
            var me = _User(context);
            if (me == null)
                return _Container(context, null, null);
            lock (_store.Gate)
            {
                return _Container(context, me, data(me));
            }
        }

        /// <summary>
        /// A setting chosen from a list (ListPropertyItem): GET the choices and the stored one,
        /// POST the chosen key; a key not on the list is refused.
        /// </summary>
        private static void _MapChoice(WebApplication app, string path, string key, Dictionary<int, string> values, Func<Member, int> get, Action<Member, int> set)
        {
            app.MapGet("/usersettings/" + path, (HttpContext context) => _Signed(context, me => new { Selected = new[] { get(me) }, Values = values }));
            app.MapPost("/usersettings/" + path, (HttpContext context) => _Signed(context, me =>
            {
                if (!int.TryParse(_Query(context, key), out var value) || !values.ContainsKey(value))
                    return "Pasirink vieną iš galimų reikšmių.";
                set(me, value);
                return "Nustatymai išsaugoti.";
            }));
        }

        private static bool _StatOn(Member me, int index)
        {
            return !me.StatsOff.Contains(VotingStats.Concat(CommentStats).ElementAt(index));
        }

        /// <summary>
        /// Whether the member's badges count the vote or comment: its kind (SubType 7 the profile,
        /// 1 a gallery photo, 2 a newsfeed entry; others have no switch) is not turned off.
        /// </summary>
        private static bool _StatCounted(Member me, Activity activity, bool comment)
        {
            var kind = activity.SubType switch { 7 => "Profile", 1 => "Gallery", 2 => "Feed", _ => null };
            return kind == null || !me.StatsOff.Contains((comment ? "CommentSettings." : "VotingSettings.") + kind);
        }

        /// <summary>
        /// Each kind sent as True or False; at least one kind of votes and one of comments stays
        /// on, as the page's switches keep it.
        /// </summary>
        private static IResult _SaveStatsNotifications(HttpContext context)
        {
            return _Signed(context, me =>
            {
                var off = VotingStats.Concat(CommentStats).Where(x => !_IsTrue(_Query(context, x) ?? (me.StatsOff.Contains(x) ? "False" : "True"))).ToHashSet();
                if (VotingStats.All(off.Contains) || CommentStats.All(off.Contains))
                    return "Bent vienas balsavimų ir vienas komentarų pranešimas turi likti įjungtas.";
                me.StatsOff.Clear();
                me.StatsOff.UnionWith(off);
                return "Nustatymai išsaugoti.";
            });
        }

        /// <summary>
        /// The new address, typed twice, must be one and free; the next sign-in takes it.
        /// </summary>
        private static IResult _ChangeEmail(HttpContext context)
        {
            var email = _Query(context, "email")?.Trim() ?? string.Empty;
            return _Signed(context, me =>
            {
                if (email != _Query(context, "repeatEmail")?.Trim())
                    return "El. pašto adresai nesutampa!";
                if (!System.Text.RegularExpressions.Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$"))
                    return "Neteisingas el. pašto adresas.";
                if (_store.FindByEmail(email) is { } other && other != me)
                    return "Šis el. pašto adresas jau naudojamas.";
                me.Email = email;
                return "El. pašto adresas pakeistas.";
            });
        }

        /// <summary>
        /// The old password checked, the new one typed twice and by the site's rule (at least 6
        /// characters, letters and digits, no spaces); the sign-in goes on with a new ident.
        /// </summary>
        private static IResult _ChangePassword(HttpContext context)
        {
            var me = _User(context);
            if (me == null)
                return _Container(context, null, null);
            var password = _Query(context, "newPassword") ?? string.Empty;
            string error = null;
            lock (_store.Gate)
            {
                if (_Query(context, "oldPassword") != me.Password)
                    error = "Neteisingas senas slaptažodis.";
                else if (password != _Query(context, "confirmPassword"))
                    error = "Slaptažodžiai nesutampa";
                else if (password.Length < 6 || !password.Any(char.IsLetter) || !password.Any(char.IsDigit) || password.Any(x => x > 127 || char.IsWhiteSpace(x)))
                    error = "Slaptažodis netinka: bent 6 simboliai, raidės ir skaičiai, be lietuviškų raidžių ir tarpų.";
                else
                    me.Password = password;
            }
            if (error != null)
                return _Container(context, me, error);

            _store.EndSession(context.Request.Cookies[KeyCookieIdent]);
            var ident = _store.StartSession(me);
            _SetIdentityCookies(context, me, ident);
            context.Request.Headers.Cookie = $"{KeyCookieId}={me.Id}; {KeyCookieIdent}={ident}";
            return _Container(context, me, "Slaptažodis pakeistas.");
        }

        /// <summary>
        /// The hide-or-delete page's deletion, its password checked: the profile is gone and no
        /// sign-in of the member works any more; the page goes on to /anketa-panaikinta.
        /// </summary>
        private static IResult _DeleteProfile(HttpContext context)
        {
            var me = _User(context);
            if (me == null || _Query(context, "password") != me.Password)
                return Results.Content("<!DOCTYPE html>\n<html><head><title>Neteisingas slaptažodis</title></head><body></body></html>\n", "text/html; charset=utf-8");

            lock (_store.Gate)
            {
                me.State = StateDeleted;
                me.Password = string.Empty;
            }
            _store.EndSession(context.Request.Cookies[KeyCookieIdent]);
            return Results.Redirect("https://www.valdetec.lt/anketa-panaikinta");
        }
    }
}
