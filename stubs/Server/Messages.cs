// Conversations: one thread per pair of members, its messages with their states (read, liked,
// edited, deleted) and, per member, hidden (archived) or deleted threads. A thread is a request
// for its receiver until the receiver answers. A message sent is published to the receiver as
// "message", typing as "typing" (not shown), likes, edits and deletes as "message_reaction[_remove]",
// "message_edited" and "message_deleted". Calls the app posts are answered for GET too.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Server
{
    public static partial class Program
    {
        /// <summary>
        /// The app's MessageStatus.
        /// </summary>
        private const int StatusDelivered = 0, StatusEdited = 1, StatusDeleted = 2;

        /// <summary>
        /// Messages a page of a thread, newest first.
        /// </summary>
        public const int MessagePageSize = 12;

        /// <summary>
        /// The longest message the app lets a member send.
        /// </summary>
        public const int MessageMaxLength = 1500;

        private static readonly string[] GetOrPost = { "GET", "POST" };

        private static void _MapMessages(WebApplication app)
        {
            app.MapGet("/messages/indexv2", _Threads);
            app.MapGet("/messages/newestthreadid", _NewestThreadId);
            app.MapGet("/messages/profile", _Thread);
            app.MapMethods("/messages/send", GetOrPost, _Send);
            app.MapGet("/messages/message", (HttpContext context) => _WithMessage(context, (me, message) => _MessageItem(message, me)));
            app.MapGet("/messages/text", (HttpContext context) => _WithMessage(context, (me, message) => _ShownText(message)));
            app.MapMethods("/messages/edit", GetOrPost, (HttpContext context) => _WithMessage(context, (me, message) => _Edit(context, me, message)));
            app.MapMethods("/messages/delete", GetOrPost, (HttpContext context) => _WithMessage(context, _Delete));
            app.MapMethods("/messages/like", GetOrPost, (HttpContext context) => _WithMessage(context, (me, message) => _Like(me, message, true)));
            app.MapMethods("/messages/removelike", GetOrPost, (HttpContext context) => _WithMessage(context, (me, message) => _Like(me, message, false)));
            app.MapMethods("/messages/typing", GetOrPost, (HttpContext context) => _WithMember(context, (me, other) =>
            {
                _Publish(other, me, "typing", false, new Dictionary<string, object>());
                return string.Empty;
            }));
            app.MapMethods("/messages/seen", GetOrPost, (HttpContext context) => _WithMember(context, (me, other) =>
            {
                foreach (var message in _store.Data.Messages.Where(x => x.From == other.Id && x.To == me.Id))
                    message.Read = true;
                return string.Empty;
            }));
            app.MapMethods("/messages/hide", GetOrPost, (HttpContext context) => _ForThreads(context, "threadId", x => x.HiddenFor));
            app.MapMethods("/messages/remove", GetOrPost, (HttpContext context) => _ForThreads(context, "threadId", x => x.DeletedFor));
            app.MapMethods("/messages/hidemany", GetOrPost, (HttpContext context) => _ForThreads(context, "ids", x => x.HiddenFor));
            app.MapMethods("/messages/removemany", GetOrPost, (HttpContext context) => _ForThreads(context, "ids", x => x.DeletedFor));
            app.MapMethods("/messages/turnofffilter", GetOrPost, (HttpContext context) => _Container(context, _User(context), string.Empty));
        }

        private sealed class ThreadSummary
        {
            public Member Other;
            public Message Last;
            public int Unread;
            /// <summary>
            /// Only the other member wrote (since the member deleted the thread): a request until
            /// it is answered.
            /// </summary>
            public bool IsRequest;
            public bool OtherAnswered;
            /// <summary>
            /// The member hid (archived) it and nothing came since.
            /// </summary>
            public bool Hidden;
        }

        /// <summary>
        /// The messages of the member's threads the member has not deleted.
        /// </summary>
        private static IEnumerable<Message> _MessagesOf(Member me)
        {
            return _store.Data.Messages.Where(x => (x.From == me.Id || x.To == me.Id) && !x.DeletedFor.Contains(me.Id));
        }

        /// <summary>
        /// The member's threads, newest first; hidden ones only when archived is set.
        /// </summary>
        private static List<ThreadSummary> _ThreadsOf(Member me, bool archived = false)
        {
            return _MessagesOf(me)
                .GroupBy(x => x.ThreadId)
                .Select(thread => new ThreadSummary
                {
                    Other = _store.Find(thread.First().From == me.Id ? thread.First().To : thread.First().From),
                    Last = thread.OrderByDescending(x => x.Date).First(),
                    Unread = thread.Count(x => x.To == me.Id && !x.Read),
                    IsRequest = thread.All(x => x.To == me.Id),
                    OtherAnswered = thread.Any(x => x.From != me.Id),
                    Hidden = thread.OrderByDescending(x => x.Date).First().HiddenFor.Contains(me.Id)
                })
                .Where(x => x.Other != null && x.Hidden == archived)
                .OrderByDescending(x => x.Last.Date)
                .ToList();
        }

        /// <summary>
        /// The member's threads under the message filter, newest first: type Chats or UnreadChats
        /// (the member has written), Requests or UnreadRequests (only the other member has), any
        /// other type both. Filter: the member search's keys, neatsakytos (the last message is to
        /// the member), draugai (friends), archyvas (the hidden threads instead).
        /// </summary>
        private static List<ThreadSummary> _FilteredThreads(HttpContext context, Member me, string type)
        {
            var threads = _ThreadsOf(me, _IsTrue(_Query(context, "archyvas")));
            var others = _Filter(context, threads.Select(x => x.Other)).ToHashSet();
            threads = _MessageFilter(context, threads.Where(x => others.Contains(x.Other)).ToList());
            if (_IsTrue(_Query(context, "neatsakytos")))
                threads = threads.Where(x => x.Last.To == me.Id).ToList();
            if (_IsTrue(_Query(context, "draugai")))
                threads = threads.Where(x => _IsFriend(me, x.Other)).ToList();

            type ??= string.Empty;
            if (type.EndsWith("Chats", StringComparison.OrdinalIgnoreCase))
                threads = threads.Where(x => !x.IsRequest).ToList();
            else if (type.EndsWith("Requests", StringComparison.OrdinalIgnoreCase))
                threads = threads.Where(x => x.IsRequest).ToList();
            if (type.StartsWith("Unread", StringComparison.OrdinalIgnoreCase))
                threads = threads.Where(x => x.Unread > 0).ToList();

            return threads;
        }

        private static IResult _Threads(HttpContext context)
        {
            var me = _User(context);
            if (me == null)
                return _Container(context, null, null);

            List<ThreadSummary> all;
            List<object> items;
            lock (_store.Gate)
            {
                all = _ThreadsOf(me);
                items = _FilteredThreads(context, me, _Query(context, "type")).Select(x =>
                {
                    var other = _ListItem(x.Other, null, me);
                    return (object)new
                    {
                        User = other,
                        OtherUser = other,
                        x.Last.Id,
                        x.Last.Status,
                        x.Last.ThreadId,
                        Message = _PreviewText(x.Last),
                        Date = _DateText(x.Last.Date),
                        DateTime = x.Last.Date,
                        x.Last.AttachmentType,
                        x.Last.Attachment,
                        IsNew = x.Unread > 0,
                        IsNewReceiver = x.Last.From == me.Id && !x.Last.Read,
                        IsAnswered = x.Last.From == me.Id,
                        IsAnsweredAtLeastOnce = x.OtherAnswered && !x.IsRequest,
                        IsLastMessageOfTheThread = true
                    };
                }).ToList();
            }

            // The lists ask for page 0 first and build their header on CurrentPage 0.
            var page = _Page(context, items, 20, 0);
            page["UnreadCount"] = all.Count(x => x.Unread > 0);
            page["NotAnsweredCount"] = all.Count(x => x.Last.To == me.Id);
            lock (_store.Gate)
                page["GameCount"] = _QuickieCards(context, me).Count;
            // The requests' grid can't draw the list cards: the chats' list alone has them.
            if (!(_Query(context, "type") ?? string.Empty).EndsWith("Requests", StringComparison.OrdinalIgnoreCase))
                _ListCards(me, page);
            page["ImportantCount"] = 0;
            page["ChatsCount"] = all.Count(x => !x.IsRequest);
            page["RequestsCount"] = all.Count(x => x.IsRequest);

            return _Container(context, me, page);
        }

        /// <summary>
        /// The id of the member's newest thread under the filter, empty when there is none: the
        /// lists reload when it changes.
        /// </summary>
        private static IResult _NewestThreadId(HttpContext context)
        {
            var me = _User(context);
            if (me == null)
                return _Container(context, null, null);

            ThreadSummary newest;
            lock (_store.Gate)
            {
                newest = _FilteredThreads(context, me, null).FirstOrDefault();
            }

            return _Container(context, me, newest == null ? string.Empty : newest.Last.ThreadId.ToString());
        }

        /// <summary>
        /// The thread with member "id" (MessageListPaginator): its messages newest first, a page
        /// from page 1 (0 is the first too).
        /// </summary>
        private static IResult _Thread(HttpContext context)
        {
            var me = _User(context);
            if (me == null)
                return _Container(context, null, null);

            var other = _OtherMember(context, me);
            if (other == null)
                return _Container(context, me, null);

            Dictionary<string, object> page;
            lock (_store.Gate)
            {
                var messages = _MessagesOf(me).Where(x => x.From == other.Id || x.To == other.Id).OrderByDescending(x => x.Date).ToList();
                page = _Page(context, messages.Select(x => _MessageItem(x, me)).ToList(), MessagePageSize);
                page["Member"] = _ThreadMember(other, me, messages);
                page["VipBanner"] = _VipBanner(me, messages);
                page["IsFirstMessageSuggestionActive"] = messages.All(x => x.From != me.Id);
            }

            page["ThreadLock"] = null;
            page["IsVipMailButtonVisible"] = false;
            page["IsVipMailActive"] = false;
            page["IsMessageEditingForVipMembersOnly"] = true;
            page["IsVipMailBannerVisible"] = false;
            page["MemberLockTimeLeft"] = null;
            page["Heading"] = null;
            page["IsTranslateEnabled"] = me.TranslatedWith.Contains(other.Id);

            return _Container(context, me, page);
        }

        /// <summary>
        /// ThreadListItem of one message as the viewer sees it: User the sender, OtherUser the
        /// other member of the thread.
        /// </summary>
        private static object _MessageItem(Message message, Member viewer, bool quote = true)
        {
            var sender = _store.Find(message.From);
            var other = _store.Find(message.From == viewer.Id ? message.To : message.From);
            var quoted = quote && message.QuotedId != null ? _store.Data.Messages.FirstOrDefault(x => x.Id == message.QuotedId) : null;
            var lastRead = _store.Data.Messages.Where(x => x.ThreadId == message.ThreadId && x.From == viewer.Id && x.Read).OrderByDescending(x => x.Date).FirstOrDefault();
            // As the lists have the thread: the viewer has written (a chat, no request), both have.
            var thread = _MessagesOf(viewer).Where(x => x.ThreadId == message.ThreadId).ToList();
            var answered = thread.Any(x => x.From == viewer.Id);

            return new
            {
                User = _ListItem(sender, null, viewer),
                OtherUser = _ListItem(other, null, viewer),
                message.Id,
                message.Status,
                message.ThreadId,
                message.AdId,
                Message = _CardText(message, viewer),
                Date = _DateText(message.Date),
                DateTime = message.Date,
                AttachmentType = _CardType(message, viewer),
                Attachment = _CardAttachment(message, viewer),
                IsNegative = _IsNegative(message),
                IsLiked = message.Liked,
                IsNew = message.To == viewer.Id && !message.Read,
                IsNewReceiver = message.From == viewer.Id && !message.Read,
                IsAnswered = message.From == viewer.Id,
                IsReceiverAnsweredAtLeastOnce = answered,
                IsAnsweredAtLeastOnce = answered && thread.Any(x => x.From != viewer.Id),
                QuotedMessage = quoted == null ? null : _MessageItem(quoted, viewer, false),
                IsLastReceiverReadMessage = lastRead == message
            };
        }

        /// <summary>
        /// The text, a deleted message's a notice (never empty: the app draws the notice only over
        /// a text).
        /// </summary>
        private static string _ShownText(Message message)
        {
            return message.Status == StatusDeleted ? "Žinutė ištrinta" : message.Text;
        }

        /// <summary>
        /// The lists' preview of the message: its text, an administration message's markup
        /// ([text]…[/text], [btn=…]…[/btn]) as its plain text.
        /// </summary>
        private static string _PreviewText(Message message)
        {
            return message.AdId == null ? _ShownText(message) : Regex.Replace(_ShownText(message), @"\[btn=[^\]]*\].*?\[/btn\]|\[/?text\]", string.Empty).Trim();
        }

        /// <summary>
        /// Sends "message" (up to MessageMaxLength characters, not empty) to member "id".
        /// </summary>
        private static IResult _Send(HttpContext context)
        {
            var text = (_Query(context, "message") ?? string.Empty).Trim();
            return _SendMessage(context, (me, other) => text.Length == 0 || text.Length > MessageMaxLength ? null : new Message { Text = text });
        }

        /// <summary>
        /// Sends the message made (null: refused) to member "id", quoting quotedMessageId of their
        /// thread when given; refused (no message) when either blocked the other or the receiver's
        /// VIP filter keeps the sender out, as messages/prewritecheckup tells. The receiver
        /// gets the live "message".
        /// </summary>
        private static IResult _SendMessage(HttpContext context, Func<Member, Member, Message> make)
        {
            var me = _User(context);
            if (me == null)
                return _Container(context, null, null);

            var other = _OtherMember(context, me);
            var message = other == null ? null : make(me, other);
            if (message == null)
                return _Container(context, me, null);

            object item;
            lock (_store.Gate)
            {
                if (_Marked(_store.Data.Blocks, me, other) || _Marked(_store.Data.Blocks, other, me) || _Refused(other, me) || !_PassesVipFilter(other, me))
                    return _Container(context, me, null);

                long.TryParse(_Query(context, "quotedMessageId"), out var quotedId);
                message = _AddMessage(me, other, message.Text, message.AttachmentType, message.Attachment);
                message.QuotedId = _store.Data.Messages.Any(x => x.Id == quotedId && x.ThreadId == message.ThreadId) ? quotedId : null;
                item = _MessageItem(message, me);
            }

            _Publish(other, me, "message", true, _MessageProperties(message, me, message.Text));
            return _Container(context, me, item);
        }

        /// <summary>
        /// A new message from me to the other member in their thread (a new thread when none);
        /// under the state's lock.
        /// </summary>
        private static Message _AddMessage(Member me, Member other, string text, int attachmentType = 0, string attachment = null)
        {
            var message = new Message
            {
                Id = _store.Data.Messages.Select(x => x.Id).DefaultIfEmpty(0).Max() + 1,
                ThreadId = _store.Data.Messages.FirstOrDefault(x => x.From == me.Id && x.To == other.Id || x.From == other.Id && x.To == me.Id)?.ThreadId
                    ?? _store.Data.Messages.Select(x => x.ThreadId).DefaultIfEmpty(1000).Max() + 1,
                From = me.Id,
                To = other.Id,
                Text = text,
                Date = DateTime.Now,
                AttachmentType = attachmentType,
                Attachment = attachment
            };
            _store.Data.Messages.Add(message);
            return message;
        }

        private static Dictionary<string, object> _MessageProperties(Message message, Member sender, string text = null)
        {
            var properties = new Dictionary<string, object>
            {
                ["MessageId"] = message.Id.ToString(),
                ["ThreadId"] = message.ThreadId.ToString()
            };
            if (text != null)
            {
                properties["Title"] = sender.Name;
                properties["Text"] = text;
                properties["Photo"] = _PhotoAddress(sender);
            }

            return properties;
        }

        /// <summary>
        /// The signed-in member's call about a message ("id") of one of the member's threads
        /// ("threadId"): the answer's data, made under the state's lock.
        /// </summary>
        private static IResult _WithMessage(HttpContext context, Func<Member, Message, object> act)
        {
            var me = _User(context);
            if (me == null)
                return _Container(context, null, null);

            long.TryParse(_Query(context, "id"), out var id);
            long.TryParse(_Query(context, "threadId"), out var threadId);
            lock (_store.Gate)
            {
                var message = _MessagesOf(me).FirstOrDefault(x => x.Id == id && x.ThreadId == threadId);
                return _Container(context, me, message == null ? null : act(me, message));
            }
        }

        /// <summary>
        /// The sender's own message, by a VIP member: the new text, published as "message_edited".
        /// </summary>
        private static object _Edit(HttpContext context, Member me, Message message)
        {
            var text = (_Query(context, "text") ?? string.Empty).Trim();
            if (message.From != me.Id || !me.IsVip || message.Status == StatusDeleted || text.Length == 0 || text.Length > MessageMaxLength)
                return null;

            message.Text = text;
            message.Status = StatusEdited;
            _Publish(_store.Find(message.To), me, "message_edited", false, _MessageProperties(message, me));
            return text;
        }

        /// <summary>
        /// The sender's own message, by a VIP member: deleted for both, published as
        /// "message_deleted".
        /// </summary>
        private static object _Delete(Member me, Message message)
        {
            if (message.From != me.Id || !me.IsVip)
                return null;

            message.Status = StatusDeleted;
            _Publish(_store.Find(message.To), me, "message_deleted", false, _MessageProperties(message, me));
            return string.Empty;
        }

        /// <summary>
        /// The receiver likes a message or takes the like back; the sender gets the reaction.
        /// </summary>
        private static object _Like(Member me, Message message, bool like)
        {
            if (message.To != me.Id || message.Status == StatusDeleted)
                return null;

            message.Liked = like;
            _Publish(_store.Find(message.From), me, like ? "message_reaction" : "message_reaction_remove", false, _MessageProperties(message, me));
            return string.Empty;
        }

        /// <summary>
        /// Hides or deletes, for the signed-in member only, the member's threads named by key (one
        /// value or several): the messages in them now get the member in the set.
        /// </summary>
        private static IResult _ForThreads(HttpContext context, string key, Func<Message, HashSet<int>> set)
        {
            var me = _User(context);
            if (me == null)
                return _Container(context, null, null);

            var ids = context.Request.Query[key].SelectMany(x => x.Split(',', StringSplitOptions.RemoveEmptyEntries))
                .Select(x => long.TryParse(x, out var id) ? id : 0).ToHashSet();
            lock (_store.Gate)
            {
                foreach (var message in _MessagesOf(me).Where(x => ids.Contains(x.ThreadId)))
                    set(message).Add(me.Id);
            }

            return _Container(context, me, string.Empty);
        }
    }
}
