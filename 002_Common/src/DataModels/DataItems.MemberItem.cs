/*
 * Full member profile: personal attributes, free-text interests, photos, albums and gifts, vote
 * counters, location, status, totals and many flags. It is serialized by MessagePack with property
 * names as keys and also by Json.NET. Title and IsVip are computed on each read and excluded from
 * both formats. MemberListItem's constructor copies a subset of these fields into a list row.
 */
using Common.Models;
using MessagePack;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Common.DataModels
{
    [MessagePackObject(keyAsPropertyName: true)]
    public class MemberItem
    {
        /// <summary>
        /// Format used by Title: name, comma, age. Name "Ann" and Age 30 give "Ann, 30".
        /// </summary>
        public const string TitleFormat = "{0}, {1}";


        /// <summary>
        /// Computed on each read and ignored by both serializers, so it never appears in stored or
        /// sent data.
        /// </summary>
        [JsonIgnore]
        [IgnoreMember]
        public string Title => string.Format(TitleFormat, Name, Age);

        /// <summary>
        /// Profile attributes are held here as ready strings, while MemberMainInfoItem holds the
        /// same-named attributes as option sets.
        /// </summary>
        public string Relationship { get; set; }
        public string Kids { get; set; }
        public string Height { get; set; }
        public string BodyType { get; set; }
        public string Eyes { get; set; }
        public string Hair { get; set; }
        public string Zodiac { get; set; }
        public string Smoking { get; set; }
        public string Drinking { get; set; }
        public string Education { get; set; }
        public string Occupation { get; set; }
        public string Income { get; set; }
        public string AboutMe { get; set; }

        public string Music { get; set; }
        public string BookMovie { get; set; }
        public string Sport { get; set; }
        public string Hobby { get; set; }
        public string Character { get; set; }

        /// <summary>
        /// Photos is a map keyed by integer, while gallery photos and albums are lists of
        /// AlbumListItem.
        /// </summary>
        public Dictionary<int, string> Photos { get; set; }
        public List<AlbumListItem> GalleryPhotos { get; set; }
        public List<AlbumListItem> GalleryAlbums { get; set; }
        public List<MemberGiftsItem> Gifts { get; set; }

        /// <summary>
        /// Vote counters and flags with the same names and types as AngelDevilItem's fields.
        /// </summary>
        public long Angel { get; set; }
        public long Devil { get; set; }
        public bool AngelVoted { get; set; }
        public bool DevilVoted { get; set; }
        public bool EnabledVotes { get; set; }
        public bool HideVotes { get; set; }
        public bool HasLockedAlbums { get; set; }
        public bool HasNeedToPayAlbums { get; set; }
        public bool HasQuiz { get; set; }
        public int QuizScore { get; set; }
        /// <summary>
        /// Id is a long, and MemberListItem keeps it as a long when it copies it.
        /// </summary>
        public long Id { get; set; }
        public string Name { get; set; }
        public string RealName { get; set; }
        public string Nickname { get; set; }
        public int Age { get; set; }
        /// <summary>
        /// The three location ids are nullable and can be absent independently of the location name
        /// strings.
        /// </summary>
        public int? LocationCityId { get; set; }
        public int? LocationRegionId { get; set; }
        public int? LocationCountryId { get; set; }
        /// <summary>
        /// Only LocationCity is copied into MemberListItem.Location. Region and country are not
        /// carried over.
        /// </summary>
        public string LocationCity { get; set; }
        public string LocationRegion { get; set; }
        public string LocationCountry { get; set; }
        public string Photo { get; set; }
        /// <summary>
        /// Integer sex code, which MemberListItem also passes to the photo URL helper.
        /// </summary>
        public int Sex { get; set; }
        public string InterestedIn { get; set; }
        public List<MemberTagListItem> Tags { get; set; }
        public int Status { get; set; }
        public string StatusText { get; set; }
        public string Birthday { get; set; }
        public string Popularity { get; set; }
        public string Responsibility { get; set; }
        public int? ViewsCount { get; set; }
        public string ViewsCountText { get; set; }
        public string Connection { get; set; }
        public string LastAction { get; set; }
        public string Registered { get; set; }
        public string Updated { get; set; }
        public int TotalFriends { get; set; }
        public int TotalNewsfeed { get; set; }
        public int TotalPhotos { get; set; }
        public int TotalClosedAlbums { get; set; }
        public int TotalAlbums { get; set; }
        public int TotalPublicAlbums { get; set; }
        public bool IsQuestionGameVoted { get; set; }
        public bool IsQuestionGameVotedForMe { get; set; }
        public bool IsFriend { get; set; }
        public bool IsFollowed { get; set; }
        /// <summary>
        /// True when any of the three VIP tier flags is set. It is not serialized, so only the tier
        /// flags travel.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [IgnoreMember]
        public bool IsVip => IsVipDiamond || IsVipGold || IsVipSilver;
        public bool IsBlocked { get; set; }
        public bool IsInvited { get; set; }


        /// <summary>
        /// Tier flags that IsVip reads. MemberListItem copies all three.
        /// </summary>
        public bool IsVipDiamond { get; set; }
        public bool IsVipGold { get; set; }
        public bool IsVipSilver { get; set; }
        public bool IsCheckingPhoto { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsAdmin { get; set; }
        public bool IsChristmasTreeButtonVisible { get; set; }
        public string DistanceToCurrentUser { get; set; }
        public int Epithet { get; set; }
        public bool HasCommunicatedBefore { get; set; }
        public bool HasEverAnswered { get; set; }
        public ProfileCompletionStatus ProfileCompletionStatus { get; set; }
        public RateConversationButton RateConversationButton { get; set; }
        public bool IsPhotoVerified { get; set; }

    }
}
