// The member search's form and what it picks from, and the lists a profile links to. The app keeps
// the member's choice and sends it with every list (Program._Filter reads it); members/filter,
// around/filter and around/gamefilter answer the form for the choice sent with it. A place is
// picked from miestai.cfm's suggestions, an interest from profiletags/tags/search's. From a
// profile: members with a tag (members/bytag), in its city, region or country
// (members/bylocation), its friends (members/friends) and its tags (members/moretags).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Server
{
    public static partial class Program
    {
        /// <summary>
        /// The one country the seeded places are in.
        /// </summary>
        private const int CountryId = 1;
        private const string Country = "Lietuva";
        private const int SearchAgeFrom = 18;
        private const int SearchAgeTo = 70;

        private static void _MapFilters(WebApplication app)
        {
            app.MapGet("/members/filter", _FilterForm);
            app.MapGet("/around/filter", _FilterForm);
            app.MapGet("/around/gamefilter", _FilterForm);
            app.MapGet("/miestai.cfm", _Places);
            app.MapGet("/profiletags/tags/search", _TagSearch);
            app.MapGet("/members/bytag", (HttpContext context) => _MemberList(context, (me, all) => _Query(context, "pomegis") == null ? Enumerable.Empty<Member>() : all));
            app.MapGet("/members/bylocation", (HttpContext context) => _MemberList(context, (me, all) => _InPlace(context, me)));
            app.MapGet("/members/friends", (HttpContext context) => _MemberList(context, (me, all) => int.TryParse(_Query(context, "id"), out var id) && _store.Find(id) is { } member ? _FriendsOf(member) : Enumerable.Empty<Member>()));
            app.MapGet("/members/moretags", _MoreTags);
        }

        /// <summary>
        /// MemberFilterItem: the choice sent (the Member filter's keys), else both sexes of every
        /// age; the detailed groups with their choices (Selected null when none is chosen).
        /// </summary>
        private static IResult _FilterForm(HttpContext context)
        {
            var me = _User(context);
            if (me == null)
                return _Container(context, null, null);

            int.TryParse(_Query(context, "lytis"), out var sex);
            var ageFrom = int.TryParse(_Query(context, "amzius"), out var from) && from >= SearchAgeFrom && from <= SearchAgeTo ? from : SearchAgeFrom;
            var ageTo = int.TryParse(_Query(context, "amzius2"), out var to) && to >= SearchAgeFrom && to <= SearchAgeTo ? to : SearchAgeTo;
            var ages = Enumerable.Range(SearchAgeFrom, SearchAgeTo - SearchAgeFrom + 1).ToDictionary(x => x, x => x.ToString());
            int.TryParse(_Query(context, "pomegis"), out var tagId);
            int.TryParse(_Query(context, "nuotrauka"), out var photo);
            var city = int.TryParse(_Query(context, "vietove"), out var cityId) ? _City(cityId) : null;
            var tag = _store.Data.Tags.FirstOrDefault(x => x.Id == tagId);

            return _Container(context, me, new
            {
                Sex = sex is 1 or 2 ? sex : 0,
                AgeFrom = new { Selected = new[] { ageFrom }, Values = ages },
                AgeTo = new { Selected = new[] { ageTo }, Values = ages },
                Locality = city?.Id.ToString(),
                LocalityP = city == null ? null : _Base64Url(city.Display),
                LocationTitle = city?.Display,
                Tag = tag?.Id ?? 0,
                TagName = tag?.Name ?? _Query(context, "pomegis2"),
                TagSearch = _Query(context, "pomegis2"),
                Photo = photo,
                Name = _Query(context, "vardas"),
                Properties = _store.Data.FilterProperties.ToDictionary(x => x.Group, x =>
                {
                    var chosen = _Chosen(context, x).ToArray();
                    return new { Selected = chosen.Length == 0 ? null : chosen, x.Values };
                })
            });
        }

        /// <summary>
        /// The group's keys sent (repeated), those the group has.
        /// </summary>
        private static IEnumerable<int> _Chosen(HttpContext context, FilterProperty property)
        {
            return context.Request.Query[property.Key].Select(x => int.TryParse(x, out var value) ? value : 0).Where(property.Values.ContainsKey).Distinct();
        }

        /// <summary>
        /// t=2: the places whose name has q (letters without their marks, any case), as
        /// LocationSearchItem (lower-case names; display64 is display base64url-encoded); all of
        /// them for an empty q. t=1: as LocationChooseItem, none for an empty q. Other kinds of
        /// search are not served: an empty list.
        /// </summary>
        private static IResult _Places(HttpContext context)
        {
            var q = _Query(context, "q") ?? string.Empty;
            // t=1: LocationChooseItem, a home place to choose.
            if (_Query(context, "t") == "1")
                return _Json(_store.Data.Cities.Where(x => q.Trim().Length > 0 && _Matches(x.Name, q)).OrderBy(x => x.Name)
                    .Select(x => new { id = x.Id, country = Country, region = x.Region, city = x.Name }).ToList());
            if (_Query(context, "t") != "2")
                return _Json(Array.Empty<object>());

            return _Json(_store.Data.Cities.Where(x => _Matches(x.Name, q)).OrderBy(x => x.Name).Select(x => new
            {
                id = x.Id.ToString(),
                name = x.Name,
                display = x.Display,
                display64 = _Base64Url(x.Display)
            }).ToList());
        }

        /// <summary>
        /// The interests whose name has the name sent, as MemberTagItem; none for an empty name.
        /// </summary>
        private static IResult _TagSearch(HttpContext context)
        {
            var name = _Query(context, "name");
            if (string.IsNullOrWhiteSpace(name))
                return _Json(Array.Empty<object>());

            return _Json(_store.Data.Tags.Where(x => _Matches(x.Name, name)).Select(x => new { x.Id, x.Name, x.CategorySlug, x.CategoryName }).ToList());
        }

        private static string _Base64Url(string text)
        {
            return Store.Base64Url(Encoding.UTF8.GetBytes(text));
        }

        /// <summary>
        /// True when the text has the part, compared without case and without the letters' marks
        /// ("klaipe" finds "Klaipėda").
        /// </summary>
        private static bool _Matches(string text, string part)
        {
            static string Plain(string value) => new string(value.Trim().Normalize(NormalizationForm.FormD)
                .Where(x => CharUnicodeInfo.GetUnicodeCategory(x) != UnicodeCategory.NonSpacingMark).ToArray()).ToLowerInvariant();

            return Plain(text ?? string.Empty).Contains(Plain(part ?? string.Empty));
        }

        /// <summary>
        /// Others in the city (m), the region (r) or the country (v), of the sex when one is sent.
        /// </summary>
        private static IEnumerable<Member> _InPlace(HttpContext context, Member me)
        {
            int.TryParse(_Query(context, "m"), out var cityId);
            int.TryParse(_Query(context, "r"), out var regionId);
            int.TryParse(_Query(context, "v"), out var countryId);
            int.TryParse(_Query(context, "sex"), out var sex);
            if (cityId == 0 && regionId == 0 && countryId == 0)
                return Enumerable.Empty<Member>();

            return _Others(me)
                .Where(x => cityId == 0 || x.CityId == cityId)
                .Where(x => regionId == 0 || _City(x.CityId)?.RegionId == regionId)
                .Where(x => countryId == 0 || countryId == CountryId)
                .Where(x => sex == 0 || x.Sex == sex)
                .OrderByDescending(x => x.ShownOnline).ThenBy(x => x.Id);
        }

        private static City _City(int id)
        {
            return _store.Data.Cities.FirstOrDefault(x => x.Id == id);
        }

        /// <summary>
        /// The member's friends that are active members.
        /// </summary>
        private static IEnumerable<Member> _FriendsOf(Member member)
        {
            return _store.Data.Friends.Where(x => x.Count == 2 && x.Contains(member.Id))
                .Select(x => _store.Find(x[0] == member.Id ? x[1] : x[0]))
                .Where(x => x != null && x.State == StateActive);
        }

        /// <summary>
        /// MemberTagListItem for each of the member's tags; Intersects: the viewer has it too.
        /// </summary>
        private static List<object> _TagItems(Member member, Member viewer)
        {
            return member.Tags.Select(id => _store.Data.Tags.FirstOrDefault(x => x.Id == id)).Where(x => x != null)
                .Select(x => (object)new { TagId = (int?)x.Id, Intersects = viewer != null && viewer.Id != member.Id && viewer.Tags.Contains(x.Id), x.Name, x.CategorySlug })
                .ToList();
        }

        /// <summary>
        /// The member's (id) tags; no data for an unknown or inactive member.
        /// </summary>
        private static IResult _MoreTags(HttpContext context)
        {
            var me = _User(context);
            if (me == null)
                return _Container(context, null, null);
            if (!int.TryParse(_Query(context, "id"), out var id) || _store.Find(id) is not { } member || member.State != StateActive)
                return _Container(context, me, null);

            lock (_store.Gate)
            {
                return _Container(context, me, _TagItems(member, me));
            }
        }
    }
}
