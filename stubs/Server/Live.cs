// The site's real-time channel and what feeds it. A phone subscribes with a GET of
// /websync.ashx?channel=/app{id} and reads the answer as it streams: one CometMessage (JSON) a
// line, published when another member's call concerns the channel's member, unless that member
// turned the event's kind off (usersettings/cometnotifications). Profile views (members/profile)
// are one such call: each is stored as a visit and published as "watch".
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Channels;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Server
{
    public static partial class Program
    {
        /// <summary>
        /// The kinds of event a member may turn off, with their titles.
        /// </summary>
        private static readonly (string Name, string Title)[] CometSettings =
        {
            ("watch", "Anketos peržiūros"), ("vote", "Balsavimai"), ("like", "Patiktukai"), ("comment", "Komentarai"),
            ("message", "Žinutės"), ("gift", "Dovanos"), ("friendinvite", "Draugystės kvietimai"), ("questiongame", "Noriu susitikti")
        };

        private static void _MapLive(WebApplication app)
        {
            app.MapGet("/websync.ashx", _Subscribe);
            app.MapGet("/usersettings/cometnotifications", _CometNotifications);
            app.MapPost("/usersettings/cometnotifications", _SaveCometNotifications);
            app.MapGet("/members/profile", _Profile);
        }

        /// <summary>
        /// Streams the channel's messages, a line each, until the phone disconnects.
        /// </summary>
        private static async Task _Subscribe(HttpContext context)
        {
            var channel = _Query(context, "channel");
            if (string.IsNullOrEmpty(channel))
            {
                context.Response.StatusCode = StatusCodes.Status400BadRequest;
                return;
            }

            var store = _store;
            var queue = Channel.CreateUnbounded<string>();
            lock (store.Gate)
            {
                if (!store.Subscribers.TryGetValue(channel, out var list))
                    store.Subscribers[channel] = list = new List<Channel<string>>();
                list.Add(queue);
            }

            context.Response.ContentType = "application/x-ndjson";
            try
            {
                await context.Response.Body.FlushAsync(context.RequestAborted);
                await foreach (var line in queue.Reader.ReadAllAsync(context.RequestAborted))
                {
                    await context.Response.WriteAsync(line + "\n", context.RequestAborted);
                    await context.Response.Body.FlushAsync(context.RequestAborted);
                }
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                lock (store.Gate)
                {
                    store.Subscribers[channel].Remove(queue);
                }
            }
        }

        /// <summary>
        /// A CometMessage from the sender to the receiver's channel, unless the receiver turned
        /// its kind off.
        /// </summary>
        private static void _Publish(Member receiver, Member sender, string type, bool visible, Dictionary<string, object> properties)
        {
            lock (_store.Gate)
            {
                if (receiver.CometOff.Contains(type) || !_store.Subscribers.TryGetValue("/app" + receiver.Id, out var queues))
                    return;
                var message = JsonSerializer.Serialize(new
                {
                    SenderId = sender.Id,
                    ReceiverId = receiver.Id,
                    Guid = Guid.NewGuid().ToString(),
                    MessageType = type,
                    Visible = visible,
                    Properties = properties
                }, JsonOptions);
                foreach (var queue in queues)
                    queue.Writer.TryWrite(message);
            }
        }

        /// <summary>
        /// The member's photo on the image host, scheme-relative as the app takes a banner's.
        /// </summary>
        private static string _PhotoAddress(Member member)
        {
            return member.Photos.Count == 0 ? null : $"//img.media.example/nuotraukos/dideles/{member.Photo.Substring(0, 2)}/{member.Photo}";
        }

        private static IResult _CometNotifications(HttpContext context)
        {
            var me = _User(context);
            if (me == null)
                return _Container(context, null, null);

            lock (_store.Gate)
            {
                return _Container(context, me, CometSettings.Select(x => new { x.Title, SettingName = x.Name, IsChecked = !me.CometOff.Contains(x.Name), IsEnabled = true }).ToList());
            }
        }

        /// <summary>
        /// Each kind sent as True or False; a kind not sent keeps its value.
        /// </summary>
        private static IResult _SaveCometNotifications(HttpContext context)
        {
            var me = _User(context);
            if (me == null)
                return _Container(context, null, null);

            lock (_store.Gate)
            {
                foreach (var (name, _) in CometSettings)
                {
                    var value = _Query(context, name);
                    if (value == null)
                        continue;
                    if (_IsTrue(value))
                        me.CometOff.Remove(name);
                    else
                        me.CometOff.Add(name);
                }
            }

            return _Container(context, me, "Nustatymai išsaugoti.");
        }

        /// <summary>
        /// A member's profile (MemberItem); the view is the member's visit, unless the viewer
        /// browses invisibly, and is published to them as "watch".
        /// </summary>
        private static IResult _Profile(HttpContext context)
        {
            var me = _User(context);
            if (me == null)
                return _Container(context, null, null);
            if (!int.TryParse(_Query(context, "id"), out var id) || _store.Find(id) is not { } member || member.State == StateDeleted)
                return _Container(context, me, new { Id = id, IsDeleted = true });
            // A member who has not finished joining (basic, unconfirmed) has no profile to show.
            if (member.State != StateActive)
                return _Container(context, me, null);

            object item;
            lock (_store.Gate)
            {
                item = _MemberItem(member, me, context);
                if (member.Id == me.Id || me.InvisibleBrowse)
                    return _Container(context, me, item);
                _store.Data.Visits.Add(new Activity { From = me.Id, To = member.Id, New = true, Date = DateTime.Now });
            }

            _Publish(member, me, "watch", true, new Dictionary<string, object>
            {
                ["Title"] = me.Name,
                ["Text"] = "Peržiūrėjo tavo anketą",
                ["Photo"] = _PhotoAddress(me)
            });
            return _Container(context, me, item);
        }
    }
}
