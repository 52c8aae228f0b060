// "Want to meet" votes: the game's swipes (questiongameplus/votev2) and a profile's heart
// (questiongameplus/vote). A yes is stored as a game vote and published to the member voted for
// as "questiongame": mutual when that member had voted yes first; a skip only takes the card out
// of the voter's deck. questiongameplus/updatefilter keeps the age range both tabs share.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Server
{
    public static partial class Program
    {
        private static void _MapGames(WebApplication app)
        {
            app.MapGet("/questiongameplus/votev2", _GameVoteAndNext);
            app.MapGet("/questiongameplus/vote", _GameVote);
            app.MapGet("/questiongameplus/updatefilter", _GameFilter);
        }

        /// <summary>
        /// The age range of both game tabs (one range a member), when a valid one is sent.
        /// </summary>
        private static IResult _GameFilter(HttpContext context)
        {
            var me = _User(context);
            if (me == null)
                return Results.Unauthorized();
            if (int.TryParse(_Query(context, "ageFrom"), out var from) && int.TryParse(_Query(context, "ageTo"), out var to) && from >= 18 && to >= from && to <= 70)
                lock (_store.Gate)
                {
                    me.GameAgeFrom = from;
                    me.GameAgeTo = to;
                }

            return _Json(string.Empty);
        }

        private static IResult _GameVoteAndNext(HttpContext context)
        {
            var me = _User(context);
            if (me == null)
                return Results.Unauthorized();
            if (int.TryParse(_Query(context, "valentineId"), out var id) && _store.Find(id) is { } other && other.Id != me.Id)
            {
                if (_Query(context, "vote") == "1")
                    _VoteYes(me, other);
                else
                    lock (_store.Gate)
                    {
                        me.GameSkipped.Add(other.Id);
                    }
            }

            return _QuestionGameMain(context);
        }

        private static IResult _GameVote(HttpContext context)
        {
            var me = _User(context);
            if (me == null)
                return _Container(context, null, null);
            if (!int.TryParse(_Query(context, "id"), out var id) || _store.Find(id) is not { } other || other.Id == me.Id)
                return _Container(context, me, "Narys nerastas.");

            return _Container(context, me, _VoteYes(me, other)
                ? "Abipusė simpatija! Jūs abu norite susitikti."
                : $"Narys pakviestas žaidime „Noriu susitikti“. Kai {other.Name} atsakys, sužinosi.");
        }

        /// <summary>
        /// The yes vote, once; true when it is mutual.
        /// </summary>
        private static bool _VoteYes(Member me, Member other)
        {
            bool mutual;
            lock (_store.Gate)
            {
                mutual = _store.Data.GameVotes.Any(x => x.From == other.Id && x.To == me.Id);
                if (_store.Data.GameVotes.Any(x => x.From == me.Id && x.To == other.Id))
                    return mutual;
                _store.Data.GameVotes.Add(new Activity { From = me.Id, To = other.Id, New = true, Date = DateTime.Now });
            }

            _Publish(other, me, "questiongame", true, new Dictionary<string, object>
            {
                ["Title"] = mutual ? $"Abipusė simpatija su {me.Name}!" : "Sužinok kas nori su tavimi susitikti!",
                ["Text"] = mutual ? "Jūs abu norite susitikti." : "Kažkas nori su tavimi susitikti.",
                // Covered until mutual: the photo blurred.
                ["Photo"] = mutual ? _PhotoAddress(me) : _PhotoAddress(me)?.Replace("//img.media.example/", "//img.media.example/blur/20/10/200x300/")
            });
            return mutual;
        }
    }
}
