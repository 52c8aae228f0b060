// What a thread shows around its messages: the other member as the thread sees them (answered
// at least once, refused), the VIP banner a non-VIP member gets while the last message is theirs
// and unread for 10 minutes (until closed), "Nesudomino" (the member refuses the other: the
// thread is hidden for the refusing member, the refused one may not write), the first-message
// idea (built from the other member's profile) and the report of a wrong profanity flag.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Server
{
    /// <summary>
    /// The state of the thread's cards, one per Store.
    /// </summary>
    public sealed class ThreadCards
    {
        /// <summary>
        /// Members who closed the VIP banner.
        /// </summary>
        public HashSet<int> VipBannerClosed { get; } = new HashSet<int>();
        /// <summary>
        /// From does not want to communicate with To.
        /// </summary>
        public List<Activity> Refusals { get; } = new List<Activity>();
        /// <summary>
        /// Messages reported as wrongly flagged, by id.
        /// </summary>
        public HashSet<long> ProfanityReports { get; } = new HashSet<long>();
        /// <summary>
        /// Members who hid the ero-club invitation or the suggestion.
        /// </summary>
        public HashSet<int> EroClubHidden { get; } = new HashSet<int>();
        public HashSet<int> SuggestionHidden { get; } = new HashSet<int>();
    }

    /// <summary>
    /// The cards on the top of a member's message lists (seeded): the ero-club invitation, a
    /// suggestion with its dr:// link, and the members who get each.
    /// </summary>
    public sealed class ListCards
    {
        public List<int> EroClubMembers { get; set; } = new List<int>();
        public Dictionary<string, object> EroClub { get; set; }
        public List<int> SuggestionMembers { get; set; } = new List<int>();
        public Dictionary<string, object> Suggestion { get; set; }
    }

    public static partial class Program
    {
        private static readonly ConditionalWeakTable<Store, ThreadCards> AllThreadCards = new ConditionalWeakTable<Store, ThreadCards>();

        private static ThreadCards _cards => AllThreadCards.GetValue(_store, _ => new ThreadCards());

        private static void _MapThreadCards(WebApplication app)
        {
            app.MapMethods("/messages/hidevipbanner", GetOrPost, (HttpContext context) => _WithMe(context, me => _cards.VipBannerClosed.Add(me.Id)));
            app.MapMethods("/messages/dontwanttocommunicateprofile", GetOrPost, (HttpContext context) => _WithMember(context, (me, other) =>
            {
                if (!_Refused(me, other))
                    _cards.Refusals.Add(new Activity { From = me.Id, To = other.Id, SubType = RefusalPlain, Date = DateTime.Now });
                foreach (var message in _MessagesOf(me).Where(x => x.From == other.Id || x.To == other.Id))
                    message.DeletedFor.Add(me.Id);
                return string.Empty;
            }));
            app.MapMethods("/messages/reportprofanity", GetOrPost, (HttpContext context) => _WithMessage(context, (me, message) =>
                message.To == me.Id && _cards.ProfanityReports.Add(message.Id) ? string.Empty : null));
            app.MapGet("/messages/firstmessagesuggestion", (HttpContext context) => _WithMember(context, _FirstMessageIdea));
            app.MapMethods("/messages/hideeroclub", GetOrPost, (HttpContext context) => _WithMe(context, me => _cards.EroClubHidden.Add(me.Id)));
            app.MapMethods("/messages/hidecustomsuggestion", GetOrPost, (HttpContext context) => _WithMe(context, me => _cards.SuggestionHidden.Add(me.Id)));
        }

        /// <summary>
        /// The signed-in member's act on their own state, under the state's lock.
        /// </summary>
        private static IResult _WithMe(HttpContext context, Action<Member> act)
        {
            var me = _User(context);
            if (me == null)
                return _Container(context, null, null);

            lock (_store.Gate)
            {
                act(me);
            }

            return _Container(context, me, string.Empty);
        }

        /// <summary>
        /// The list cards the member gets and has not hidden, on a list's page.
        /// </summary>
        private static void _ListCards(Member me, Dictionary<string, object> page)
        {
            var cards = _store.Data.ListCards ?? new ListCards();
            page["EroClubMessage"] = cards.EroClubMembers.Contains(me.Id) && !_cards.EroClubHidden.Contains(me.Id) ? cards.EroClub : null;
            page["CustomSuggestion"] = cards.SuggestionMembers.Contains(me.Id) && !_cards.SuggestionHidden.Contains(me.Id) ? cards.Suggestion : null;
        }

        private static bool _Refused(Member me, Member other)
        {
            return _cards.Refusals.Any(x => x.From == me.Id && x.To == other.Id);
        }

        /// <summary>
        /// MemberListItem of the other member as the thread shows them to me: whether the thread
        /// was answered (both have written among its messages: the first-message buttons go, photos
        /// may be sent), whether they refused me (the app then hides the form).
        /// </summary>
        private static Dictionary<string, object> _ThreadMember(Member other, Member me, List<Message> messages)
        {
            var item = _ListItem(other, null, me);
            var fields = item.GetType().GetProperties().ToDictionary(x => x.Name, x => x.GetValue(item));
            fields["IsAnsweredAtLeastOnce"] = messages.Any(x => x.From == me.Id) && messages.Any(x => x.From == other.Id);
            fields["DontWantToCommunicateId"] = _Refused(other, me) ? RefusalPlain : 0;
            return fields;
        }

        /// <summary>
        /// The app's MessagesVipBanner: First for a member who is not VIP, whose last message of
        /// the thread is 10 minutes old and unread, until the member closes it; else Hidden.
        /// </summary>
        private static int _VipBanner(Member me, List<Message> newestFirst)
        {
            var last = newestFirst.FirstOrDefault();
            return !me.IsVip && !_cards.VipBannerClosed.Contains(me.Id) && last != null && last.From == me.Id && !last.Read
                && last.Date <= DateTime.Now.AddMinutes(-10) ? 1 : 0;
        }

        /// <summary>
        /// Words that flag a message as negative (the app then hides it behind a warning).
        /// </summary>
        private static readonly string[] NegativeWords = { "kvailys", "kvailė", "idiotas" };

        /// <summary>
        /// A message with a negative word, unless its receiver reported the flag as wrong.
        /// </summary>
        private static bool _IsNegative(Message message)
        {
            return !_cards.ProfanityReports.Contains(message.Id)
                && NegativeWords.Any(x => (message.Text ?? string.Empty).Contains(x, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// A friend invitation's card (22) turns into the answer (25) once the invitation is gone;
        /// the rate-conversation buttons (34) into the answered card (35) once the viewer rated;
        /// the other's text into a translated one (39) while the viewer translates the thread.
        /// </summary>
        private static int _CardType(Message message, Member viewer)
        {
            return message.AttachmentType == 22 && _store.Data.Invites.All(x => x.From != message.From || x.To != message.To) ? 25
                : message.AttachmentType == 34 && _store.Data.Ratings.Any(x => x.From == viewer.Id && x.SubId == message.ThreadId) ? 35
                : _AutoTranslated(message, viewer) ? AttachmentTranslate
                : message.AttachmentType;
        }

        /// <summary>
        /// The message's text; the answered rate card's says how the viewer rated (the app draws
        /// that card as a text).
        /// </summary>
        private static string _CardText(Message message, Member viewer)
        {
            var rating = _CardType(message, viewer) == 35 ? _store.Data.Ratings.First(x => x.From == viewer.Id && x.SubId == message.ThreadId) : null;
            return rating == null ? _ShownText(message)
                : $"Pokalbį įvertinai: {(rating.SubType == 0 ? "draugiškas" : rating.SubType == 2 ? "nedraugiškas" : "neutralus")}.";
        }

        /// <summary>
        /// The card's JSON as it is now: an answered invitation says whether the two became
        /// friends; the game buttons whether the viewer voted for the other member; an album request
        /// whether it was answered; a translated text its translation.
        /// </summary>
        private static string _CardAttachment(Message message, Member viewer)
        {
            var other = message.From == viewer.Id ? message.To : message.From;
            return _CardType(message, viewer) == 25 ? JsonSerializer.Serialize(new { Accepted = _store.Data.Friends.Any(x => x.Contains(message.From) && x.Contains(message.To)) })
                : message.AttachmentType == 26 ? JsonSerializer.Serialize(new { QuestionGameVoted = _store.Data.GameVotes.Any(x => x.From == viewer.Id && x.To == other) })
                : message.AttachmentType == AttachmentAlbumRequest ? _AlbumRequestCard(message)
                : _AutoTranslated(message, viewer) ? _Translated(message.Text)
                : message.Attachment;
        }

        /// <summary>
        /// A first message made from the other member's profile: their interests and city.
        /// </summary>
        private static string _FirstMessageIdea(Member me, Member other)
        {
            var tag = _store.Data.Tags.FirstOrDefault(x => other.Tags.Contains(x.Id));
            return tag == null
                ? $"Labas, {other.Name}! Kaip gyvenasi {other.City}? Ką mėgsti veikti laisvalaikiu?"
                : $"Labas, {other.Name}! Matau, kad tau patinka {tag.Name.ToLowerInvariant()}. Kas tave tuo sudomino?";
        }
    }
}
