// The newsfeed's native parts (the feed itself is a web page): one entry with its comments
// (newsfeed/item), liking it (once a member; the author sees the like in the voting stats),
// deleting one's own entry, comments and stickers (the entry's author sees them in the comment
// stats), deleting one's own comment or any on one's own entry, reporting a comment, and the feed's
// filter form. newsfeed/item and newsfeed/filter are web pages too: asked without _ct=json they
// answer the page.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Server
{
    /// <summary>
    /// An entry of a member's feed; Type 1 link, 2 photo, 3 album, Data its JSON.
    /// </summary>
    public sealed class NewsfeedEntry
    {
        public long Id { get; set; }
        public int From { get; set; }
        public int Type { get; set; }
        public string Message { get; set; }
        public string Data { get; set; }
        public int MinutesAgo { get; set; }
        public List<int> Likes { get; set; } = new List<int>();
        /// <summary>
        /// Comments: SubId the comment's id, SubType its AttachmentType (0 text, 7 sticker).
        /// </summary>
        public List<Activity> Comments { get; set; } = new List<Activity>();
    }

    public static partial class Program
    {
        private static void _MapNewsfeed(WebApplication app)
        {
            app.MapGet("/newsfeed/item", (HttpContext context) => _IsJsonAsked(context) ? _NewsfeedItem(context) : _WebPage(context));
            app.MapGet("/newsfeed/filter", (HttpContext context) => _IsJsonAsked(context) ? _FilterForm(context) : _WebPage(context));
            app.MapGet("/newsfeed/like", (HttpContext context) => _WithEntry(context, _LikeEntry));
            app.MapGet("/newsfeed/delete", (HttpContext context) => _WithEntry(context, _DeleteEntry));
            app.MapPost("/newsfeed/createcomment", (HttpContext context) => _WithEntry(context, (me, entry) =>
                _Comment(me, entry, (_Query(context, "Text") ?? string.Empty).Trim(), 0), "Id"));
            app.MapGet("/newsfeed/emotion", (HttpContext context) => _WithEntry(context, (me, entry) =>
                long.TryParse(_Query(context, "pack"), out var pack) && long.TryParse(_Query(context, "name"), out var name) ? _Comment(me, entry, $"[{pack}-{name}]", AttachmentSticker) : null));
            app.MapGet("/newsfeed/deletecomment", (HttpContext context) => _WithEntry(context, (me, entry) => _DeleteComment(me, entry, _Query(context, "id")), "entryId"));
            _MapPhotoCompetitions(app);
        }

        private static bool _IsJsonAsked(HttpContext context)
        {
            return _Query(context, "_ct") == "json";
        }

        /// <summary>
        /// Runs the action on the entry the key names for the signed-in member; null data when
        /// there is no such entry or the action refuses.
        /// </summary>
        private static IResult _WithEntry(HttpContext context, Func<Member, NewsfeedEntry, object> action, string key = "id")
        {
            var me = _User(context);
            if (me == null)
                return _Container(context, null, null);

            object data = null;
            lock (_store.Gate)
            {
                var entry = long.TryParse(_Query(context, key), out var id) ? _store.Data.NewsfeedEntries.FirstOrDefault(x => x.Id == id) : null;
                if (entry != null)
                    data = action(me, entry);
            }

            return _Container(context, me, data);
        }

        /// <summary>
        /// NewsfeedFeedItem: the entry and a page of its comments, newest first.
        /// </summary>
        private static IResult _NewsfeedItem(HttpContext context)
        {
            return _WithEntry(context, (me, entry) =>
            {
                var comments = _Page(context, entry.Comments.OrderByDescending(x => x.SubId).Select(x => _CommentItem(x, entry, me)).ToList(), 20);
                // The thread's member: the entry's author.
                comments["Member"] = _ListItem(_store.Find(entry.From), null, me);
                return new
                {
                    Item = new
                    {
                        User = _ListItem(_store.Find(entry.From), null, me),
                        entry.Id,
                        entry.Type,
                        TotalComments = entry.Comments.Count,
                        TotalLikes = entry.Likes.Count,
                        entry.Data,
                        entry.Message,
                        Date = _DateText(DateTime.Now.AddMinutes(-entry.MinutesAgo))
                    },
                    Comments = comments
                };
            });
        }

        /// <summary>
        /// ThreadListItem of a comment: User its writer, OtherUser the entry's author.
        /// </summary>
        private static object _CommentItem(Activity comment, NewsfeedEntry entry, Member viewer)
        {
            var date = comment.Date == default ? DateTime.Now.AddMinutes(-comment.MinutesAgo) : comment.Date;
            return new
            {
                User = _ListItem(_store.Find(comment.From), null, viewer),
                OtherUser = _ListItem(_store.Find(entry.From), null, viewer),
                Id = comment.SubId,
                ThreadId = entry.Id,
                Message = comment.Text,
                Date = _DateText(date),
                DateTime = date,
                AttachmentType = comment.SubType,
                Attachment = comment.SubType == AttachmentSticker ? "{\"Width\":100,\"Height\":100}" : null,
                IsAnswered = comment.From == viewer.Id
            };
        }

        /// <summary>
        /// A like, once a member; another's like reaches the author as a vote (SubType 2) and the
        /// live "like".
        /// </summary>
        private static object _LikeEntry(Member me, NewsfeedEntry entry)
        {
            if (entry.Likes.Contains(me.Id))
                return "Jau pažymėjai, kad patinka.";

            entry.Likes.Add(me.Id);
            var author = _store.Find(entry.From);
            if (author != null && author.Id != me.Id)
            {
                _store.Data.Votes.Add(new Activity { From = me.Id, To = author.Id, SubType = 2, SubId = entry.Id, New = true, Date = DateTime.Now });
                _Publish(author, me, "like", true, new Dictionary<string, object> { ["Title"] = me.Name, ["Text"] = "Patiko tavo įrašas", ["Photo"] = _PhotoAddress(me) });
            }

            return string.Empty;
        }

        /// <summary>
        /// The author's own entry only.
        /// </summary>
        private static object _DeleteEntry(Member me, NewsfeedEntry entry)
        {
            if (entry.From != me.Id)
                return null;

            _store.Data.NewsfeedEntries.Remove(entry);
            return string.Empty;
        }

        /// <summary>
        /// A comment (not empty) or sticker; another's reaches the author in the comment stats
        /// (SubType 2) and as the live "comment".
        /// </summary>
        private static object _Comment(Member me, NewsfeedEntry entry, string text, int attachment)
        {
            if (text.Length == 0)
                return null;

            var now = DateTime.Now;
            var comment = new Activity
            {
                SubId = _store.Data.NewsfeedEntries.SelectMany(x => x.Comments).Select(x => x.SubId).DefaultIfEmpty(0).Max() + 1,
                From = me.Id,
                To = entry.From,
                SubType = attachment,
                Text = text,
                Date = now
            };
            entry.Comments.Add(comment);
            var author = _store.Find(entry.From);
            if (author != null && author.Id != me.Id)
            {
                _store.Data.Comments.Add(new Activity { From = me.Id, To = author.Id, SubType = 2, SubId = entry.Id, Text = attachment == 0 ? text : string.Empty, New = true, Date = now });
                _Publish(author, me, "comment", true, new Dictionary<string, object> { ["Title"] = me.Name, ["Text"] = "Pakomentavo tavo įrašą", ["Photo"] = _PhotoAddress(me) });
            }

            return _CommentItem(comment, entry, me);
        }

        /// <summary>
        /// One's own comment, or any on one's own entry; it leaves the author's comment stats too.
        /// </summary>
        private static object _DeleteComment(Member me, NewsfeedEntry entry, string id)
        {
            var comment = entry.Comments.FirstOrDefault(x => x.SubId.ToString() == id);
            if (comment == null || comment.From != me.Id && entry.From != me.Id)
                return null;

            entry.Comments.Remove(comment);
            _store.Data.Comments.RemoveAll(x => x.From == comment.From && x.SubType == 2 && x.SubId == entry.Id && x.Date == comment.Date);
            return string.Empty;
        }
    }
}
