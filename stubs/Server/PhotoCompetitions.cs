// Photo competitions: new ones take entries (an uploaded photo, one a member), running ones take
// votes (1-5 stars, once a member a photo, not for one's own; the author sees the vote in the
// voting stats, SubType 8), finished ones only show. A photo's rating is its votes' average.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Server
{
    /// <summary>
    /// A competition; State "new", "going" or "old".
    /// </summary>
    public sealed class PhotoCompetition
    {
        public long Id { get; set; }
        public string Title { get; set; }
        public string State { get; set; }
        public List<CompetitionPhoto> Photos { get; set; } = new List<CompetitionPhoto>();
    }

    /// <summary>
    /// A photo From entered (Photo its name); Votes: member to grade.
    /// </summary>
    public sealed class CompetitionPhoto
    {
        public long Id { get; set; }
        public int From { get; set; }
        public string Photo { get; set; }
        public Dictionary<int, int> Votes { get; set; } = new Dictionary<int, int>();
    }

    public static partial class Program
    {
        private const int CompetitionPageSize = 10;

        private static void _MapPhotoCompetitions(WebApplication app)
        {
            foreach (var (list, state) in new[] { ("index", "going"), ("new", "new"), ("old", "old") })
            {
                app.MapGet("/photocompetition/" + list, (HttpContext context) => _Competitions(context, state));
                app.MapGet($"/photocompetition/{state}competitionpreview", (HttpContext context) => _WithCompetition(context, state, (me, competition) =>
                    _Page(context, competition.Photos.OrderByDescending(x => state == "old" ? _Rating(x) : 0).ThenBy(x => x.Id).Select(x => _CompetitionPhotoItem(x, me)).ToList(), CompetitionPageSize)));
                app.MapGet($"/photocompetition/{state}competition", (HttpContext context) => _WithCompetition(context, state, (me, competition) =>
                    _CompetitionPhoto(competition, me, _Query(context, "img"))));
            }

            app.MapGet("/photocompetition/RedirectPhoto", _RedirectPhoto);
            app.MapGet("/photocompetition/vote", (HttpContext context) => _WithCompetition(context, "going", (me, competition) => _VotePhoto(context, me, competition)));
            app.MapPost("/upload/photocompetitionupload", (Func<HttpContext, Task<IResult>>)_CompetitionUpload);
            app.MapGet("/photocompetition/participate", (HttpContext context) => _WithCompetition(context, "new", (me, competition) => _Participate(me, competition, _Query(context, "file"))));
        }

        private static IResult _Competitions(HttpContext context, string state)
        {
            var me = _User(context);
            if (me == null)
                return _Container(context, null, null);

            lock (_store.Gate)
            {
                var list = _store.Data.PhotoCompetitions.Where(x => x.State == state).OrderByDescending(x => x.Id).Select(x => (object)new
                {
                    x.Id,
                    x.Title,
                    x.Photos.FirstOrDefault()?.Photo,
                    MyPhoto = x.Photos.FirstOrDefault(photo => photo.From == me.Id)?.Photo,
                    Rating = 0d,
                    Total = x.Photos.Count
                }).ToList();
                return _Container(context, me, _Page(context, list, CompetitionPageSize));
            }
        }

        /// <summary>
        /// Runs the action on competition "id" in the state for the signed-in member.
        /// </summary>
        private static IResult _WithCompetition(HttpContext context, string state, Func<Member, PhotoCompetition, object> action)
        {
            var me = _User(context);
            if (me == null)
                return _Container(context, null, null);

            lock (_store.Gate)
            {
                var competition = _store.Data.PhotoCompetitions.FirstOrDefault(x => x.State == state && x.Id.ToString() == _Query(context, "id"));
                return _Container(context, me, competition == null ? null : action(me, competition));
            }
        }

        private static double _Rating(CompetitionPhoto photo)
        {
            return photo.Votes.Count == 0 ? 0 : Math.Round(photo.Votes.Values.Average(), 1);
        }

        /// <summary>
        /// PhotoCompetitionItem of a photo: MyRating null while the viewer has not voted for it.
        /// </summary>
        private static object _CompetitionPhotoItem(CompetitionPhoto photo, Member viewer)
        {
            return new
            {
                photo.Id,
                Title = string.Empty,
                photo.Photo,
                Rating = _Rating(photo),
                MyRating = photo.Votes.TryGetValue(viewer.Id, out var grade) ? grade : (double?)null,
                Total = photo.Votes.Count,
                Member = _MemberItem(_store.Find(photo.From), viewer)
            };
        }

        /// <summary>
        /// Photo "img", else the first one the viewer may still vote for, else the first.
        /// </summary>
        private static object _CompetitionPhoto(PhotoCompetition competition, Member me, string img)
        {
            var photo = competition.Photos.FirstOrDefault(x => x.Id.ToString() == img) ?? _NextToVote(competition, me) ?? competition.Photos.FirstOrDefault();
            return photo == null ? null : _CompetitionPhotoItem(photo, me);
        }

        private static CompetitionPhoto _NextToVote(PhotoCompetition competition, Member me)
        {
            return competition.Photos.FirstOrDefault(x => x.From != me.Id && !x.Votes.ContainsKey(me.Id));
        }

        /// <summary>
        /// A competition photo by its id (a vote in the stats): its competition's photo.
        /// </summary>
        private static IResult _RedirectPhoto(HttpContext context)
        {
            var me = _User(context);
            if (me == null)
                return _Container(context, null, null);

            lock (_store.Gate)
            {
                var competition = _store.Data.PhotoCompetitions.FirstOrDefault(x => x.Photos.Any(photo => photo.Id.ToString() == _Query(context, "id")));
                return _Container(context, me, competition == null ? null : _CompetitionPhoto(competition, me, _Query(context, "id")));
            }
        }

        /// <summary>
        /// Grade 1-5 for photo "img", once, not one's own (its author gets the live "vote");
        /// answers the next photo to vote for, or no data when none is left.
        /// </summary>
        private static object _VotePhoto(HttpContext context, Member me, PhotoCompetition competition)
        {
            var photo = competition.Photos.FirstOrDefault(x => x.Id.ToString() == _Query(context, "img"));
            if (photo != null && photo.From != me.Id && !photo.Votes.ContainsKey(me.Id)
                && int.TryParse(_Query(context, "grade"), out var grade) && grade >= 1 && grade <= 5)
            {
                photo.Votes[me.Id] = grade;
                _store.Data.Votes.Add(new Activity { From = me.Id, To = photo.From, SubType = 8, SubId = photo.Id, New = true, Date = DateTime.Now });
                if (_store.Find(photo.From) is { } author)
                    _Publish(author, me, "vote", true, new Dictionary<string, object> { ["Title"] = me.Name, ["Text"] = "Įvertino tavo nuotrauką", ["Photo"] = _PhotoAddress(me) });
            }

            var next = _NextToVote(competition, me);
            return next == null ? null : _CompetitionPhotoItem(next, me);
        }

        /// <summary>
        /// The "image" file kept under a new name (the answer's Data), served as a gallery photo; it
        /// waits there until it enters a competition.
        /// </summary>
        private static async Task<IResult> _CompetitionUpload(HttpContext context)
        {
            var me = _User(context);
            if (me == null)
                return _Container(context, null, null);
            var file = context.Request.HasFormContentType ? (await context.Request.ReadFormAsync()).Files.GetFile("image") : null;
            if (file == null || _ImageSize(file.OpenReadStream()) == null)
                return _Container(context, me, null);
            using var data = new MemoryStream();
            await file.CopyToAsync(data);

            lock (_store.Gate)
            {
                var name = $"pc{me.Id}u{++_store.PhotoCount}";
                _store.Data.PhotoCompetitionUploads.Add(new CompetitionPhoto { From = me.Id, Photo = name });
                _KeepPhoto(name, data.ToArray());
                return _Container(context, me, name);
            }
        }

        /// <summary>
        /// Enters the member's upload "file" in a new competition, one photo a member.
        /// </summary>
        private static object _Participate(Member me, PhotoCompetition competition, string file)
        {
            if (competition.Photos.Any(x => x.From == me.Id))
                return "Jūs jau dalyvaujate šiame konkurse.";
            var upload = _store.Data.PhotoCompetitionUploads.FirstOrDefault(x => x.From == me.Id && x.Photo == file);
            if (upload == null)
                return "Nuotraukos įkelti nepavyko, pabandykite pasirinkti kitą nuotrauką.";

            _store.Data.PhotoCompetitionUploads.Remove(upload);
            upload.Id = _store.Data.PhotoCompetitions.SelectMany(x => x.Photos).Select(x => x.Id).DefaultIfEmpty(0).Max() + 1;
            competition.Photos.Add(upload);
            return "Jūsų nuotrauka dalyvauja konkurse.";
        }
    }
}
