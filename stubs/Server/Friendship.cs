// "Mano pažintys" and a member card's quick actions: friendships (both members' at once), friend
// invitations, marked and blocked members, per member. An invitation (account/befriends) is
// published to the invited member as "friendinvite"; accepting it makes the two friends. A block
// ends their friendship and invitations. Whether a member may write to another
// (messages/prewritecheckup) follows from the two members' states.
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
        /// The app's PreWriteCheckupResult.
        /// </summary>
        private const int WriteAllowed = 0, WriteRefused = 1, WritePhotoRequired = 2, WriteBlockedByVipFilter = 5, WriteIncompleteProfile = 7;

        /// <summary>
        /// The app's DontWantToCommunicateType shown with a refusal: the plain "not interested".
        /// </summary>
        private const int RefusalPlain = 4;

        private static void _MapFriendship(WebApplication app)
        {
            app.MapGet("/friendship/online", (HttpContext context) => _MemberList(context, (me, all) => all.Intersect(_ContactsOnline(me))));
            app.MapGet("/friendship/friends", (HttpContext context) => _MemberList(context, (me, all) => all.Where(x => _IsFriend(me, x))));
            app.MapGet("/friendship/followed", (HttpContext context) => _MemberList(context, (me, all) => _MarkedBy(_store.Data.Follows, me, all)));
            app.MapGet("/friendship/blocked", (HttpContext context) => _MemberList(context, (me, all) => _MarkedBy(_store.Data.Blocks, me, all)));
            app.MapGet("/friendship/invites", (HttpContext context) => _MemberList(context, (me, all) => all
                .Select(x => (Member: x, Invite: _Invitation(x, me))).Where(x => x.Invite != null)
                .OrderByDescending(x => x.Invite.Date).Select(x => x.Member)));
            app.MapGet("/friendship/filter", _InvitesFilter);

            app.MapGet("/account/befriends", (HttpContext context) => _WithMember(context, _BeFriends));
            app.MapGet("/account/agreeinvite", (HttpContext context) => _WithMember(context, _AgreeInvite));
            app.MapGet("/account/ignoreinvite", (HttpContext context) => _WithMember(context, _IgnoreInvite));
            app.MapGet("/account/follow", (HttpContext context) => _WithMember(context, (me, other) =>
                _Toggle(_store.Data.Follows, me, other, null)
                    ? "Narys įtrauktas į pažymėtų narių sąrašą."
                    : "Narys ištrintas iš pažymėtų narių sąrašo."));
            app.MapGet("/account/block", (HttpContext context) => _WithMember(context, (me, other) => _ToggleBlock(context, me, other)));

            app.MapGet("/messages/prewritecheckup", _PreWriteCheckup);
            app.MapGet("/messages/threadid", (HttpContext context) => _WithMember(context, (me, other) =>
                (_store.Data.Messages.FirstOrDefault(x => x.From == me.Id && x.To == other.Id || x.From == other.Id && x.To == me.Id)?.ThreadId ?? 0).ToString()));
        }

        /// <summary>
        /// The signed-in member's call about another active member ("id"): the answer's text, made
        /// under the state's lock.
        /// </summary>
        private static IResult _WithMember(HttpContext context, Func<Member, Member, string> act)
        {
            var me = _User(context);
            if (me == null)
                return _Container(context, null, null);

            var other = _OtherMember(context, me);
            if (other == null)
                return _Container(context, me, "Narys nerastas.");

            lock (_store.Gate)
            {
                return _Container(context, me, act(me, other));
            }
        }

        /// <summary>
        /// The active member named by "id", other than the signed-in one; else null.
        /// </summary>
        private static Member _OtherMember(HttpContext context, Member me)
        {
            return int.TryParse(_Query(context, "id"), out var id) && _store.Find(id) is { } other && other.Id != me.Id && other.State == StateActive ? other : null;
        }

        private static bool _IsFriend(Member a, Member b)
        {
            return _store.Data.Friends.Any(x => x.Count == 2 && x.Contains(a.Id) && x.Contains(b.Id));
        }

        /// <summary>
        /// The member marked (followed or blocked, by the list) the other.
        /// </summary>
        private static bool _Marked(List<Activity> list, Member me, Member other)
        {
            return list.Any(x => x.From == me.Id && x.To == other.Id);
        }

        /// <summary>
        /// Those of the members whom the member marked in the list, the latest first.
        /// </summary>
        private static IEnumerable<Member> _MarkedBy(List<Activity> list, Member me, IEnumerable<Member> members)
        {
            return list.Where(x => x.From == me.Id).OrderByDescending(x => x.Date).Join(members, x => x.To, x => x.Id, (_, member) => member);
        }

        private static Activity _Invitation(Member from, Member to)
        {
            return _store.Data.Invites.FirstOrDefault(x => x.From == from.Id && x.To == to.Id);
        }

        /// <summary>
        /// The member's friends and marked members who are online.
        /// </summary>
        private static IEnumerable<Member> _ContactsOnline(Member me)
        {
            return _Others(me).Where(x => x.ShownOnline && (_IsFriend(me, x) || _Marked(_store.Data.Follows, me, x)));
        }

        /// <summary>
        /// Marks the other member in the list, or takes the mark off; true when marked.
        /// </summary>
        private static bool _Toggle(List<Activity> list, Member me, Member other, Action<Activity> fill)
        {
            if (list.RemoveAll(x => x.From == me.Id && x.To == other.Id) > 0)
                return false;

            var mark = new Activity { From = me.Id, To = other.Id, Date = DateTime.Now };
            fill?.Invoke(mark);
            list.Add(mark);
            return true;
        }

        /// <summary>
        /// Blocks with the reason and description given, or unblocks; a block ends the two members'
        /// friendship and invitations.
        /// </summary>
        private static string _ToggleBlock(HttpContext context, Member me, Member other)
        {
            int.TryParse(_Query(context, "reason"), out var reason);
            if (!_Toggle(_store.Data.Blocks, me, other, x => { x.SubType = reason; x.Text = _Query(context, "description"); }))
                return "Narys atblokuotas.";

            _EndFriendship(me, other);
            _store.Data.Invites.RemoveAll(x => x.From == me.Id && x.To == other.Id || x.From == other.Id && x.To == me.Id);
            return "Narys užblokuotas.";
        }

        private static void _EndFriendship(Member a, Member b)
        {
            _store.Data.Friends.RemoveAll(x => x.Count == 2 && x.Contains(a.Id) && x.Contains(b.Id));
        }

        /// <summary>
        /// By the state: ends the friendship, cancels the member's invitation, accepts the other's,
        /// or invites (published to the other as "friendinvite"). Not while either blocks the other.
        /// </summary>
        private static string _BeFriends(Member me, Member other)
        {
            if (_Marked(_store.Data.Blocks, me, other) || _Marked(_store.Data.Blocks, other, me))
                return "Šio nario pakviesti draugauti negalima.";

            if (_IsFriend(me, other))
            {
                _EndFriendship(me, other);
                return "Draugystė nutraukta.";
            }

            if (_store.Data.Invites.Remove(_Invitation(me, other)))
                return "Atšauktas kvietimas draugauti.";

            if (_Invitation(other, me) != null)
                return _AgreeInvite(me, other);

            _store.Data.Invites.Add(new Activity { From = me.Id, To = other.Id, Date = DateTime.Now });
            _Publish(other, me, "friendinvite", true, new Dictionary<string, object>
            {
                ["Title"] = me.Name,
                ["Text"] = "Kviečia tave draugauti",
                ["Photo"] = _PhotoAddress(me)
            });
            return "Narys pakviestas draugauti.";
        }

        /// <summary>
        /// The other member's invitation accepted: the two are friends.
        /// </summary>
        private static string _AgreeInvite(Member me, Member other)
        {
            if (!_store.Data.Invites.Remove(_Invitation(other, me)))
                return "Kvietimas nerastas.";

            if (!_IsFriend(me, other))
                _store.Data.Friends.Add(new List<int> { other.Id, me.Id });
            return $"Jūs su {other.Name} dabar draugai.";
        }

        private static string _IgnoreInvite(Member me, Member other)
        {
            return _store.Data.Invites.Remove(_Invitation(other, me)) ? "Kvietimas atmestas." : "Kvietimas nerastas.";
        }

        /// <summary>
        /// PreWriteCheckupResponse, bare: refused while either member blocks the other; else the
        /// writer's profile must be complete and have a photo.
        /// </summary>
        private static IResult _PreWriteCheckup(HttpContext context)
        {
            var me = _User(context);
            if (me == null)
                return Results.Unauthorized();

            var other = _OtherMember(context, me);
            if (other == null)
                return _NotFound(context);

            int result;
            lock (_store.Gate)
            {
                result = _Marked(_store.Data.Blocks, me, other) || _Marked(_store.Data.Blocks, other, me) || _Refused(other, me) ? WriteRefused
                    : !me.ProfileComplete ? WriteIncompleteProfile
                    : me.Photos.Count == 0 ? WritePhotoRequired
                    : !_PassesVipFilter(other, me) ? WriteBlockedByVipFilter
                    : WriteAllowed;
            }

            return _Json(new { Result = result, DontWantToCommunicateId = result == WriteRefused ? RefusalPlain : 0, DontWantToCommunicateMessageId = 0 });
        }

        /// <summary>
        /// The invites filter's form (FilterItem) with the values the app sent (its "Friendship"
        /// filter): lytis, amzius, amzius2, vietove, vietovep.
        /// </summary>
        private static IResult _InvitesFilter(HttpContext context)
        {
            var me = _User(context);
            if (me == null)
                return _Container(context, null, null);

            int.TryParse(_Query(context, "lytis"), out var sex);
            var ageFrom = int.TryParse(_Query(context, "amzius"), out var from) && from >= 18 ? from : 18;
            var ageTo = int.TryParse(_Query(context, "amzius2"), out var to) && to >= 18 ? to : 99;
            int.TryParse(_Query(context, "vietove"), out var city);
            var ages = Enumerable.Range(18, 82).ToDictionary(x => x.ToString(), x => x.ToString());

            return _Container(context, me, new
            {
                Sex = sex,
                AgeFrom = new { Selected = new[] { ageFrom }, Values = ages },
                AgeTo = new { Selected = new[] { ageTo }, Values = ages },
                Locality = city > 0 ? city.ToString() : null,
                LocalityP = _Query(context, "vietovep"),
                LocationTitle = _store.Data.Members.FirstOrDefault(x => city > 0 && x.CityId == city)?.City
            });
        }
    }
}
