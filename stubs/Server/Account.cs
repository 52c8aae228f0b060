// The member's own profile forms: "Pagrindiniai duomenys" (account/edit), "Daugiau
// apie mane" (account/editdetails), both at once (account/maininfo), "Papildoma informacija"
// (account/otherinfo), "Su kuo noriu susipažinti" (account/interested) and "Pomėgiai"
// (account/tags, addtag, deletetag). Each form answers the member's values as ListPropertyItems and
// stores what is sent, checked as the site does; the profile (MemberItem), the menu's user and the
// member lists read the same state. The profile's red "Užpildyk" badges come from what is missing
// (_Completion).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Server
{
    public sealed partial class Member
    {
        /// <summary>
        /// The name and the nickname of the basic data; Name is the one lists show (Show 1: the
        /// name, 2: the nickname). A null RealName is Name.
        /// </summary>
        public string RealName { get; set; }
        public string Nickname { get; set; } = string.Empty;
        public int Show { get; set; } = 1;
        /// <summary>
        /// Null: the day of Birthday (else January 1st) in the year the Age gives.
        /// </summary>
        public DateTime? BirthDate { get; set; }
        public string About { get; set; } = string.Empty;
        /// <summary>
        /// "Domina" (the app's Domina keys); null: the detailed search's Interested property.
        /// </summary>
        public List<int> Domina { get; set; }
        /// <summary>
        /// "Papildoma informacija": Music, BookFilm, Sport, Hobby, Character.
        /// </summary>
        public Dictionary<string, string> OtherInfo { get; set; } = new Dictionary<string, string>();
        /// <summary>
        /// The pose verify/photo last asked for (from 1), and whether a selfie verified the photo.
        /// </summary>
        public int VerifyPose { get; set; }
        public bool PhotoVerified { get; set; }
    }

    public static partial class Program
    {
        private const string Saved = "Pakeitimai išsaugoti";
        private const int AboutMaxLength = 500;
        private const int DominaMax = 3;
        /// <summary>
        /// Domina's "any" and "none": each stands alone; V2 the app adds to every "about" answer.
        /// </summary>
        private const int DominaAny = 18, DominaNone = 19, DominaV2 = 23;
        private const int MinAge = 16, MaxAge = 99;

        private static readonly Dictionary<int, string> DominaValues = new Dictionary<int, string>
        {
            [10] = "Susirašinėjimas", [11] = "Laisvalaikis kartu", [13] = "Draugystė", [15] = "Ilgalaikiai santykiai",
            [16] = "Trumpalaikiai santykiai", [17] = "Kiti dalykai", [18] = "Bet kokios pažintys", [19] = "Pažintys nedomina", [22] = "Susitikimai"
        };

        /// <summary>
        /// The details' form fields and the detailed search's groups they are kept under; the
        /// groups the search lacks have their choices here.
        /// </summary>
        private static readonly (string Field, string Group)[] Details =
        {
            ("Relationship", "Relationship"), ("Kids", "Kids"), ("Height", "Height"), ("BodyType", "Body"), ("Eyes", "Eyes"), ("Hair", "Hairs"),
            ("Education", "Education"), ("Occupation", "Occupation"), ("Income", "Income"), ("Smoking", "Smoking"), ("Drinking", "Drinking")
        };

        private static readonly Dictionary<string, Dictionary<int, string>> DetailValues = new Dictionary<string, Dictionary<int, string>>
        {
            ["Occupation"] = new Dictionary<int, string> { [1] = "Dirba", [2] = "Studijuoja", [3] = "Nedirba", [4] = "Pensininkas(-ė)" },
            ["Income"] = new Dictionary<int, string> { [1] = "Iki 500 €", [2] = "500–1000 €", [3] = "1000–2000 €", [4] = "Virš 2000 €" }
        };

        private static readonly string[] OtherInfoKeys = { "Music", "BookFilm", "Sport", "Hobby", "Character" };

        private static void _MapAccount(WebApplication app)
        {
            app.MapGet("/account/edit", (HttpContext context) => _Form(context, me => _Basic(me)));
            app.MapPost("/account/edit", (HttpContext context) => _Save(context, me => _SaveBasic(context, me, "CityId")));
            app.MapGet("/account/editdetails", (HttpContext context) => _Form(context, me => _DetailLists(me)));
            app.MapPost("/account/editdetails", (HttpContext context) => _Save(context, me => _SaveDetails(context, me)));
            app.MapGet("/account/maininfo", (HttpContext context) => _Form(context, me =>
            {
                var item = _Basic(me).Concat(_DetailLists(me)).ToDictionary(x => x.Key, x => x.Value);
                item["NickName"] = item["Nickname"];
                return item;
            }));
            app.MapPost("/account/maininfo", (HttpContext context) => _Save(context, me => _SaveBasic(context, me, "vietove") ?? _SaveDetails(context, me)));
            app.MapGet("/account/otherinfo", (HttpContext context) => _Form(context, me => OtherInfoKeys.ToDictionary(x => x, x => (object)me.OtherInfo.GetValueOrDefault(x, string.Empty))));
            app.MapPost("/account/otherinfo", (Func<HttpContext, Task<IResult>>)_SaveOtherInfo);
            app.MapGet("/account/interested", (HttpContext context) => _Form(context, me => new Dictionary<string, object>
            {
                ["About"] = me.About,
                ["InterestedIn"] = _List(DominaValues, _Domina(me), DominaValues.ToDictionary(x => x.Key, x => "Mane domina: " + x.Value.ToLowerInvariant()))
            }));
            app.MapPost("/account/interested", (HttpContext context) => _Save(context, me =>
            {
                var about = _Query(context, "About") ?? string.Empty;
                if (about.Length > AboutMaxLength)
                    return $"Laukelio maksimalus ilgis turi būti '{AboutMaxLength}'.";
                var error = _SaveDomina(context, me);
                if (error == null)
                    me.About = about.Trim();
                return error;
            }));
            app.MapGet("/account/tags", (HttpContext context) => _Form(context, me => _TagItems(me, null)));
            app.MapPost("/account/addtag", (HttpContext context) => _Save(context, me =>
            {
                if (!int.TryParse(_Query(context, "id"), out var id) || _store.Data.Tags.All(x => x.Id != id))
                    return "Pomėgis nerastas.";
                if (!me.Tags.Contains(id))
                    me.Tags.Add(id);
                return null;
            }));
            app.MapGet("/account/deletetag", (HttpContext context) => _Save(context, me =>
                int.TryParse(_Query(context, "id"), out var id) && me.Tags.Remove(id) ? null : "Pomėgis nerastas."));
        }

        /// <summary>
        /// The MemberItem with what the forms keep: the details and answers as text, the missing
        /// parts as ProfileCompletionStatus.
        /// </summary>
        private static JsonObject _WithAccount(Member member, object item)
        {
            var result = JsonSerializer.SerializeToNode(item, JsonOptions).AsObject();
            foreach (var (field, group) in Details)
                result[field] = member.Properties.TryGetValue(group, out var key) ? _DetailChoices(group).GetValueOrDefault(key) : null;
            result["AboutMe"] = member.About;
            result["RealName"] = member.RealName ?? member.Name;
            result["Nickname"] = member.Nickname;
            result["InterestedIn"] = string.Join(", ", _Domina(member).Select(x => DominaValues[x]));
            foreach (var key in OtherInfoKeys)
                result[key == "BookFilm" ? "BookMovie" : key] = member.OtherInfo.GetValueOrDefault(key);
            result["ProfileCompletionStatus"] = _Completion(member);
            result["IsPhotoVerified"] = member.PhotoVerified;
            return result;
        }

        /// <summary>
        /// ProfileCompletionStatus: 1 no "about me", 2 details missing (the profile not complete),
        /// 4 no other info, 8 no interests.
        /// </summary>
        private static int _Completion(Member member)
        {
            return (string.IsNullOrWhiteSpace(member.About) ? 1 : 0)
                | (member.ProfileComplete ? 0 : 2)
                | (member.OtherInfo.Values.All(string.IsNullOrWhiteSpace) ? 4 : 0)
                | (member.Tags.Count == 0 ? 8 : 0);
        }

        private static IResult _Form(HttpContext context, Func<Member, object> data)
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
        /// The change's error text, or null when it is stored: then "Pakeitimai išsaugoti".
        /// </summary>
        private static IResult _Save(HttpContext context, Func<Member, string> change)
        {
            var me = _User(context);
            if (me == null)
                return _Container(context, null, null);
            string error;
            lock (_store.Gate)
            {
                error = change(me);
            }
            return _Container(context, me, error ?? Saved);
        }

        /// <summary>
        /// ListPropertyItem.
        /// </summary>
        private static object _List(Dictionary<int, string> values, IEnumerable<int> selected, Dictionary<int, string> descriptions = null)
        {
            return new { Selected = selected.ToArray(), Values = values, Help = (object)null, Descriptions = descriptions };
        }

        private static Dictionary<int, string> _Numbers(int from, int to)
        {
            return Enumerable.Range(from, to - from + 1).ToDictionary(x => x, x => x.ToString());
        }

        private static DateTime _BirthDate(Member member)
        {
            if (member.BirthDate != null)
                return member.BirthDate.Value;
            var today = DateTime.Today;
            var day = DateTime.TryParseExact(today.Year + "-" + member.Birthday, "yyyy-MM-dd", null, System.Globalization.DateTimeStyles.None, out var date) ? date : new DateTime(today.Year, 1, 1);
            return day.AddYears(-member.Age - (day > today ? 1 : 0));
        }

        private static List<int> _Domina(Member member)
        {
            return member.Domina ?? (member.Properties.TryGetValue("Interested", out var key) && DominaValues.ContainsKey(key) ? new List<int> { key } : new List<int>());
        }

        private static Dictionary<string, object> _Basic(Member me)
        {
            var birth = _BirthDate(me);
            var year = DateTime.Today.Year;
            return new Dictionary<string, object>
            {
                ["Name"] = me.RealName ?? me.Name,
                ["Nickname"] = me.Nickname,
                ["Age"] = me.Age,
                ["LocationId"] = me.CityId,
                ["Location"] = me.City,
                ["Year"] = _List(_Numbers(year - MaxAge, year - MinAge), new[] { birth.Year }),
                ["Month"] = _List(_Numbers(1, 12), new[] { birth.Month }),
                ["Day"] = _List(_Numbers(1, 31), new[] { birth.Day }),
                ["InterestedIn"] = _List(DominaValues, _Domina(me)),
                ["Show"] = _List(new Dictionary<int, string> { [1] = "Vardą", [2] = "Pseudonimą" }, new[] { me.Show }),
                ["IsAgeChangingEnabled"] = true
            };
        }

        /// <summary>
        /// Name, Nickname, Show, the birth date, the place (its id under cityKey) and "Domina";
        /// nothing is stored when one is wrong.
        /// </summary>
        private static string _SaveBasic(HttpContext context, Member me, string cityKey)
        {
            int.TryParse(_Query(context, "Show"), out var show);
            var name = (_Query(context, "Name") ?? string.Empty).Trim();
            var nickname = (_Query(context, "Nickname") ?? string.Empty).Trim();
            if (show != 1 && show != 2)
                return "Klaida! Pasrinkite sąraše rodyti vardą ar pseudonimą";
            if (show == 1 && name.Length == 0)
                return "Klaida! Nurodykite vardą";
            if (show == 2 && nickname.Length == 0)
                return "Klaida! Nurodykite pseudonimą";
            int.TryParse(_Query(context, "Year"), out var year);
            int.TryParse(_Query(context, "Month"), out var month);
            int.TryParse(_Query(context, "Day"), out var day);
            if (year < 1 || month < 1 || month > 12 || day < 1 || day > DateTime.DaysInMonth(year, month))
                return "Klaida! Neteisinga gimimo data.";
            var birth = new DateTime(year, month, day);
            var age = DateTime.Today.Year - year - (birth.AddYears(DateTime.Today.Year - year) > DateTime.Today ? 1 : 0);
            if (age < MinAge || age > MaxAge)
                return "Klaida! Neteisinga gimimo data.";
            var error = _SaveDomina(context, me);
            if (error != null)
                return error;

            me.RealName = name;
            me.Nickname = nickname;
            me.Show = show;
            me.Name = show == 2 ? nickname : name;
            me.BirthDate = birth;
            me.Age = age;
            me.Birthday = birth.ToString("MM-dd");
            if (int.TryParse(_Query(context, cityKey), out var cityId) && _City(cityId) is { } city)
            {
                me.CityId = city.Id;
                me.City = city.Name;
            }
            return null;
        }

        /// <summary>
        /// "Domina" (InterestedInIds, repeated): one at least, at most three, "any" and "none"
        /// alone; the detailed search's Interested follows the first it has.
        /// </summary>
        private static string _SaveDomina(HttpContext context, Member me)
        {
            var chosen = context.Request.Query["InterestedInIds"].Select(x => int.TryParse(x, out var key) ? key : 0).Where(DominaValues.ContainsKey).Distinct().ToList();
            if (chosen.Count == 0)
                return "Klaida! Pažymėk, kokios pažintys domina.";
            if (chosen.Count > DominaMax || chosen.Count > 1 && (chosen.Contains(DominaAny) || chosen.Contains(DominaNone)))
                return $"Pažymėk ne daugiau nei {DominaMax} reikšmes.";

            me.Domina = chosen;
            var searched = _store.Data.FilterProperties.FirstOrDefault(x => x.Group == "Interested")?.Values ?? new Dictionary<int, string>();
            me.Properties.Remove("Interested");
            if (chosen.FirstOrDefault(searched.ContainsKey) is var first && first > 0)
                me.Properties["Interested"] = first;
            return null;
        }

        private static Dictionary<int, string> _DetailChoices(string group)
        {
            return DetailValues.GetValueOrDefault(group) ?? _store.Data.FilterProperties.FirstOrDefault(x => x.Group == group)?.Values ?? new Dictionary<int, string>();
        }

        private static Dictionary<string, object> _DetailLists(Member me)
        {
            return Details.ToDictionary(x => x.Field, x => _List(_DetailChoices(x.Group),
                me.Properties.TryGetValue(x.Group, out var key) ? new[] { key } : Array.Empty<int>()));
        }

        /// <summary>
        /// Each detail: one of its choices, or empty (or 0) for none; all of them set make the
        /// profile complete.
        /// </summary>
        private static string _SaveDetails(HttpContext context, Member me)
        {
            var values = new Dictionary<string, int>();
            foreach (var (field, group) in Details)
            {
                int.TryParse(_Query(context, field), out var key);
                if (key > 0 && !_DetailChoices(group).ContainsKey(key))
                    return "Klaida! Neteisinga reikšmė.";
                values[group] = key;
            }

            foreach (var (group, key) in values)
            {
                if (key > 0)
                    me.Properties[group] = key;
                else
                    me.Properties.Remove(group);
            }
            me.ProfileComplete = values.Values.All(x => x > 0);
            return null;
        }

        /// <summary>
        /// The five answers, from a JSON body or a form.
        /// </summary>
        private static async Task<IResult> _SaveOtherInfo(HttpContext context)
        {
            Dictionary<string, string> answers;
            try
            {
                answers = context.Request.HasFormContentType
                    ? (await context.Request.ReadFormAsync()).ToDictionary(x => x.Key, x => x.Value.ToString())
                    : await JsonSerializer.DeserializeAsync<Dictionary<string, string>>(context.Request.Body);
            }
            catch (JsonException)
            {
                return Results.BadRequest();
            }

            return _Save(context, me =>
            {
                if (answers.Values.Any(x => x?.Length > AboutMaxLength))
                    return $"Laukelio maksimalus ilgis turi būti '{AboutMaxLength}'.";
                me.OtherInfo = OtherInfoKeys.ToDictionary(x => x, x => (answers.GetValueOrDefault(x) ?? string.Empty).Trim());
                return null;
            });
        }
    }
}
