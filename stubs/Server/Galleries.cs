// Photo galleries: members' albums with their photos, likes and comments; who may see an album
// (open, friends only, only the owner, by permission, for credits) and the requests and payments
// that open a locked one (each leaves a card in the owner's thread). Lists: the newest and top
// albums (with the Album filter), a member's albums, an album's photos, a photo with its comments.
// A like and a comment also reach the owner's stats (voting/index2, comments/index) and live
// channel. An upload below 500x500 is refused; by this stand-in's rule a photo more than twice as
// wide as it is tall is "unsafe" and goes to the owner's album "Paslaptingos nuotraukos" (seen only
// by permission).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace Server
{
    public sealed class Album
    {
        public long Id { get; set; }
        public int Owner { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// Who sees it (the form's keys): 1 everybody, 2 friends, 3 by permission, 4 only the
        /// owner, 5 for Price credits.
        /// </summary>
        public int Visible { get; set; } = 1;
        public int Price { get; set; }
        /// <summary>
        /// Who reads and who writes comments: 1 everybody, 2 friends, 3 only the owner.
        /// </summary>
        public int CommentsRead { get; set; } = 1;
        public int CommentsWrite { get; set; } = 1;
        /// <summary>
        /// The app's AlbumType: 0 the member's own, 4 "Paslaptingos nuotraukos".
        /// </summary>
        public int AlbumType { get; set; }
        public long Cover { get; set; }
    }

    public sealed class AlbumPhoto
    {
        public long Id { get; set; }
        public long Album { get; set; }
        public string Name { get; set; }
        public int MinutesAgo { get; set; }
        public List<int> Likes { get; set; } = new List<int>();
        public DateTime Date { get; set; }
    }

    /// <summary>
    /// A photo's comment: text, or a sticker's pack and name.
    /// </summary>
    public sealed class PhotoComment
    {
        public long Id { get; set; }
        public long Photo { get; set; }
        public int From { get; set; }
        public string Text { get; set; }
        public bool Sticker { get; set; }
        public int MinutesAgo { get; set; }
        public DateTime Date { get; set; }
    }

    public static partial class Program
    {
        private const int VisibleAll = 1, VisibleFriends = 2, VisibleByPermission = 3, VisibleOnlyMe = 4, VisiblePaid = 5;
        // The app's MessageAttachmentType of the cards a request and a payment leave.
        private const int AttachmentAlbumRequest = 8, AttachmentPaidAlbum = 10;
        // The app's AlbumPermissionType.
        private const int TypeAllowed = 1, TypeNeedPermission = 2, TypeRequestSent = 3, TypeFriendsOnly = 4, TypeOnlyMe = 5, TypeNeedToPay = 6, TypeRequestDenied = 7;
        // AlbumAccess: SubType of a request (pending, granted, denied) or a payment.
        private const int AccessPending = 0, AccessGranted = 1, AccessDenied = 2, AccessPaid = 3;
        private const int AlbumTypeSecret = 4;
        private const string SecretAlbumTitle = "Paslaptingos nuotraukos";
        private const int AlbumPageSize = 20;
        private const int MinPhotoSide = 500;

        private static void _MapGalleries(WebApplication app)
        {
            var now = DateTime.Now;
            var data = app.Services.GetRequiredService<Store>().Data;
            foreach (var photo in data.AlbumPhotos)
                photo.Date = now.AddMinutes(-photo.MinutesAgo);
            foreach (var comment in data.PhotoComments)
                comment.Date = now.AddMinutes(-comment.MinutesAgo);
            foreach (var access in data.AlbumAccess)
                access.Date = now.AddMinutes(-access.MinutesAgo);

            app.MapGet("/gallery/new", (HttpContext context) => _AlbumList(context, (me, all) => _Listed(context, me, all).OrderByDescending(x => _PhotosOf(x).Max(p => p.Date))));
            app.MapGet("/gallery/top", (HttpContext context) => _AlbumList(context, (me, all) => _Listed(context, me, all).OrderByDescending(x => _PhotosOf(x).Sum(p => p.Likes.Count)).ThenBy(x => x.Id)));
            app.MapGet("/gallery/profile", (HttpContext context) => _AlbumList(context, (me, all) => _OfMember(context, me, all)));
            app.MapGet("/gallery/profilealbums", (HttpContext context) => _AlbumList(context, (me, all) => _OfMember(context, me, all)));
            app.MapGet("/gallery/requestfilter", (HttpContext context) => _AlbumList(context, (me, all) => all.Where(x => x.Owner == me.Id)));
            app.MapGet("/gallery/filter", _FilterForm);
            app.MapGet("/account/defaultsearchvalues", () => _Json(new { AgeFrom = SearchAgeFrom, AgeTo = SearchAgeTo, Sex = 0 }));
            app.MapGet("/gallery/album", (HttpContext context) => _AlbumPhotoList(context, true));
            app.MapGet("/gallery/albumphotos", (HttpContext context) => _AlbumPhotoList(context, false));
            app.MapGet("/gallery/selectprofilephoto", _OwnPhotos);
            app.MapGet("/gallery/dynamicalbum", (HttpContext context) => _AlbumPhotoList(context, false, "list"));
            app.MapGet("/gallery/photo", _Photo);
            app.MapGet("/gallery/like", (HttpContext context) => _OnPhoto(context, "id", _Like));
            app.MapMethods("/gallery/createcomment", GetOrPost, (HttpContext context) => _Comment(context, "PhotoId", _Query(context, "Text"), false));
            app.MapGet("/gallery/emotion", (HttpContext context) => _Comment(context, "id", $"{_Query(context, "pack")}-{_Query(context, "name")}", true));
            app.MapGet("/gallery/deletecomment", (HttpContext context) => _OnPhoto(context, "photoId", (me, photo, album) => _DeleteComment(context, me, photo, album)));
            app.MapMethods("/comments/report", GetOrPost, _ReportComment);
            app.MapMethods("/gallery/createalbum", GetOrPost, (HttpContext context) => _AlbumForm(context, "Title"));
            app.MapMethods("/gallery/changetitle", GetOrPost, (HttpContext context) => _AlbumForm(context, "Title"));
            app.MapMethods("/gallery/changepermissions", GetOrPost, (HttpContext context) => _AlbumForm(context, "VisiblePermission"));
            app.MapGet("/gallery/deletealbum", (HttpContext context) => _OnAlbum(context, "id", true, (me, album) =>
            {
                _store.Data.AlbumPhotos.RemoveAll(x => x.Album == album.Id);
                _store.Data.Albums.Remove(album);
                return "Albumas ištrintas.";
            }));
            app.MapGet("/gallery/delete", (HttpContext context) => _OnAlbum(context, "albumId", true, (me, album) =>
                _store.Data.AlbumPhotos.RemoveAll(x => x.Album == album.Id && x.Id.ToString() == _Query(context, "id")) > 0 ? "Nuotrauka ištrinta." : "Nuotrauka nerasta."));
            app.MapGet("/gallery/setalbumcover", (HttpContext context) => _OnAlbum(context, "album", true, (me, album) =>
            {
                var photo = _PhotosOf(album).FirstOrDefault(x => x.Id.ToString() == _Query(context, "photo"));
                if (photo == null)
                    return "Nuotrauka nerasta.";
                album.Cover = photo.Id;
                return "Nuotrauka rodoma albumo viršelyje.";
            }));
            // As a Func, not a RequestDelegate (which would drop the answer).
            app.MapPost("/upload/albumupload", (Func<HttpContext, Task<IResult>>)_AlbumUpload);
            app.MapPost("/gallery/posttowall", (HttpContext context) => _OnAlbum(context, "albumId", true, (me, album) => "OK", x => new { Success = x == "OK" }));
            app.MapMethods("/gallery/sendrequest", GetOrPost, (HttpContext context) => _OnAlbum(context, "Id", false, _SendRequest));
            app.MapGet("/gallery/payforalbumpermission", (HttpContext context) => _OnAlbum(context, "id", false, _PayForAlbum));
            app.MapGet("/gallery/requests", (HttpContext context) => _Requests(context, AccessPending));
            app.MapGet("/gallery/openedrequests", (HttpContext context) => _Requests(context, AccessGranted));
            app.MapGet("/gallery/allowalbumview", (HttpContext context) => _AnswerRequest(context, AccessGranted));
            app.MapGet("/gallery/denyalbumview", (HttpContext context) => _AnswerRequest(context, AccessDenied));
        }

        #region === Who sees what ===

        private static List<AlbumPhoto> _PhotosOf(Album album)
        {
            return _store.Data.AlbumPhotos.Where(x => x.Album == album.Id).OrderByDescending(x => x.Date).ThenByDescending(x => x.Id).ToList();
        }

        /// <summary>
        /// The album as the viewer may reach it: the app's AlbumPermissionType. The owner gets
        /// the kind of lock; "Paslaptingos nuotraukos" is seen by permission. A denied request may
        /// be asked again after 24 hours.
        /// </summary>
        private static int _Type(Member viewer, Album album)
        {
            var visible = album.AlbumType == AlbumTypeSecret ? VisibleByPermission : album.Visible;
            if (album.Owner == viewer.Id)
                return visible switch { VisibleFriends => TypeFriendsOnly, VisibleByPermission => TypeNeedPermission, VisibleOnlyMe => TypeOnlyMe, VisiblePaid => TypeNeedToPay, _ => TypeAllowed };

            var access = _store.Data.AlbumAccess.LastOrDefault(x => x.From == viewer.Id && x.SubId == album.Id);
            return visible switch
            {
                VisibleAll => TypeAllowed,
                VisibleFriends => _IsFriend(viewer, _store.Find(album.Owner)) ? TypeAllowed : TypeFriendsOnly,
                VisibleOnlyMe => TypeOnlyMe,
                VisiblePaid => access?.SubType == AccessPaid ? TypeAllowed : TypeNeedToPay,
                _ => access?.SubType switch
                {
                    AccessGranted => TypeAllowed,
                    AccessPending => TypeRequestSent,
                    AccessDenied when access.Date > DateTime.Now.AddHours(-24) => TypeRequestDenied,
                    _ => TypeNeedPermission
                }
            };
        }

        private static bool _CanSee(Member viewer, Album album)
        {
            return album.Owner == viewer.Id || _Type(viewer, album) == TypeAllowed;
        }

        /// <summary>
        /// Who may read (or write) the album's comments: 1 everybody, 2 the owner's friends, 3
        /// only the owner.
        /// </summary>
        private static bool _CommentsAllowed(Member viewer, Album album, int permission)
        {
            return album.Owner == viewer.Id || permission == 1 || permission == 2 && _IsFriend(viewer, _store.Find(album.Owner));
        }

        /// <summary>
        /// Albums in the newest and top lists: those with photos of members the Album filter
        /// matches, but the owner-only and secret ones of others.
        /// </summary>
        private static IEnumerable<Album> _Listed(HttpContext context, Member me, IEnumerable<Album> all)
        {
            var owners = _Filter(context, _store.Data.Members.Where(x => x.State == StateActive)).Select(x => x.Id).ToHashSet();
            return all.Where(x => owners.Contains(x.Owner) && _PhotosOf(x).Count > 0 && (x.Owner == me.Id || x.Visible != VisibleOnlyMe && x.AlbumType != AlbumTypeSecret));
        }

        /// <summary>
        /// Member "id"'s albums: all for the owner, else but the owner-only ones.
        /// </summary>
        private static IEnumerable<Album> _OfMember(HttpContext context, Member me, IEnumerable<Album> all)
        {
            int.TryParse(_Query(context, "id"), out var id);
            return all.Where(x => x.Owner == id && (id == me.Id || x.Visible != VisibleOnlyMe));
        }

        #endregion

        #region === Lists ===

        /// <summary>
        /// AlbumListItem of an album: the cover (the chosen photo, else the newest) only when the
        /// viewer may see it.
        /// </summary>
        private static object _AlbumItem(Album album, Member viewer)
        {
            var photos = _PhotosOf(album);
            var cover = photos.FirstOrDefault(x => x.Id == album.Cover) ?? photos.FirstOrDefault();
            var type = _Type(viewer, album);
            return new
            {
                album.Id,
                UserId = (long)album.Owner,
                AlbumId = album.Id,
                _store.Find(album.Owner)?.Sex,
                album.Title,
                Photo = _CanSee(viewer, album) ? cover?.Name : null,
                Total = photos.Count,
                TotalLikes = photos.Sum(x => x.Likes.Count),
                TotalComments = _store.Data.PhotoComments.Count(x => photos.Any(p => p.Id == x.Photo)),
                Type = type,
                album.AlbumType,
                Liked = false,
                album.Price,
                IsAllowed = type == TypeAllowed,
                NoPhoto = cover == null
            };
        }

        private static object _PhotoItem(AlbumPhoto photo, Album album, Member viewer)
        {
            return new
            {
                photo.Id,
                UserId = (long)album.Owner,
                AlbumId = album.Id,
                _store.Find(album.Owner)?.Sex,
                album.Title,
                Photo = photo.Name,
                Total = 1,
                TotalLikes = photo.Likes.Count,
                TotalComments = _store.Data.PhotoComments.Count(x => x.Photo == photo.Id),
                Type = TypeAllowed,
                album.AlbumType,
                Liked = photo.Likes.Contains(viewer.Id),
                Price = 0,
                IsAllowed = true,
                NoPhoto = false
            };
        }

        /// <summary>
        /// PhotoListPaginator of albums; PublicAlbumCount the open ones among them.
        /// </summary>
        private static IResult _AlbumList(HttpContext context, Func<Member, IEnumerable<Album>, IEnumerable<Album>> select)
        {
            var me = _User(context);
            if (me == null)
                return _Container(context, null, null);

            lock (_store.Gate)
            {
                var albums = select(me, _store.Data.Albums).ToList();
                var page = _Page(context, albums.Select(x => _AlbumItem(x, me)).ToList(), AlbumPageSize);
                page["PublicAlbumCount"] = albums.Count(x => x.Visible == VisibleAll && x.AlbumType != AlbumTypeSecret);
                page["PermissionStatus"] = 0;
                return _Container(context, me, page);
            }
        }

        /// <summary>
        /// The photos of album "id" (or of the key given), newest first, with the owner as the
        /// list's Member; a paged album tells a locked one's request state instead (0 none, 1
        /// pending, 2 granted, 3 denied).
        /// </summary>
        private static IResult _AlbumPhotoList(HttpContext context, bool paged, string key = "id")
        {
            var me = _User(context);
            if (me == null)
                return _Container(context, null, null);

            lock (_store.Gate)
            {
                var album = _store.Data.Albums.FirstOrDefault(x => x.Id.ToString() == _Query(context, key));
                if (album == null)
                    return _Container(context, me, null);

                var photos = _CanSee(me, album) ? _PhotosOf(album).Select(x => _PhotoItem(x, album, me)).ToList() : new List<object>();
                var page = _Page(context, photos, paged ? AlbumPageSize : Math.Max(photos.Count, 1));
                page["Member"] = _ListItem(_store.Find(album.Owner), null, me);
                page["PublicAlbumCount"] = 0;
                page["PermissionStatus"] = _Type(me, album) switch { TypeRequestSent => 1, TypeRequestDenied => 3, TypeAllowed when album.Owner != me.Id && album.Visible == VisibleByPermission => 2, _ => 0 };
                return _Container(context, me, page);
            }
        }

        /// <summary>
        /// PhotoListPaginator of the member's own album photos, newest first: a profile photo is
        /// picked from them.
        /// </summary>
        private static IResult _OwnPhotos(HttpContext context)
        {
            var me = _User(context);
            if (me == null)
                return _Container(context, null, null);

            lock (_store.Gate)
            {
                var photos = _store.Data.Albums.Where(x => x.Owner == me.Id)
                    .SelectMany(album => _PhotosOf(album).Select(photo => (Photo: photo, Album: album)))
                    .OrderByDescending(x => x.Photo.Date)
                    .Select(x => _PhotoItem(x.Photo, x.Album, me))
                    .ToList();
                var page = _Page(context, photos, AlbumPageSize);
                page["Member"] = _ListItem(me, null, me);
                return _Container(context, me, page);
            }
        }

        /// <summary>
        /// AlbumPhotoItem: a photo the viewer may see, with its comments (oldest first; Member the
        /// owner) and whether the viewer may read and write them.
        /// </summary>
        private static IResult _Photo(HttpContext context)
        {
            return _OnPhoto(context, "id", (me, photo, album) =>
            {
                var comments = _store.Data.PhotoComments.Where(x => x.Photo == photo.Id).OrderBy(x => x.Date).Select(x => _CommentItem(x, album, me)).ToList();
                var page = _Page(context, comments, Math.Max(comments.Count, 1));
                page["Member"] = _ListItem(_store.Find(album.Owner), null, me);
                return new
                {
                    Item = _PhotoItem(photo, album, me),
                    Comments = page,
                    CanWriteComments = _CommentsAllowed(me, album, album.CommentsWrite),
                    CanReadComments = _CommentsAllowed(me, album, album.CommentsRead)
                };
            });
        }

        /// <summary>
        /// ThreadListItem of a comment: User its writer, OtherUser the album's owner; a sticker is
        /// the app's "[pack-name]" message.
        /// </summary>
        private static object _CommentItem(PhotoComment comment, Album album, Member viewer)
        {
            return new
            {
                User = _ListItem(_store.Find(comment.From), null, viewer),
                OtherUser = _ListItem(_store.Find(album.Owner), null, viewer),
                comment.Id,
                Message = comment.Sticker ? $"[{comment.Text}]" : comment.Text,
                Date = _DateText(comment.Date),
                DateTime = comment.Date,
                AttachmentType = comment.Sticker ? 7 : 0,
                Attachment = comment.Sticker ? "{\"Width\":150,\"Height\":150}" : null,
                IsAnswered = comment.From == viewer.Id
            };
        }

        #endregion

        #region === Likes and comments ===

        /// <summary>
        /// Runs the action on photo "key" of an album the member may see, under the lock; its
        /// answer is the Data.
        /// </summary>
        private static IResult _OnPhoto(HttpContext context, string key, Func<Member, AlbumPhoto, Album, object> action)
        {
            var me = _User(context);
            if (me == null)
                return _Container(context, null, null);

            lock (_store.Gate)
            {
                var photo = _store.Data.AlbumPhotos.FirstOrDefault(x => x.Id.ToString() == _Query(context, key));
                var album = photo == null ? null : _store.Data.Albums.FirstOrDefault(x => x.Id == photo.Album);
                return _Container(context, me, album == null || !_CanSee(me, album) ? null : action(me, photo, album));
            }
        }

        /// <summary>
        /// A member likes a photo once; the owner's stats and live channel get it.
        /// </summary>
        private static object _Like(Member me, AlbumPhoto photo, Album album)
        {
            if (photo.Likes.Contains(me.Id))
                return "Tau jau patinka ši nuotrauka.";

            photo.Likes.Add(me.Id);
            var owner = _store.Find(album.Owner);
            if (owner.Id != me.Id)
            {
                _store.Data.Votes.Add(new Activity { From = me.Id, To = owner.Id, SubType = 1, SubId = photo.Id, Text = "Patinka tavo nuotrauka", New = true, Date = DateTime.Now });
                _Publish(owner, me, "like", true, new Dictionary<string, object> { ["Title"] = me.Name, ["Text"] = "Patinka tavo nuotrauka", ["Photo"] = _PhotoAddress(me) });
            }
            return "Patinka!";
        }

        /// <summary>
        /// A comment (text, or a sticker's "pack-name") on photo "key" by a member the album lets
        /// write; the owner's stats and live channel get it.
        /// </summary>
        private static IResult _Comment(HttpContext context, string key, string text, bool sticker)
        {
            return _OnPhoto(context, key, (me, photo, album) =>
            {
                if (string.IsNullOrWhiteSpace(text) || !_CommentsAllowed(me, album, album.CommentsWrite))
                    return null;

                var comment = new PhotoComment { Id = _store.Data.PhotoComments.Select(x => x.Id).DefaultIfEmpty(9000).Max() + 1, Photo = photo.Id, From = me.Id, Text = text.Trim(), Sticker = sticker, Date = DateTime.Now };
                _store.Data.PhotoComments.Add(comment);
                var owner = _store.Find(album.Owner);
                if (owner.Id != me.Id)
                {
                    _store.Data.Comments.Add(new Activity { From = me.Id, To = owner.Id, SubType = 1, SubId = photo.Id, Text = sticker ? "Lipdukas" : comment.Text, New = true, Date = comment.Date });
                    _Publish(owner, me, "comment", true, new Dictionary<string, object> { ["Title"] = me.Name, ["Text"] = sticker ? "Lipdukas" : comment.Text, ["Photo"] = _PhotoAddress(me) });
                }
                return _CommentItem(comment, album, me);
            });
        }

        /// <summary>
        /// The comment's author or the photo's owner deletes it (and it leaves the owner's stats).
        /// </summary>
        private static object _DeleteComment(HttpContext context, Member me, AlbumPhoto photo, Album album)
        {
            var comment = _store.Data.PhotoComments.FirstOrDefault(x => x.Photo == photo.Id && x.Id.ToString() == _Query(context, "id"));
            if (comment == null || comment.From != me.Id && album.Owner != me.Id)
                return "Komentaro ištrinti negalima.";

            _store.Data.PhotoComments.Remove(comment);
            _store.Data.Comments.RemoveAll(x => x.From == comment.From && x.SubType == 1 && x.SubId == photo.Id && x.Date == comment.Date);
            return "Komentaras ištrintas.";
        }

        /// <summary>
        /// Another member's comment on a photo or a newsfeed entry reported (a Report with SubId the
        /// comment).
        /// </summary>
        private static IResult _ReportComment(HttpContext context)
        {
            var me = _User(context);
            if (me == null)
                return _Container(context, null, null);

            lock (_store.Gate)
            {
                var comment = _store.Data.PhotoComments.FirstOrDefault(x => x.Id.ToString() == _Query(context, "id"));
                var entryComment = _store.Data.NewsfeedEntries.SelectMany(x => x.Comments).FirstOrDefault(x => x.SubId.ToString() == _Query(context, "id"));
                if (comment == null && entryComment != null)
                    comment = new PhotoComment { Id = entryComment.SubId, From = entryComment.From, Text = entryComment.Text };
                if (comment == null || comment.From == me.Id)
                    return _Container(context, me, "Komentaras nerastas.");
                _store.Data.Reports.Add(new Activity { From = me.Id, To = comment.From, SubId = comment.Id, Text = comment.Text, Date = DateTime.Now });
            }
            return _Container(context, me, "Pranešimas išsiųstas.");
        }

        #endregion

        #region === My albums ===

        /// <summary>
        /// Runs the action on album "key" (only the owner's when own), under the lock; its text
        /// answer, shaped by the optional result, is the Data.
        /// </summary>
        private static IResult _OnAlbum(HttpContext context, string key, bool own, Func<Member, Album, string> action, Func<string, object> result = null)
        {
            var me = _User(context);
            if (me == null)
                return _Container(context, null, null);

            lock (_store.Gate)
            {
                var album = _store.Data.Albums.FirstOrDefault(x => x.Id.ToString() == _Query(context, key) && (!own || x.Owner == me.Id));
                var text = album == null ? "Albumas nerastas." : action(me, album);
                return _Container(context, me, result == null ? text : result(text));
            }
        }

        /// <summary>
        /// GET: AlbumPermissionItem (album "id"'s choices, or the defaults for a new album). POST:
        /// creates an album (Data: its id) or changes album "Id"'s title or permissions; a title
        /// is needed.
        /// </summary>
        private static IResult _AlbumForm(HttpContext context, string field)
        {
            var me = _User(context);
            if (me == null)
                return _Container(context, null, null);

            lock (_store.Gate)
            {
                var album = _store.Data.Albums.FirstOrDefault(x => x.Owner == me.Id && x.Id.ToString() == (_Query(context, "Id") ?? _Query(context, "id")));
                if (!HttpMethods.IsPost(context.Request.Method))
                    return _Container(context, me, _PermissionForm(album ?? new Album { Title = string.Empty }));

                var create = album == null;
                album ??= new Album { Owner = me.Id, Id = _store.Data.Albums.Select(x => x.Id).DefaultIfEmpty(500).Max() + 1 };
                if (field == "Title" && string.IsNullOrWhiteSpace(_Query(context, "Title")))
                    return _Container(context, me, create ? null : "Nurodykite albumo pavadinimą");
                album.Title = _Query(context, "Title")?.Trim() ?? album.Title;
                int Chosen(string name, int value, int max) => int.TryParse(_Query(context, name), out var x) && x >= 1 && x <= max ? x : value;
                album.Visible = Chosen("VisiblePermission", album.Visible, VisiblePaid);
                album.Price = album.Visible == VisiblePaid ? Chosen("Price", album.Price, 1000) : 0;
                album.CommentsRead = Chosen("CommentsReadPermission", album.CommentsRead, 3);
                album.CommentsWrite = Chosen("CommentsWritePermission", album.CommentsWrite, 3);
                if (!create)
                    return _Container(context, me, "Albumo nustatymai išsaugoti.");
                _store.Data.Albums.Add(album);
                return _Container(context, me, album.Id.ToString());
            }
        }

        private static object _PermissionForm(Album album)
        {
            object Choice(int selected, Dictionary<int, string> values, Dictionary<int, string> help = null) =>
                new { Selected = selected > 0 ? new[] { selected } : null, Values = values, Help = help };
            var who = new Dictionary<int, string> { [1] = "Visi nariai", [2] = "Tik draugai", [3] = "Tik aš" };
            return new
            {
                album.Title,
                VisiblePriceCredits = Choice(album.Price, new[] { 10, 20, 50, 100 }.ToDictionary(x => x, x => x.ToString())),
                VisiblePermission = Choice(album.Id == 0 ? 0 : album.Visible,
                    new Dictionary<int, string> { [VisibleAll] = "Visiems", [VisibleFriends] = "Tik draugams", [VisibleByPermission] = "Tik su leidimais", [VisibleOnlyMe] = "Tik man", [VisiblePaid] = "Tik už kreditus" },
                    new Dictionary<int, string> { [VisibleByPermission] = "Albumą matys tik tie, kuriems leisi.", [VisiblePaid] = "Albumą matys tik sumokėję nurodytą kreditų kiekį." }),
                CommentsReadPermission = Choice(album.Id == 0 ? 0 : album.CommentsRead, who),
                CommentsWritePermission = Choice(album.Id == 0 ? 0 : album.CommentsWrite, who)
            };
        }

        /// <summary>
        /// The "image" file into the member's album "albumId": at least 500x500; an unsafe one
        /// (more than twice as wide as tall) goes to "Paslaptingos nuotraukos", made when missing.
        /// </summary>
        private static async Task<IResult> _AlbumUpload(HttpContext context)
        {
            var me = _User(context);
            if (me == null)
                return _Container(context, null, null);
            var file = context.Request.HasFormContentType ? (await context.Request.ReadFormAsync()).Files.GetFile("image") : null;
            using var data = new MemoryStream();
            if (file != null)
                await file.CopyToAsync(data);
            var size = _ImageSize(new MemoryStream(data.ToArray()));

            lock (_store.Gate)
            {
                var album = _store.Data.Albums.FirstOrDefault(x => x.Owner == me.Id && x.Id.ToString() == _Query(context, "albumId"));
                if (album == null || size == null || size.Value.Width < MinPhotoSide || size.Value.Height < MinPhotoSide)
                    return _Container(context, me, new { Id = 0, Name = (string)null, Success = false, IsSafe = true, ErrorMessage = "Nuotrauka turi būti ne mažesnio kaip 500x500 taškų formato." });

                var safe = size.Value.Width <= 2 * size.Value.Height;
                if (!safe)
                {
                    album = _store.Data.Albums.FirstOrDefault(x => x.Owner == me.Id && x.AlbumType == AlbumTypeSecret);
                    if (album == null)
                        _store.Data.Albums.Add(album = new Album { Id = _store.Data.Albums.Max(x => x.Id) + 1, Owner = me.Id, Title = SecretAlbumTitle, Visible = VisibleByPermission, AlbumType = AlbumTypeSecret });
                }
                var prefix = (me.Name + "xx").Substring(0, 2).ToLowerInvariant();
                var photo = new AlbumPhoto { Id = _store.Data.AlbumPhotos.Select(x => x.Id).DefaultIfEmpty(5000).Max() + 1, Album = album.Id, Date = DateTime.Now };
                photo.Name = $"{prefix}{me.Id}g{photo.Id}";
                _store.Data.AlbumPhotos.Add(photo);
                _KeepPhoto(photo.Name, data.ToArray());
                return _Container(context, me, new { Id = (int)photo.Id, photo.Name, Success = true, IsSafe = safe, ErrorMessage = (string)null });
            }
        }

        /// <summary>
        /// An album photo's name ends the image host's file name (after a size prefix).
        /// </summary>
        private static bool _IsAlbumPhoto(string name)
        {
            return _store.Data.AlbumPhotos.Any(x => name.EndsWith(x.Name, StringComparison.Ordinal));
        }

        #endregion

        #region === Locked albums ===

        /// <summary>
        /// Asks the owner to see an album shown by permission (again 24 hours after a refusal).
        /// </summary>
        private static string _SendRequest(Member me, Album album)
        {
            switch (_Type(me, album))
            {
                case TypeRequestSent:
                    return "Prašymas peržiūrėti albumą jau išsiųstas";
                case TypeRequestDenied:
                    return "Tu jau prašei leidimo peržiūrėti šį albumą. Pakartotinį prašymą galėsi išsiųsti po 24 val.";
                case TypeNeedPermission when album.Owner != me.Id:
                    _store.Data.AlbumAccess.RemoveAll(x => x.From == me.Id && x.SubId == album.Id);
                    _store.Data.AlbumAccess.Add(new Activity { From = me.Id, To = album.Owner, SubId = album.Id, SubType = AccessPending, New = true, Date = DateTime.Now });
                    _AddMessage(me, _store.Find(album.Owner), string.Empty, AttachmentAlbumRequest, JsonSerializer.Serialize(new { AlbumId = album.Id, album.Title, Type = 1 }));
                    return "Prašymas peržiūrėti albumą išsiųstas. Lauk atsakymo!";
                default:
                    return "Leidimo prašyti nereikia.";
            }
        }

        /// <summary>
        /// The album's price leaves the member's credits and the album opens to the member; "OK"
        /// when paid.
        /// </summary>
        private static string _PayForAlbum(Member me, Album album)
        {
            if (_Type(me, album) != TypeNeedToPay || album.Owner == me.Id)
                return "Už šį albumą mokėti nereikia.";
            if (me.Credits < album.Price)
                return "Tavo sąskaitoje yra nepakankamai kreditų.";

            me.Credits -= album.Price;
            _store.Data.AlbumAccess.Add(new Activity { From = me.Id, To = album.Owner, SubId = album.Id, SubType = AccessPaid, Date = DateTime.Now });
            _AddMessage(me, _store.Find(album.Owner), string.Empty, AttachmentPaidAlbum, JsonSerializer.Serialize(new { AlbumId = album.Id, album.Title, Credits = album.Price }));
            return "OK";
        }

        /// <summary>
        /// MemberListPaginator of requests to see the member's albums in one state (pending or
        /// granted), newest first: Id the requester, SubId the album, Subtitle its title;
        /// "albumId" keeps one album's.
        /// </summary>
        private static IResult _Requests(HttpContext context, int state)
        {
            var me = _User(context);
            if (me == null)
                return _Container(context, null, null);

            lock (_store.Gate)
            {
                var albumId = _Query(context, "albumId");
                var items = _store.Data.AlbumAccess
                    .Where(x => x.To == me.Id && x.SubType == state && (string.IsNullOrEmpty(albumId) || albumId == "0" || x.SubId.ToString() == albumId))
                    .Select(x => (Request: x, Member: _store.Find(x.From), Album: _store.Data.Albums.FirstOrDefault(a => a.Id == x.SubId)))
                    .Where(x => x.Member != null && x.Album != null)
                    .OrderByDescending(x => x.Request.Date)
                    .Select(x => _ListItem(x.Member, new Activity { SubId = x.Album.Id, SubType = 0, Text = x.Album.Title, Date = x.Request.Date, New = x.Request.New }, me))
                    .ToList();
                return _Container(context, me, _Page(context, items, MemberPageSize));
            }
        }

        /// <summary>
        /// The owner grants or refuses (or takes back) member "userId"'s request for album "id".
        /// </summary>
        private static IResult _AnswerRequest(HttpContext context, int answer)
        {
            return _OnAlbum(context, "id", true, (me, album) =>
            {
                var request = _store.Data.AlbumAccess.LastOrDefault(x => x.SubId == album.Id && x.From.ToString() == _Query(context, "userId") && x.SubType is AccessPending or AccessGranted);
                if (request == null)
                    return "Prašymas nerastas.";
                request.SubType = answer;
                request.New = false;
                request.Date = DateTime.Now;
                return answer == AccessGranted ? "Leidimas suteiktas." : "Leidimas nesuteiktas.";
            });
        }

        /// <summary>
        /// An album request's card as it is now: answered once the request is no longer pending.
        /// </summary>
        private static string _AlbumRequestCard(Message message)
        {
            var card = JsonNode.Parse(message.Attachment)!.AsObject();
            var album = (int)card["AlbumId"]!;
            card["Answered"] = !_store.Data.AlbumAccess.Any(x => x.From == message.From && x.SubId == album && x.SubType == AccessPending);
            return card.ToJsonString();
        }

        #endregion
    }
}
