// The thread's emotions: smileys (sent in the text), sticker categories and stickers
// (messages/smiles, messages/emotion), GIFs from the seeded Gifs (giphy/trending, giphy/search by
// title, messages/giphy). Photos (messages/sendimage, an "image" file) only once the other member
// has written in the thread. "Greitukas": the requests under the filter are its cards
// (messages/gamev2); an answer (messages/gamenext) deletes the thread for the member (not
// interested) or says "Labas!" (say hi); its popup shows until the member has answered a card.
// "Pokalbio santrauka" (messages/summary) is a plain stand-in: who wrote how many of the thread's
// messages and its most frequent longer words, a question on the first of them; it asks to be
// rated (messages/ratesummary) until the member has rated a summary of that thread.
// The message lists' filter beyond the member search's keys (Messages._FilteredThreads): rimti
// (the other member looks for a long relationship), vietove as the toolbar's "Mano vietovė" sends
// it ("1.{CityId}.50" a city, "3.{CountryId}" the country); the "Miestas, amžius" form
// (messages/filter).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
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
            app.MapGet("/messages/smiles", _Smiles);
            app.MapGet("/giphy/trending", () => _Json(_store.Data.Gifs.Select(_GifItem)));
            app.MapGet("/giphy/search", (HttpContext context) => _Json(_store.Data.Gifs.Where(x => _Matches(x.Title, _Query(context, "q") ?? string.Empty)).Select(_GifItem)));
            app.MapMethods("/messages/emotion", GetOrPost, (HttpContext context) => _SendMessage(context, (me, other) =>
            {
                long.TryParse(_Query(context, "pack"), out var pack);
                long.TryParse(_Query(context, "name"), out var name);
                var known = _store.Data.Smiles.Any(x => x.IsSticker && x.Emotions.Any(e => e.Pack == pack && e.Name == name));
                return known ? new Message { Text = $"[{pack}-{name}]", AttachmentType = AttachmentSticker, Attachment = "{\"Width\":150,\"Height\":150}" } : null;
            }));
            app.MapGet("/messages/summary", _Summary);
            app.MapMethods("/messages/ratesummary", GetOrPost, (HttpContext context) => _WithMember(context, (me, other) =>
            {
                _SummaryRatings.Add((me.Id, other.Id, _Query(context, "text")));
                return string.Empty;
            }));
            app.MapGet("/messages/gamev2", (HttpContext context) => _WithCards(context, me => { }));
            app.MapMethods("/messages/gamenext", GetOrPost, (HttpContext context) => _WithCards(context, me =>
            {
                long.TryParse(_Query(context, "threadId"), out var thread);
                if (_Query(context, "response") == SayHi)
                    _SendMessage(context, (_, other) => new Message { Text = "Labas!" });
                lock (_store.Gate)
                {
                    _QuickiePlayed.Add(me.Id);
                    if (_Query(context, "response") != SayHi)
                        _ForThread(me, thread);
                }
            }));
            app.MapGet("/messages/gamehelpinfo", (HttpContext context) => _User(context) is { } me
                ? _Json(new { IsVisible = true, IsPopupVisible = !_Played(me) })
                : Results.Unauthorized());
            app.MapPost("/messages/sendimage", async (HttpContext context) =>
            {
                var file = context.Request.HasFormContentType ? (await context.Request.ReadFormAsync()).Files.GetFile("image") : null;
                var size = file == null ? null : _ImageSize(file.OpenReadStream());
                using var data = new MemoryStream();
                if (size != null)
                    await file.CopyToAsync(data);
                return _SendMessage(context, (me, other) =>
                {
                    if (size == null || !_HasAnswered(other, me))
                        return null;
                    // Kept, and served as a gallery photo of its name.
                    var name = Guid.NewGuid().ToString("N");
                    lock (_store.Gate)
                        _KeepPhoto(name, data.ToArray());
                    return new Message { Text = string.Empty, AttachmentType = AttachmentPhoto, Attachment = JsonSerializer.Serialize(new { Name = name, size.Value.Width, size.Value.Height }) };
                });
            });
            app.MapMethods("/messages/giphy", GetOrPost, (HttpContext context) => _SendMessage(context, (me, other) =>
            {
                var gif = _store.Data.Gifs.FirstOrDefault(x => x.Id == _Query(context, "giphyId"));
                return gif == null ? null : new Message { Text = gif.Id, AttachmentType = AttachmentGiphy, Attachment = $"{{\"Width\":{gif.Width},\"Height\":{gif.Height}}}" };
            }));
        }

        /// <summary>
        /// The app's MessageAttachmentType of a sticker and of a GIF.
        /// </summary>
        private const int AttachmentSticker = 7, AttachmentGiphy = 20, AttachmentPhoto = 2, AttachmentSummary = -1;

        /// <summary>
        /// Summaries rated: the member, the thread's other member, the answer.
        /// </summary>
        private static readonly List<(int From, int To, string Text)> _SummaryRatings = new List<(int, int, string)>();

        /// <summary>
        /// The summary (AttachmentType -1) of the thread with member "id", computed from its
        /// messages; none for a thread without messages.
        /// </summary>
        private static IResult _Summary(HttpContext context)
        {
            var me = _User(context);
            if (me == null)
                return _Container(context, null, null);

            var other = _OtherMember(context, me);
            lock (_store.Gate)
            {
                var messages = other == null ? new List<Message>() : _MessagesOf(me).Where(x => x.From == other.Id || x.To == other.Id).Where(x => x.Status != StatusDeleted).ToList();
                if (messages.Count == 0)
                    return _Container(context, me, null);

                var words = messages.SelectMany(x => (x.Text ?? string.Empty).Split(' ', ',', '.', '!', '?'))
                    .Where(x => x.Length >= 4).GroupBy(x => x.ToLowerInvariant()).OrderByDescending(x => x.Count()).ThenBy(x => x.Key)
                    .Take(3).Select(x => x.Key).ToList();
                var summary = $"{me.Name} parašė {messages.Count(x => x.From == me.Id)}, {other.Name} – {messages.Count(x => x.From == other.Id)} žinučių." +
                    (words.Count == 0 ? string.Empty : $" Dažniausiai minėta: {string.Join(", ", words)}.");
                return _Container(context, me, new
                {
                    Id = 0,
                    User = _ListItem(other, null, me),
                    OtherUser = _ListItem(other, null, me),
                    messages[0].ThreadId,
                    Message = string.Empty,
                    DateTime = DateTime.Now,
                    AttachmentType = AttachmentSummary,
                    Attachment = JsonSerializer.Serialize(new
                    {
                        Summary = summary,
                        Questions = words.Take(1).Select(x => $"Papasakok daugiau apie „{x}“?").ToList(),
                        Rate = !_SummaryRatings.Any(x => x.From == me.Id && x.To == other.Id)
                    })
                });
            }
        }

        /// <summary>
        /// The app's MessagesGameResponseType SayHi.
        /// </summary>
        private const string SayHi = "2";

        /// <summary>
        /// Members who have answered a quickie card.
        /// </summary>
        private static readonly HashSet<int> _QuickiePlayed = new HashSet<int>();

        /// <summary>
        /// The quickie's cards after the act: the requests under the filter, newest first, the
        /// member "id" of messages/gamev2 first; Id is the thread's.
        /// </summary>
        private static IResult _WithCards(HttpContext context, Action<Member> act)
        {
            var me = _User(context);
            if (me == null)
                return _Container(context, null, null);

            act(me);
            lock (_store.Gate)
            {
                int.TryParse(_Query(context, "id"), out var first);
                var cards = _QuickieCards(context, me).OrderByDescending(x => x.Other.Id == first && context.Request.Path == "/messages/gamev2");
                return _Container(context, me, cards.Select(x => new
                {
                    Id = x.Last.ThreadId,
                    User = _ListItem(x.Other, null, me),
                    OtherUser = _ListItem(x.Other, null, me),
                    x.Last.ThreadId,
                    Message = _PreviewText(x.Last),
                    Date = _DateText(x.Last.Date),
                    DateTime = x.Last.Date,
                    IsNew = x.Unread > 0
                }).ToList());
            }
        }

        private static bool _Played(Member me)
        {
            lock (_store.Gate)
            {
                return _QuickiePlayed.Contains(me.Id);
            }
        }

        private static List<ThreadSummary> _QuickieCards(HttpContext context, Member me)
        {
            return _FilteredThreads(context, me, "Requests");
        }

        /// <summary>
        /// The member deletes the thread (not interested).
        /// </summary>
        private static void _ForThread(Member me, long thread)
        {
            foreach (var message in _MessagesOf(me).Where(x => x.ThreadId == thread).ToList())
                message.DeletedFor.Add(me.Id);
        }

        /// <summary>
        /// The other member has written to the member (in what the member has not deleted).
        /// </summary>
        private static bool _HasAnswered(Member other, Member me)
        {
            lock (_store.Gate)
            {
                return _MessagesOf(me).Any(x => x.From == other.Id && x.To == me.Id);
            }
        }

        /// <summary>
        /// SmileItem: without "id" the smileys (the first category that is not stickers) and the
        /// sticker categories; with a category's id, that category and its emotions.
        /// </summary>
        private static IResult _Smiles(HttpContext context)
        {
            var me = _User(context);
            if (me == null)
                return _Container(context, null, null);

            var smiles = _store.Data.Smiles;
            var category = long.TryParse(_Query(context, "id"), out var id) ? smiles.FirstOrDefault(x => x.Id == id) : smiles.FirstOrDefault(x => !x.IsSticker);
            if (category == null)
                return _Container(context, me, null);

            return _Container(context, me, new { Category = category, Categories = smiles.Where(x => x.IsSticker), category.Emotions });
        }

        /// <summary>
        /// GiphyItem: the GIF at Giphy's address for its id.
        /// </summary>
        private static object _GifItem(Gif gif)
        {
            return new { gif.Id, Url = $"https://i.giphy.com/media/{gif.Id}/200.gif", gif.Width, gif.Height };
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

    /// <summary>
    /// A category of smileys or stickers (the app's SmileCategoryItem) with its emotions.
    /// </summary>
    public sealed class SmileCategory
    {
        public long Id { get; set; }
        public string Title { get; set; }
        public bool IsSticker { get; set; }
        public long? DefaultPack { get; set; }
        public long? DefaultIcon { get; set; }
        public List<Smile> Emotions { get; set; } = new List<Smile>();
    }

    public sealed class Smile
    {
        public long Pack { get; set; }
        public long Name { get; set; }
        public string Emotion { get; set; }
        public string Unicode { get; set; }
    }

    /// <summary>
    /// A GIF as Giphy has it: its id, size and the title it is searched by.
    /// </summary>
    public sealed class Gif
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }
}
