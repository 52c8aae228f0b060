// The message lists' filter beyond the member search's keys (Messages._FilteredThreads): rimti
// (the other member looks for a long relationship), vietove as the toolbar's "Mano vietovė" sends
// it ("1.{CityId}.50" a city, "3.{CountryId}" the country); the "Miestas, amžius" form
// (messages/filter).
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Server
{
    public static partial class Program
    {
        /// <summary>
        /// The Interested value of a member who looks for a long relationship.
        /// </summary>
        private const int InterestedLongRelationship = 15;

        private static void _MapChats(WebApplication app)
        {
            app.MapGet("/messages/filter", _InvitesFilter);
        }

        /// <summary>
        /// The threads whose other member passes rimti and a "kind.id[.km]" vietove.
        /// </summary>
        private static List<ThreadSummary> _MessageFilter(HttpContext context, List<ThreadSummary> threads)
        {
            if (_IsTrue(_Query(context, "rimti")))
                threads = threads.Where(x => x.Other.Properties.TryGetValue("Interested", out var value) && value == InterestedLongRelationship).ToList();

            var place = (_Query(context, "vietove") ?? string.Empty).Split('.');
            if (place.Length > 1 && int.TryParse(place[1], out var id))
                threads = threads.Where(x => place[0] == "1" ? x.Other.CityId == id : id == CountryId).ToList();

            return threads;
        }

        /// <summary>
        /// Badge types counted from the message threads: what scope=Messages answers.
        /// </summary>
        private static readonly int[] MessageBadges = { 1, 22, 23, 25 };

        /// <summary>
        /// The badges the scope asks for: Messages (or 2) only the message ones, else all.
        /// </summary>
        private static bool _InScope(HttpContext context, int type)
        {
            var scope = _Query(context, "scope");
            return !(scope == "Messages" || scope == "2") || MessageBadges.Contains(type);
        }
    }
}
