// "Want to meet" votes: the game's swipes (questiongameplus/votev2) and a profile's heart
// (questiongameplus/vote). A yes is stored as a game vote and published to the member voted for
// as "questiongame": mutual when that member had voted yes first; a skip only takes the card out
// of the voter's deck. questiongameplus/updatefilter keeps the age range both tabs share.
// The casual games' catalogue: categories (games/index; one of Id 0 or below is a keyword whose
// games games/keyword lists by the title's slug), a category's games (games/list) and a game's
// address (games/load: a page of the site, or an outside address as it is).
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Server
{
    /// <summary>
    /// A casual game (Category its category's Id, Path its address) or, with Category 0, a
    /// category.
    /// </summary>
    public sealed class GameItem
    {
        public long Id { get; set; }
        public string Title { get; set; }
        public string Photo { get; set; }
        public long Category { get; set; }
        public List<string> Keywords { get; set; } = new List<string>();
        public string Path { get; set; }
    }

    public static partial class Program
    {
        private static void _MapGames(WebApplication app)
        {
            app.MapGet("/questiongameplus/votev2", _GameVoteAndNext);
            app.MapGet("/questiongameplus/vote", _GameVote);
            app.MapGet("/questiongameplus/updatefilter", _GameFilter);
            // The would-like and be-mine games are pages of the site, which keep no plays here: each
            // member is still to be played (type 0, the game's own title).
            app.MapGet("/wouldlike/game/getuserstate", () => _Json(new { type = 0, text = string.Empty }));
            app.MapGet("/beminegame/getuserstate", (HttpContext context) => _Container(context, _User(context), new { type = 0, text = string.Empty }));
            app.MapGet("/games/index", (HttpContext context) => _GameList(context, x => x.Category == 0));
            app.MapGet("/games/list", (HttpContext context) => _GameList(context, x => x.Category != 0 && x.Category.ToString() == _Query(context, "id")));
            app.MapGet("/games/keyword", (HttpContext context) => _GameList(context, x => x.Category != 0 && x.Keywords.Contains(_Query(context, "name"))));
            app.MapGet("/games/load", _GameAddress);
        }

        /// <summary>
        /// PhotoListPaginator of the games (or categories) chosen, as AlbumListItems.
        /// </summary>
        private static IResult _GameList(HttpContext context, Func<GameItem, bool> select)
        {
            var me = _User(context);
            if (me == null)
                return _Container(context, null, null);

            var games = _store.Data.Games;
            var list = games.Where(select).Select(x => (object)new { x.Id, x.Title, x.Photo, Total = games.Count(game => game.Category == x.Id), Type = 1, IsAllowed = true }).ToList();
            var page = _Page(context, list, 30);
            page["PublicAlbumCount"] = list.Count;
            return _Container(context, me, page);
        }

        private static IResult _GameAddress(HttpContext context)
        {
            var me = _User(context);
            if (me == null)
                return _Container(context, null, null);

            var game = _store.Data.Games.FirstOrDefault(x => x.Category != 0 && x.Id.ToString() == _Query(context, "id"));
            var address = game == null || game.Path.StartsWith("https://") ? game?.Path : $"{context.Request.Scheme}://{context.Request.Host}{game.Path}";
            return _Container(context, me, address);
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
