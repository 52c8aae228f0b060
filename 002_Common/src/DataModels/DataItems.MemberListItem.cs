/*
 * Compact member row for lists, serialized by MessagePack with integer keys 0 to 31. It can be
 * built from a full profile or from a navigation user. It adds a title, a photo URL and a VIP flag
 * computed on each read, and two settable URL strings; neither serializer writes any of these.
 */
using Common.Models;
using MessagePack;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Attribute = System.Attribute;
using DateTime = System.DateTime;


namespace Common.DataModels
{
    [MessagePackObject(false)]
    public class MemberListItem
    {
        public MemberListItem()
        {
        }

        /// <summary>
        /// Copies identity, the flags, the city name into Location, photo, sex and status. SubId,
        /// Subtitle, Photos, Badges and the other fields keep their defaults, and item must not be
        /// null.
        /// </summary>
        public MemberListItem(MemberItem item)
        {
            Age = item.Age;
            Id = item.Id;
            IsAdmin = item.IsAdmin;
            IsBlocked = item.IsBlocked;
            IsDeleted = item.IsDeleted;
            IsFollowed = item.IsFollowed;
            IsFriend = item.IsFriend;
            IsVipDiamond = item.IsVipDiamond;
            IsVipGold = item.IsVipGold;
            IsVipSilver = item.IsVipSilver;
            IsPhotoVerified = item.IsPhotoVerified;
            Location = item.LocationCity;
            Name = item.Name;
            Photo = item.Photo;
            Sex = item.Sex;
            Status = item.Status;
        }

        /// <summary>
        /// Copies only id, name, age, sex, photo and the three VIP tiers. All other fields keep
        /// their defaults, such as Status 0 and a null Location.
        /// </summary>
        public MemberListItem(NavigationUserItem item)
        {
            Id = item.Id;
            Name = item.Name;
            Age = item.Age;
            Sex = item.Sex;
            Photo = item.Photo;
            IsVipDiamond = item.IsVipDiamond;
            IsVipGold = item.IsVipGold;
            IsVipSilver = item.IsVipSilver;
        }

        /// <summary>
        /// Title and TitleSimple produce the same text, for example "Ann, 30".
        /// </summary>
        [JsonIgnore]
        [IgnoreMember]
        public string Title => $"{Name}, {Age}";

        [JsonIgnore]
        [IgnoreMember]
        public string TitleSimple => $"{Name}, {Age}";

        /// <summary>
        /// Rebuilt on every read from Photo and Sex by the media helper, which is also passed 125
        /// and 85.
        /// </summary>
        [JsonIgnore]
        [IgnoreMember]
        public string PhotoUrl => Helpers.Media.Profile(Photo, Sex, 125, 85);

        /// <summary>
        /// Settable but ignored by both serializers, so this value and UrlPlaceholderForList exist
        /// only in memory and are lost on a serialization round trip.
        /// </summary>
        [JsonIgnore]
        [IgnoreMember]
        public string UrlForList { get; set; }

        [JsonIgnore]
        [IgnoreMember]
        public string UrlPlaceholderForList { get; set; }

        /// <summary>
        /// True when any tier flag is set, and computed rather than stored.
        /// </summary>
        [JsonIgnore]
        [IgnoreMember]
        public bool IsVip => IsVipDiamond || IsVipGold || IsVipSilver;

        /// <summary>
        /// Key numbers fix the binary layout. New fields need numbers above 31, and existing
        /// numbers must not change, or data written earlier is read into the wrong fields.
        /// </summary>
        [Key(0)] public long Id { get; set; }
        [Key(1)] public long? SubId { get; set; }
        [Key(2)] public long? SubType { get; set; }
        [Key(3)] public string Name { get; set; }
        [Key(4)] public int Age { get; set; }
        [Key(5)] public int Sex { get; set; }
        [Key(6)] public string Subtitle { get; set; }
        [Key(7)] public string Location { get; set; }
        [Key(8)] public string Photo { get; set; }
        [Key(9)] public List<AlbumListItem> Photos { get; set; }
        [Key(10)] public int Status { get; set; }
        [Key(11)] public string StatusText { get; set; }
        [Key(12)] public bool IsNew { get; set; }
        [Key(13)] public bool IsDeleted { get; set; }
        [Key(14)] public bool IsAdmin { get; set; }
        [Key(15)] public bool IsFriend { get; set; }
        [Key(16)] public bool IsFollowed { get; set; }
        [Key(17)] public bool IsVipDiamond { get; set; }
        [Key(18)] public bool IsVipGold { get; set; }
        [Key(19)] public bool IsVipSilver { get; set; }
        [Key(20)] public bool IsBlocked { get; set; }
        [Key(21)] public bool IsLocked { get; set; }
        [Key(22)] public bool IsAnsweredAtLeastOnce { get; set; }
        /// <summary>
        /// Marked obsolete, yet still serialized under key 23.
        /// </summary>
        [System.Obsolete][Key(23)] public bool IsResponseRated { get; set; }
        [Key(24)] public int? DontWantToCommunicateId { get; set; }
        [Key(25)] public int? DontWantToCommunicateMessageId { get; set; }
        /// <summary>
        /// Date holds text and DateTime holds a nullable value. The two are serialized
        /// independently and neither is derived from the other.
        /// </summary>
        [Key(26)] public string Date { get; set; }
        [Key(27)] public DateTime? DateTime { get; set; }
        [Key(28)] public bool IsProfileVisible { get; set; }

        [Key(29)] public bool HasPhotoWithFace { get; set; }

        [Key(30)] public MemberBadge Badges { get; set; }

        [Key(31)] public bool IsPhotoVerified { get; set; }
    }
}
