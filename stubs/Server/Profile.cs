// What a member does from another's profile beyond Friendship.cs: cancels a friend invitation,
// reports the member, rates their conversation, gives an epithet, opens their friends (the gallery:
// Galleries.cs). The profile (members/profile, Live.cs) shows what is between the viewer and the
// member from the same state (_Between).
using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Server
{
    public static partial class Program
    {
        /// <summary>
        /// What is between the viewer and a member, in MemberItem's names.
        /// </summary>
        private sealed class Relation
        {
            public bool IsFriend, IsFollowed, IsBlocked, IsInvited;
            /// <summary>
            /// The member has written to the viewer.
            /// </summary>
            public bool HasEverAnswered;
            /// <summary>
            /// Both have written to each other.
            /// </summary>
            public bool HasCommunicatedBefore;
            public bool IsQuestionGameVoted, IsQuestionGameVotedForMe;
            /// <summary>
            /// The thread and the member's last message in it while the viewer has not rated it;
            /// else null (the app hides the card).
            /// </summary>
            public object RateConversationButton;
            /// <summary>
            /// The epithet the viewer gave the member; 0 none (the app offers its picker).
            /// </summary>
            public int Epithet;
        }

        private static void _MapProfile(WebApplication app)
        {
            app.MapGet("/account/cancelinvite", (HttpContext context) => _WithMember(context, (me, other) =>
                _store.Data.Invites.Remove(_Invitation(me, other)) ? "Atšauktas kvietimas draugauti." : "Kvietimas nerastas."));
            app.MapGet("/account/report", (HttpContext context) => _WithMember(context, (me, other) =>
            {
                int.TryParse(_Query(context, "reason"), out var reason);
                _store.Data.Reports.Add(new Activity { From = me.Id, To = other.Id, SubType = reason, Text = _Query(context, "description"), Date = DateTime.Now });
                return "Pranešimas išsiųstas.";
            }));
            app.MapPost("/messages/rateconversation", (HttpContext context) => _WithMember(context, (me, other) => _RateConversation(context, me, other)));
            app.MapPost("/members/giveepithet", (HttpContext context) => _WithMember(context, (me, other) => _GiveEpithet(context, me, other)));
        }

        private static Relation _Between(Member viewer, Member member)
        {
            if (viewer.Id == member.Id)
                return new Relation();

            var fromMember = _store.Data.Messages.Where(x => x.From == member.Id && x.To == viewer.Id).OrderBy(x => x.Date).LastOrDefault();
            var fromViewer = _store.Data.Messages.Any(x => x.From == viewer.Id && x.To == member.Id);
            var rated = fromMember != null && _store.Data.Ratings.Any(x => x.From == viewer.Id && x.SubId == fromMember.ThreadId);
            return new Relation
            {
                IsFriend = _IsFriend(viewer, member),
                IsFollowed = _Marked(_store.Data.Follows, viewer, member),
                IsBlocked = _Marked(_store.Data.Blocks, viewer, member),
                IsInvited = _Invitation(viewer, member) != null,
                HasEverAnswered = fromMember != null,
                HasCommunicatedBefore = fromMember != null && fromViewer,
                IsQuestionGameVoted = _store.Data.GameVotes.Any(x => x.From == viewer.Id && x.To == member.Id),
                IsQuestionGameVotedForMe = _store.Data.GameVotes.Any(x => x.From == member.Id && x.To == viewer.Id),
                RateConversationButton = fromMember != null && fromViewer && !rated ? new { ThreadId = fromMember.ThreadId, MessageId = fromMember.Id } : null,
                Epithet = _store.Data.Epithets.FirstOrDefault(x => x.From == viewer.Id && x.To == member.Id)?.SubType ?? 0
            };
        }

        /// <summary>
        /// The member's rating (0 good, 1 neutral, 2 bad) of the thread with the other member,
        /// once a thread; only a thread both wrote in.
        /// </summary>
        private static string _RateConversation(HttpContext context, Member me, Member other)
        {
            long.TryParse(_Query(context, "threadId"), out var threadId);
            if (!int.TryParse(_Query(context, "rating"), out var rating) || rating < 0 || rating > 2
                || !(_Between(me, other).RateConversationButton is { }) || _store.Data.Messages.All(x => x.ThreadId != threadId || x.From != other.Id))
                return "Pokalbio įvertinti negalima.";

            _store.Data.Ratings.Add(new Activity { From = me.Id, To = other.Id, SubId = threadId, SubType = rating, Date = DateTime.Now });
            return "Ačiū, pokalbis įvertintas.";
        }

        /// <summary>
        /// The member gives the other an epithet ("type", one of the app's keys 1 to 10), once.
        /// </summary>
        private static string _GiveEpithet(HttpContext context, Member me, Member other)
        {
            if (!int.TryParse(_Query(context, "type"), out var type) || type < 1 || type > 10 || _Between(me, other).Epithet != 0)
                return "Emocijos nusiųsti negalima.";

            _store.Data.Epithets.Add(new Activity { From = me.Id, To = other.Id, SubType = type, Date = DateTime.Now });
            return "Emocija nusiųsta.";
        }
    }
}
