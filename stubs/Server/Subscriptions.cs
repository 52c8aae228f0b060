// Search subscriptions: a member saves a member search (POST subscriptions/index with the form's
// Female, Male, AgeFrom, AgeTo, CityId, or a list's filter lytis, amzius, amzius2, vietove,
// nuotrauka) and its new members come later by e-mail. A subscription's search is a query string
// of the member filter (SearchQuery), so its members are the ones the lists show for it. A list
// searched by such a filter offers it (MemberListPaginator.SubscriptionTitle) until the member
// has it. The e-mail's links name the subscription by its id: /prenumerataf.cfm?data=YYYYMMDD&ident=
// (the app asks members/subscriptionfilter for its search) and dr://members/ident?ident=&data=
// (its members registered since that day).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Server
{
    public static partial class Program
    {
        private const int SubscriptionAgeMin = 18;
        private const int SubscriptionAgeMax = 70;

        private static void _MapSubscriptions(WebApplication app)
        {
            app.MapGet("/subscriptions/index", _Subscriptions);
            app.MapPost("/subscriptions/index", _SaveSubscription);
            app.MapGet("/subscriptions/delete", _DeleteSubscription);
            app.MapGet("/members/subscriptionfilter", _SubscriptionFilter);
            app.MapGet("/members/ident", (HttpContext context) => _MemberList(context, (me, all) => _IdentMembers(context, me, all)));
        }

        /// <summary>
        /// SubscriptionItem: the member's subscriptions, each with the number of members it matches
        /// now, and the choices of the form for a new one.
        /// </summary>
        private static IResult _Subscriptions(HttpContext context)
        {
            var me = _User(context);
            if (me == null)
                return _Container(context, null, null);

            object data;
            lock (_store.Gate)
            {
                var cities = _Cities();
                var ages = Enumerable.Range(SubscriptionAgeMin, SubscriptionAgeMax - SubscriptionAgeMin + 1).ToDictionary(x => x, x => x.ToString());

                data = new
                {
                    List = _store.Data.Subscriptions.Where(x => x.MemberId == me.Id).Select(x => new
                    {
                        x.Id,
                        Age = _AgeText(x),
                        City = _CityText(x.CityId, cities),
                        Photo = x.Photo ? "Tik su nuotrauka" : "Su nuotrauka ir be",
                        Gender = _SexText(x.Sex),
                        Period = x.Period == 1 ? "Kasdien" : "Kas savaitę",
                        SearchQuery = _SearchQuery(x),
                        GenderValue = x.Sex == 0 ? (int?)null : x.Sex,
                        UserCount = _Matching(x, _Others(me)).Count()
                    }).ToList(),
                    Form = new
                    {
                        Sex = me.Sex == 1 ? 2 : 1,
                        Period = _Choices(new Dictionary<int, string> { [7] = "Kas savaitę", [1] = "Kasdien" }, 7),
                        Photo = _Choices(_WithAny("Su nuotrauka ir be", new Dictionary<int, string> { [1] = "Tik su nuotrauka" }), 0),
                        // The page takes a picked 0 for an upper bound below the lower one: the
                        // upper bound has no "any" choice, none is picked.
                        AgeFrom = _Choices(_WithAny("Nesvarbu", ages), 0),
                        AgeTo = _Choices(ages, null),
                        Cities = _Choices(_WithAny("Visa Lietuva", cities), 0)
                    }
                };
            }

            return _Container(context, me, data);
        }

        /// <summary>
        /// Saves the search of the request as a new subscription, unless it is wrong or the member
        /// has it already; Data tells which.
        /// </summary>
        private static IResult _SaveSubscription(HttpContext context)
        {
            var me = _User(context);
            if (me == null)
                return _Container(context, null, null);

            var subscription = _SubscriptionOf(context, out var error);
            if (subscription == null)
                return _Container(context, me, error);

            lock (_store.Gate)
            {
                if (_store.Data.Subscriptions.Any(x => x.MemberId == me.Id && _SearchQuery(x) == _SearchQuery(subscription)))
                    return _Container(context, me, "Šią paiešką jau prenumeruoji.");

                subscription.MemberId = me.Id;
                subscription.Id = _store.Data.Subscriptions.Select(x => x.Id).DefaultIfEmpty(0).Max() + 1;
                _store.Data.Subscriptions.Add(subscription);
            }

            return _Container(context, me, "Prenumerata išsaugota.");
        }

        private static IResult _DeleteSubscription(HttpContext context)
        {
            var me = _User(context);
            if (me == null)
                return _Container(context, null, null);

            lock (_store.Gate)
            {
                var subscription = _SubscriptionNamed(me, _Query(context, "id"));
                if (subscription == null)
                    return _Container(context, me, "Prenumerata nerasta.");

                _store.Data.Subscriptions.Remove(subscription);
            }

            return _Container(context, me, "Prenumerata ištrinta.");
        }

        /// <summary>
        /// The search of the subscription an e-mail link names (ident), as a query string of the
        /// member filter; null when the member has no such subscription. The digest's date does not
        /// change the search.
        /// </summary>
        private static IResult _SubscriptionFilter(HttpContext context)
        {
            var me = _User(context);
            if (me == null)
                return _Container(context, null, null);

            string query;
            lock (_store.Gate)
            {
                var subscription = _SubscriptionNamed(me, _Query(context, "ident"));
                query = subscription == null ? null : _SearchQuery(subscription);
            }

            return _Container(context, me, query);
        }

        /// <summary>
        /// Members of a push or e-mail link, newest first: those of the subscription it names
        /// (ident; none when the member has no such subscription), registered since its day
        /// (data=YYYYMMDD) when given.
        /// </summary>
        private static IEnumerable<Member> _IdentMembers(HttpContext context, Member me, IEnumerable<Member> members)
        {
            var ident = _Query(context, "ident");
            if (!string.IsNullOrEmpty(ident))
            {
                var subscription = _SubscriptionNamed(me, ident);
                members = subscription == null ? Enumerable.Empty<Member>() : _Matching(subscription, members);
            }

            if (DateTime.TryParseExact(_Query(context, "data"), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var since))
                members = members.Where(x => x.Registered >= since);

            return members.OrderByDescending(x => x.Registered);
        }

        /// <summary>
        /// A member list's offer to subscribe to its search: shown when the list is searched by a
        /// subscription's kind of filter that the member has not subscribed to.
        /// </summary>
        private static void _SubscriptionNotice(HttpContext context, Member me, Dictionary<string, object> page)
        {
            var search = _SubscriptionOf(context, out _);
            var query = search == null ? string.Empty : _SearchQuery(search);
            bool subscribed;
            string city;
            lock (_store.Gate)
            {
                subscribed = _store.Data.Subscriptions.Any(x => x.MemberId == me.Id && _SearchQuery(x) == query);
                city = _CityText(search?.CityId ?? 0, _Cities());
            }

            var offered = query.Length > 0 && !subscribed;
            page["IsSubscribed"] = subscribed;
            page["SubscriptionTitle"] = offered ? $"Prenumeruok paiešką ({_SexText(search.Sex)}, {_AgeText(search)}, {city}) ir gauk naujas anketas el. paštu." : null;
            page["SubscriptionParams"] = offered ? query : null;
        }

        /// <summary>
        /// The subscription the request asks for, in the form's terms or the member filter's, or
        /// null and what is wrong with it. Female and Male both, or neither, are any sex.
        /// </summary>
        private static Subscription _SubscriptionOf(HttpContext context, out string error)
        {
            error = null;
            var female = _IsTrue(_Query(context, "Female"));
            var male = _IsTrue(_Query(context, "Male"));
            int.TryParse(_Query(context, "lytis"), out var sex);
            int.TryParse(_Query(context, "AgeFrom") ?? _Query(context, "amzius"), out var ageFrom);
            int.TryParse(_Query(context, "AgeTo") ?? _Query(context, "amzius2"), out var ageTo);
            int.TryParse(_Query(context, "CityId") ?? _Query(context, "vietove"), out var city);
            int.TryParse(_Query(context, "Period"), out var period);

            if (female || male)
                sex = female == male ? 0 : female ? 1 : 2;
            if (sex < 0 || sex > 2 || city < 0)
                error = "Neteisinga paieška.";
            else if (ageFrom != 0 && (ageFrom < SubscriptionAgeMin || ageFrom > SubscriptionAgeMax)
                     || ageTo != 0 && (ageTo < SubscriptionAgeMin || ageTo > SubscriptionAgeMax)
                     || ageTo != 0 && ageTo < ageFrom)
                error = "Neteisingai pasirinkote amžiaus rėžius";
            if (error != null)
                return null;

            return new Subscription
            {
                Sex = sex,
                AgeFrom = ageFrom,
                AgeTo = ageTo,
                CityId = city,
                Photo = _IsTrue(_Query(context, "Photo")) || _IsTrue(_Query(context, "nuotrauka")),
                Period = period == 1 ? 1 : 7
            };
        }

        /// <summary>
        /// The member's subscription with the id, or null.
        /// </summary>
        private static Subscription _SubscriptionNamed(Member me, string id)
        {
            return long.TryParse(id, out var value) ? _store.Data.Subscriptions.FirstOrDefault(x => x.Id == value && x.MemberId == me.Id) : null;
        }

        /// <summary>
        /// The subscription's search in the member filter's params (lytis, amzius, amzius2, vietove,
        /// nuotrauka), only those set.
        /// </summary>
        private static string _SearchQuery(Subscription subscription)
        {
            var parts = new List<string>();
            if (subscription.Sex > 0)
                parts.Add("lytis=" + subscription.Sex);
            if (subscription.AgeFrom > 0)
                parts.Add("amzius=" + subscription.AgeFrom);
            if (subscription.AgeTo > 0)
                parts.Add("amzius2=" + subscription.AgeTo);
            if (subscription.CityId > 0)
                parts.Add("vietove=" + subscription.CityId);
            if (subscription.Photo)
                parts.Add("nuotrauka=1");
            return string.Join("&", parts);
        }

        /// <summary>
        /// The members the subscription matches, by the member filter the lists use.
        /// </summary>
        private static IEnumerable<Member> _Matching(Subscription subscription, IEnumerable<Member> members)
        {
            var search = new DefaultHttpContext();
            search.Request.QueryString = new QueryString("?" + _SearchQuery(subscription));
            return _Filter(search, members);
        }

        /// <summary>
        /// The members' cities by id, by name.
        /// </summary>
        private static Dictionary<int, string> _Cities()
        {
            return _store.Data.Members.GroupBy(x => x.CityId).OrderBy(x => x.First().City, StringComparer.CurrentCulture)
                .ToDictionary(x => x.Key, x => x.First().City);
        }

        /// <summary>
        /// ListPropertyItem with the choices and the one selected, if any.
        /// </summary>
        private static object _Choices(Dictionary<int, string> values, int? selected)
        {
            return new { Selected = selected == null ? new int[0] : new[] { selected.Value }, Values = values, Help = (object)null, Descriptions = (object)null };
        }

        /// <summary>
        /// The choices after "any" (0).
        /// </summary>
        private static Dictionary<int, string> _WithAny(string any, Dictionary<int, string> values)
        {
            return new Dictionary<int, string> { [0] = any }.Concat(values).ToDictionary(x => x.Key, x => x.Value);
        }

        private static string _SexText(int sex)
        {
            return sex == 1 ? "Moterys" : sex == 2 ? "Vyrai" : "Moterys ir vyrai";
        }

        private static string _CityText(int city, Dictionary<int, string> cities)
        {
            return city == 0 ? "Visa Lietuva" : cities.GetValueOrDefault(city, "Vietovė " + city);
        }

        private static string _AgeText(Subscription subscription)
        {
            return subscription.AgeFrom > 0 && subscription.AgeTo > 0 ? $"{subscription.AgeFrom}–{subscription.AgeTo} m."
                : subscription.AgeFrom > 0 ? $"nuo {subscription.AgeFrom} m."
                : subscription.AgeTo > 0 ? $"iki {subscription.AgeTo} m."
                : "bet koks amžius";
        }
    }
}
