/*
 * Adds per-conversation state to the indexed-key paginator of thread list items: a thread lock,
 * video id, VIP mail flags and banner, lock time left, heading and a translate switch, all
 * serialized by MessagePack with integer keys.
 */
using Common.Models;
using System;

namespace Common.DataModels
{
    using MessagePack;
    using Newtonsoft.Json;
    using System;
    using Xamarin.CommunityToolkit.ObjectModel;
    using Xamarin.Forms;

    /// <summary>
    /// Without the true argument, MessagePack uses the numeric Key attributes; these start at 10,
    /// and a new member needs a number not used here or in the base class.
    /// </summary>
    [MessagePackObject]
    public class MessageListPaginator : GenericPaginatorIndexedKeys<ThreadListItem>
    {
        /// <summary>
        /// The private setter means only code inside this class can assign the lock.
        /// </summary>
        [Key(10)]
        public ThreadLock ThreadLock { get; private set; }

        [Key(11)]
        public Guid? Video { get; set; }

        [Key(12)]
        public bool IsVipMailButtonVisible { get; set; }

        [Key(13)]
        public bool IsVipMailActive { get; set; }

        [Key(14)]
        public bool IsMessageEditingForVipMembersOnly { get; set; }

        [Key(15)]
        public bool IsVipMailBannerVisible { get; set; }

        [Key(16)]
        public MessagesVipBanner VipBanner { get; set; }

        [Key(17)]
        public TimeSpan? MemberLockTimeLeft { get; set; }

        [Key(18)]
        public bool IsFirstMessageSuggestionActive { get; set; }

        [Key(19)]
        public string Heading { get; set; }

        [Key(20)]
        public bool IsTranslateEnabled { get; set; }
    }
}
