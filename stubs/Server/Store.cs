// The stand-in server's state: members with their accounts, sessions, profile visits, votes,
// comments, "want to meet" game votes, search subscriptions, friendships, friend invitations,
// marked and blocked members, places, interests, the detailed search's groups and the menu, kept
// in memory and seeded at start from seed.json beside the server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace Server
{
    public sealed partial class Member
    {
        public int Id { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public string Name { get; set; }
        public int Sex { get; set; }
        public int Age { get; set; }
        public string City { get; set; }
        public int CityId { get; set; }
        public bool Online { get; set; }
        /// <summary>
        /// When the server last had a call from the member: online for OnlineMinutes after it.
        /// </summary>
        public DateTime LastCall { get; set; }
        /// <summary>
        /// "diamond", "gold", "silver", or empty for none.
        /// </summary>
        public string Vip { get; set; }
        public bool ProfileComplete { get; set; }
        public int RegisteredDaysAgo { get; set; }
        /// <summary>
        /// "MM-dd", or empty.
        /// </summary>
        public string Birthday { get; set; }
        /// <summary>
        /// In the seed: the birthday this many days from the server's start (sets Birthday).
        /// </summary>
        public int? BirthdayInDays { get; set; }
        public List<string> Photos { get; set; } = new List<string>();
        /// <summary>
        /// The app's UserState: 1 Active (the default), 3 Basic (registration's second step to
        /// do), 6 Unconfirmed (the e-mail not yet confirmed).
        /// </summary>
        public int State { get; set; } = 1;
        /// <summary>
        /// VIP settings from the menu footer: browse profiles unseen, hide the online state.
        /// </summary>
        public bool InvisibleBrowse { get; set; }
        public bool InvisibleOnlineStatus { get; set; }

        public DateTime Registered { get; set; }
        public string Locale { get; set; } = string.Empty;
        public string PushToken { get; set; }
        public HashSet<int> Seen { get; } = new HashSet<int>();
        /// <summary>
        /// A profile photo uploaded and not yet cropped, and the slot it is for (1: the profile
        /// photo).
        /// </summary>
        public byte[] UploadedPhoto { get; set; }
        public int UploadedPosition { get; set; }
        /// <summary>
        /// The kinds of live event the member turned off.
        /// </summary>
        public HashSet<string> CometOff { get; } = new HashSet<string>();
        /// <summary>
        /// The app asks the member to rate it until the member answers.
        /// </summary>
        public bool RateApp { get; set; }
        /// <summary>
        /// Members the member skipped in the game.
        /// </summary>
        public HashSet<int> GameSkipped { get; } = new HashSet<int>();
        public int GameAgeFrom { get; set; }
        public int GameAgeTo { get; set; }
        /// <summary>
        /// The member's interests: Tag ids.
        /// </summary>
        public List<int> Tags { get; set; } = new List<int>();
        /// <summary>
        /// The member's details for the detailed search: a FilterProperty's Group, and the key of
        /// one of its Values.
        /// </summary>
        public Dictionary<string, int> Properties { get; set; } = new Dictionary<string, int>();

        /// <summary>
        /// The member's credits (the seed's, and what a paid purchase adds) and free gifts to send.
        /// </summary>
        public int Credits { get; set; }
        public int FreeGifts { get; set; }
        /// <summary>
        /// The member made a quiz (a page of the site) for others to solve.
        /// </summary>
        public bool HasQuiz { get; set; }
        /// <summary>
        /// The site's administration (seeded): kept out of the member lists; its messages may carry
        /// the app's buttons.
        /// </summary>
        public bool IsAdmin { get; set; }
        /// <summary>
        /// The member may import photos from Facebook (the site's page, after its sign-in).
        /// </summary>
        public bool FacebookImport { get; set; }

        public bool IsVip => !string.IsNullOrEmpty(Vip);
        /// <summary>
        /// Online as other members see it: as seeded, or with a call in the last OnlineMinutes.
        /// </summary>
        public bool ShownOnline => (Online || LastCall > DateTime.Now.AddMinutes(-OnlineMinutes)) && !InvisibleOnlineStatus;
        public const int OnlineMinutes = 10;
        public bool Adult => Age >= 18 && Age <= 70;
        /// <summary>
        /// The profile photo's name, or the sex ("1"/"2") that the app shows as the default avatar.
        /// </summary>
        public string Photo => Photos.Count > 0 ? Photos[0] : Sex.ToString();
    }

    /// <summary>
    /// One thing a member did to another: a profile visit, a vote, a comment, a game vote, a
    /// friend invitation, a mark, a block.
    /// </summary>
    public sealed class Activity
    {
        public int From { get; set; }
        public int To { get; set; }
        public int SubType { get; set; }
        public long SubId { get; set; }
        public string Text { get; set; }
        public int MinutesAgo { get; set; }
        public bool New { get; set; }

        public DateTime Date { get; set; }
    }

    /// <summary>
    /// One message of the thread between From and To.
    /// </summary>
    public sealed class Message
    {
        public long Id { get; set; }
        public long ThreadId { get; set; }
        public int From { get; set; }
        public int To { get; set; }
        public string Text { get; set; }
        public int MinutesAgo { get; set; }
        public bool Read { get; set; }
        /// <summary>
        /// The app's MessageStatus: 0 Delivered, 1 Edited, 2 Deleted.
        /// </summary>
        public int Status { get; set; }
        /// <summary>
        /// The receiver likes it.
        /// </summary>
        public bool Liked { get; set; }
        public long? QuotedId { get; set; }
        /// <summary>
        /// An administration message (seeded): its text is the app's markup, [text]…[/text] and
        /// [btn=address]title[/btn].
        /// </summary>
        public long? AdId { get; set; }
        /// <summary>
        /// The app's MessageAttachmentType (0 text) and its Attachment JSON.
        /// </summary>
        public int AttachmentType { get; set; }
        public string Attachment { get; set; }
        /// <summary>
        /// Members who hid (archived) or deleted the thread while this message was in it.
        /// </summary>
        public HashSet<int> HiddenFor { get; } = new HashSet<int>();
        public HashSet<int> DeletedFor { get; } = new HashSet<int>();

        public DateTime Date { get; set; }
    }

    /// <summary>
    /// A member's subscription to a member search: new members it matches are sent every Period
    /// days. Zero (or false) is "any".
    /// </summary>
    public sealed class Subscription
    {
        public long Id { get; set; }
        public int MemberId { get; set; }
        /// <summary>
        /// 1 women, 2 men.
        /// </summary>
        public int Sex { get; set; }
        public int AgeFrom { get; set; }
        public int AgeTo { get; set; }
        public int CityId { get; set; }
        public bool Photo { get; set; }
        public int Period { get; set; } = 7;
    }

    /// <summary>
    /// A place members live in, with its region (all are in the one country).
    /// </summary>
    public sealed class City
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int RegionId { get; set; }
        public string Region { get; set; }

        /// <summary>
        /// The name a search shows and the app keeps as the chosen place.
        /// </summary>
        public string Display => Name + ", " + Region;
    }

    /// <summary>
    /// An interest a member may list.
    /// </summary>
    public sealed class Tag
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string CategorySlug { get; set; }
        public string CategoryName { get; set; }
    }

    /// <summary>
    /// One group of the detailed search (Group: the app's MemberFilterItem.Properties key), the
    /// query key its choices are sent under, and its choices by key.
    /// </summary>
    public sealed class FilterProperty
    {
        public string Group { get; set; }
        public string Key { get; set; }
        public Dictionary<int, string> Values { get; set; } = new Dictionary<int, string>();
    }

    public sealed class MenuItem
    {
        public string Title { get; set; }
        public string TitleEng { get; set; }
        public string Icon { get; set; }
        public string IconId { get; set; }
        public string Url { get; set; }
        public string UrlApp { get; set; }
        public int BadgeType { get; set; }
        public bool BackButtonVisible { get; set; }
        public bool Featured { get; set; }
    }

    public sealed class Seed
    {
        public string SessionKey { get; set; }
        public string MinAppVersion { get; set; }
        public List<Member> Members { get; set; } = new List<Member>();
        public List<Activity> Visits { get; set; } = new List<Activity>();
        public List<Activity> Votes { get; set; } = new List<Activity>();
        public List<Activity> Comments { get; set; } = new List<Activity>();
        public List<Activity> GameVotes { get; set; } = new List<Activity>();
        public List<Message> Messages { get; set; } = new List<Message>();
        public List<Subscription> Subscriptions { get; set; } = new List<Subscription>();
        /// <summary>
        /// Friendships: each a pair of member ids, in either order.
        /// </summary>
        public List<List<int>> Friends { get; set; } = new List<List<int>>();
        /// <summary>
        /// Friend invitations not yet answered: From invited To.
        /// </summary>
        public List<Activity> Invites { get; set; } = new List<Activity>();
        /// <summary>
        /// Marked members: From marked To.
        /// </summary>
        public List<Activity> Follows { get; set; } = new List<Activity>();
        /// <summary>
        /// Blocks: From blocked To; SubType the reason (the app's BLockReason), Text the
        /// description.
        /// </summary>
        public List<Activity> Blocks { get; set; } = new List<Activity>();
        public List<City> Cities { get; set; } = new List<City>();
        public List<Tag> Tags { get; set; } = new List<Tag>();
        public List<FilterProperty> FilterProperties { get; set; } = new List<FilterProperty>();
        /// <summary>
        /// Reports: From reported To; SubType the reason, Text the explanation.
        /// </summary>
        public List<Activity> Reports { get; set; } = new List<Activity>();
        /// <summary>
        /// Conversations rated: From rated the thread (SubId) with To; SubType the rating.
        /// </summary>
        public List<Activity> Ratings { get; set; } = new List<Activity>();
        /// <summary>
        /// Epithets given: From gave To the epithet SubType (the app's key), once a pair.
        /// </summary>
        public List<Activity> Epithets { get; set; } = new List<Activity>();
        public Dictionary<string, List<MenuItem>> Navigation { get; set; } = new Dictionary<string, List<MenuItem>>();
        public List<Album> Albums { get; set; } = new List<Album>();
        public List<AlbumPhoto> AlbumPhotos { get; set; } = new List<AlbumPhoto>();
        public List<PhotoComment> PhotoComments { get; set; } = new List<PhotoComment>();
        /// <summary>
        /// Asking to see or paying for an album: From the member, To the owner, SubId the album,
        /// SubType 0 pending, 1 granted, 2 denied, 3 paid.
        /// </summary>
        public List<Activity> AlbumAccess { get; set; } = new List<Activity>();
        public List<NewsfeedEntry> NewsfeedEntries { get; set; } = new List<NewsfeedEntry>();
        public List<PhotoCompetition> PhotoCompetitions { get; set; } = new List<PhotoCompetition>();
        /// <summary>
        /// Competition photos uploaded, not yet entered.
        /// </summary>
        public List<CompetitionPhoto> PhotoCompetitionUploads { get; set; } = new List<CompetitionPhoto>();
        public List<SmileCategory> Smiles { get; set; } = new List<SmileCategory>();
        public List<Gif> Gifs { get; set; } = new List<Gif>();
        public List<GameItem> Games { get; set; } = new List<GameItem>();
        public List<GiftGroup> GiftGroups { get; set; } = new List<GiftGroup>();
        /// <summary>
        /// Gifts sent: From gave To the gift SubId with the note Text.
        /// </summary>
        public List<Activity> Gifts { get; set; } = new List<Activity>();
        public ListCards ListCards { get; set; }
        /// <summary>
        /// The translation stand-in's word list: a Lithuanian word (lower case), its English.
        /// </summary>
        public Dictionary<string, string> Translations { get; set; } = new Dictionary<string, string>();
        /// <summary>
        /// The Christmas season is on: profiles show the tree cards.
        /// </summary>
        public bool ChristmasSeason { get; set; }
    }

    public sealed class Store
    {
        private readonly byte[] _sessionKey;
        private readonly HashSet<string> _ended = new HashSet<string>();

        public object Gate { get; } = new object();
        public Seed Data { get; }
        /// <summary>
        /// An app whose _ver is below this version gets User.IsAppExpired. Empty: none expires.
        /// </summary>
        public string MinAppVersion { get; set; }
        /// <summary>
        /// Photos uploaded since the start: each gets a new name.
        /// </summary>
        public int PhotoCount { get; set; }
        /// <summary>
        /// The photos members uploaded (profile, album, competition, thread), as sent, by name.
        /// </summary>
        public Dictionary<string, byte[]> Photos { get; } = new Dictionary<string, byte[]>();
        /// <summary>
        /// The members' negative rate-app feedback, in order.
        /// </summary>
        public List<(int Member, string Text)> Feedback { get; } = new List<(int, string)>();
        /// <summary>
        /// The live channel's subscribers, by channel ("/app{id}").
        /// </summary>
        public Dictionary<string, List<System.Threading.Channels.Channel<string>>> Subscribers { get; } = new Dictionary<string, List<System.Threading.Channels.Channel<string>>>();

        public Store(string seedPath)
        {
            Data = JsonSerializer.Deserialize<Seed>(File.ReadAllText(seedPath), new JsonSerializerOptions { ReadCommentHandling = JsonCommentHandling.Skip });
            _sessionKey = Encoding.UTF8.GetBytes(Data.SessionKey ?? string.Empty);
            MinAppVersion = Data.MinAppVersion;

            var now = DateTime.Now;
            foreach (var member in Data.Members)
            {
                member.Registered = now.AddDays(-member.RegisteredDaysAgo);
                if (member.BirthdayInDays != null)
                    member.Birthday = now.AddDays(member.BirthdayInDays.Value).ToString("MM-dd");
            }

            foreach (var activity in Data.Visits.Concat(Data.Votes).Concat(Data.Comments).Concat(Data.GameVotes)
                .Concat(Data.Invites).Concat(Data.Follows).Concat(Data.Blocks))
            {
                activity.Date = now.AddMinutes(-activity.MinutesAgo);
            }

            // One thread for each pair of members; ids in the order the seed lists them.
            var threads = new Dictionary<(int, int), long>();
            var messageId = 1L;
            foreach (var message in Data.Messages)
            {
                var pair = (Math.Min(message.From, message.To), Math.Max(message.From, message.To));
                if (!threads.TryGetValue(pair, out var threadId))
                    threads[pair] = threadId = 1000 + threads.Count + 1;

                message.Id = messageId++;
                message.ThreadId = threadId;
                message.Date = now.AddMinutes(-message.MinutesAgo);
            }
        }

        public Member Find(int id)
        {
            return Data.Members.FirstOrDefault(x => x.Id == id);
        }

        public Member FindByEmail(string email)
        {
            return Data.Members.FirstOrDefault(x => string.Equals(x.Email, email?.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// A new session token for the member: a random nonce signed with the session key and the
        /// member's id, so a session outlives a restart of the server until it is ended.
        /// </summary>
        public string StartSession(Member member)
        {
            var nonce = Base64Url(RandomNumberGenerator.GetBytes(12));
            return nonce + "." + _Sign(member.Id, nonce);
        }

        public void EndSession(string ident)
        {
            lock (Gate)
            {
                _ended.Add(ident);
            }
        }

        /// <summary>
        /// The member the session token belongs to; when id is given, only that member. Null for
        /// a token that is forged, malformed or ended.
        /// </summary>
        public Member Identify(string id, string ident)
        {
            if (string.IsNullOrEmpty(ident))
                return null;

            var parts = ident.Split('.');
            if (parts.Length != 2)
                return null;

            lock (Gate)
            {
                if (_ended.Contains(ident))
                    return null;
            }

            foreach (var member in Data.Members)
            {
                if (id != null && id != member.Id.ToString())
                    continue;

                if (CryptographicOperations.FixedTimeEquals(Encoding.ASCII.GetBytes(_Sign(member.Id, parts[0])), Encoding.ASCII.GetBytes(parts[1])))
                    return member;
            }

            return null;
        }

        private string _Sign(int id, string nonce)
        {
            using var hmac = new HMACSHA256(_sessionKey);
            return Base64Url(hmac.ComputeHash(Encoding.UTF8.GetBytes(id + ":" + nonce)));
        }

        public static string Base64Url(byte[] data)
        {
            return Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }
    }
}
