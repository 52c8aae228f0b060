using Common.Models;
using MessagePack;
using Newtonsoft.Json;
using System;
using DateTime = System.DateTime;

namespace Common.DataModels
{
    /// <summary>
    /// One message of a thread, or one thread of the inbox list. Serialized as an array by integer
    /// keys 0-28 (ThreadListItemFormatter); keep the keys stable and add new ones from 29 on.
    /// </summary>
    [MessagePackObject(false)]
    public class ThreadListItem : BindableBase
    {
        /// <summary>
        /// The AttachmentType values the thread views switch on; the named ones mirror
        /// MessageAttachmentType.
        /// </summary>
        public const int AttachmentTypeSummary = (int) MessageAttachmentType.MessageSummary;
        public const int AttachmentTypeLink = (int) MessageAttachmentType.Link;
        public const int AttachmentTypePhoto = (int) MessageAttachmentType.Photo;
        public const int AttachmentTypeKiss = (int) MessageAttachmentType.Kiss;
        public const int AttachmentTypeGift = (int) MessageAttachmentType.Gift;
        public const int AttachmentTypeTest = (int) MessageAttachmentType.Test;
        public const int AttachmentTypeSticker = (int) MessageAttachmentType.Sticker;
        public const int AttachmentTypeAlbumRequest = (int) MessageAttachmentType.AlbumRequest;
        public const int AttachmentTypePaidAlbum = (int) MessageAttachmentType.PaidAlbum;
        public const int AttachmentTypeQuestionGameMutualVote = (int) MessageAttachmentType.QuestionGameMutualVote;
        public const int AttachmentTypeGiphy = (int) MessageAttachmentType.Giphy;
        public const int AttachmentTypeUnsafePhoto = (int) MessageAttachmentType.UnsafePhoto;

        /// <summary>
        /// The friendship-request view reads 22 and 23 as open invitations, 24 as cancelled and 25
        /// as the answer.
        /// </summary>
        public const int AttachmentTypeNameFriendshipRequest = (int) MessageAttachmentType.FriendshipRequest;
        public const int AttachmentTypePhotoFriendshipRequest = (int) MessageAttachmentType.FriendshipRequestAnswered;
        public const int AttachmentTypeStatusFriendshipRequest = (int) MessageAttachmentType.FriendshipRequestCanceled;
        public const int AttachmentTypeAgeFriendshipRequest = (int) MessageAttachmentType.FriendshipResponse;
        public const int AttachmentTypeGameButtons = (int) MessageAttachmentType.GameButtons;
        public const int AttachmentTypeBeMineMutualVote = (int) MessageAttachmentType.BeMineMutualVote;
        public const int AttachmentTypeWouldLikeMutualVote = (int) MessageAttachmentType.WouldLikeMutualVote;
        public const int AttachmentTypeAudio = (int) MessageAttachmentType.Audio;
        public const int AttachmentTypeRateConversationButtons = (int) MessageAttachmentType.RateConversationButtons;
        public const int AttachmentTypeShowFullPhoto = (int) MessageAttachmentType.PhotoV2;
        public const int AttachmentTypeTranslate = (int) MessageAttachmentType.Translate;

        /// <summary>
        /// No MessageAttachmentType value exists for these two; they take numbers no other type
        /// uses. Both draw nothing.
        /// </summary>
        public const int AttachmentTypeReactionOnMessage = 40;
        public const int AttachmentTypeAudioConferenceEvent = 41;

        private bool _isNew;
        private bool _isSelected;

        /// <summary>
        /// "Name, Age" of User; null without a User.
        /// </summary>
        [JsonIgnore]
        [IgnoreMember]
        public string Title => User?.Title;

        /// <summary>
        /// Set by the list the row sits in; a list shows a delete button only when it is set.
        /// </summary>
        [JsonIgnore]
        [IgnoreMember]
        public EventHandler OnDelete { get; set; }

        /// <summary>
        /// Selection in the inbox list; not serialized. A change redraws the row.
        /// </summary>
        [JsonIgnore]
        [IgnoreMember]
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                OnPropertyChanged();
            }
        }

        [Key(0)] public MemberListItem User { get; set; }
        [Key(1)] public MemberListItem OtherUser { get; set; }
        [Key(2)] public long Id { get; set; }
        [Key(3)] public MessageStatus Status { get; set; }
        [Key(4)] public long? AdId { get; set; }
        [Key(5)] public long ThreadId { get; set; }
        [Key(6)] public string Message { get; set; }
        /// <summary>
        /// The Date string and DateTime are separate keys; neither is derived from the other.
        /// </summary>
        [Key(7)] public string Date { get; set; }
        [Key(8)] public DateTime DateTime { get; set; }
        [Key(9)] public int AttachmentType { get; set; }
        [Key(10)] public string Attachment { get; set; }
        [Key(11)] public bool IsLiked { get; set; }

        /// <summary>
        /// A change redraws the row, as IsSelected does.
        /// </summary>
        [Key(12)]
        public bool IsNew
        {
            get => _isNew;
            set
            {
                _isNew = value;
                OnPropertyChanged();
            }
        }

        [Key(13)] public bool IsNewReceiver { get; set; }
        [Key(14)] public bool IsAnswered { get; set; }
        [Key(15)] public bool IsSuper { get; set; }
        [Key(16)] public bool IsLastMessageOfTheDay { get; set; }
        [Key(17)] public bool IsLastMessageOfTheThread { get; set; }
        [Key(18)] public bool IsSystemMessage { get; set; }
        [Key(19)] public bool IsFirstMessageOfTheDay { get; set; }
        [Key(20)] public bool IsFirstMessage { get; set; }
        [Key(21)] public Guid? Video { get; set; }
        [Key(22)] public ThreadListItem QuotedMessage { get; set; }
        [Key(23)] public bool IsNegative { get; set; }
        [Key(24)] public bool IsAnsweredAtLeastOnce { get; set; }
        [Key(25)] public bool IsLastReceiverMessage { get; set; }
        [Key(26)] public bool IsLastReceiverReadMessage { get; set; }
        [Key(27)] public bool IsReceiverAnsweredAtLeastOnce { get; set; }
        [Key(28)] public bool IsLastSenderReadMessage { get; set; }

        /// <summary>
        /// A shallow copy: User, OtherUser and QuotedMessage are the same objects as in this item.
        /// </summary>
        public ThreadListItem Copy()
        {
            return (ThreadListItem) MemberwiseClone();
        }
    }
}
