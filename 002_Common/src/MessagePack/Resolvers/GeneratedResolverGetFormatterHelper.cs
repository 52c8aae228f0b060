/*
 * Maps a CLR Type to a newly created MessagePack formatter for it, or to null when the type is not
 * one it handles. The static constructor builds a table from 77 exact types to the numbers 0
 * through 76. GetFormatter finds a type's number there and then uses a switch to build the
 * matching formatter, so each number in the table must have a case with the same number below. The
 * table is never written after construction. GeneratedResolver calls GetFormatter once per
 * requested type and caches the result, so on that path each formatter is built once per type.
 */
#pragma warning disable 618
#pragma warning disable 612
#pragma warning disable 414
#pragma warning disable 168

namespace MessagePack.Resolvers
{
    using System;
    using MessagePack;

    /// <summary>
    /// Internal, so only code in this assembly can ask it for formatters; apart from the table it
    /// holds no state.
    /// </summary>
    internal static class GeneratedResolverGetFormatterHelper
    {
        /// <summary>
        /// Keys are compared as Type objects, so a match must be exact: List&lt;MemberListItem&gt;
        /// and List&lt;ThreadListItem&gt; are separate keys, and a subclass, an interface or
        /// Nullable&lt;AlbumType&gt; finds no entry.
        /// </summary>
        static readonly global::System.Collections.Generic.Dictionary<Type, int> lookup;

        /// <summary>
        /// Runs once before the first GetFormatter call, so the table is complete before any
        /// lookup; a duplicated key in the initializer would make Add throw here, and the class
        /// would then fail to initialize.
        /// </summary>
        static GeneratedResolverGetFormatterHelper()
        {
            // Capacity 77 equals the entry count, so the table is filled without regrowing. The
            // numbers are grouped: 0 to 13 are container types, 14 and 15 paginators, 16 to 25
            // standard collection types, 26 to 45 enums and 46 to 76 model classes. Adding a type
            // means a new key here, a case with the same number below, and a larger capacity.
            lookup = new global::System.Collections.Generic.Dictionary<Type, int>(77)
            {
                {typeof(global::Common.DataModels.GenericContainer<global::Common.DataModels.GenericPaginator<global::Common.DataModels.MemberListItem>>), 0 },
                {typeof(global::Common.DataModels.GenericContainer<global::Common.DataModels.GenericPaginatorIndexedKeys<global::Common.DataModels.MemberListItem>>), 1 },
                {typeof(global::Common.DataModels.GenericContainer<global::Common.DataModels.MainPageModel>), 2 },
                {typeof(global::Common.DataModels.GenericContainer<global::Common.DataModels.MemberItem>), 3 },
                {typeof(global::Common.DataModels.GenericContainer<global::Common.DataModels.MemberListItem>), 4 },
                {typeof(global::Common.DataModels.GenericContainer<global::Common.DataModels.MemberListPaginator>), 5 },
                {typeof(global::Common.DataModels.GenericContainer<global::Common.DataModels.MessageListPaginator>), 6 },
                {typeof(global::Common.DataModels.GenericContainer<global::Common.DataModels.NotificationItem>), 7 },
                {typeof(global::Common.DataModels.GenericContainer<global::Common.DataModels.PhotoListPaginator>), 8 },
                {typeof(global::Common.DataModels.GenericContainer<global::Common.DataModels.SubscriptionItem>), 9 },
                {typeof(global::Common.DataModels.GenericContainer<global::Common.DataModels.ThreadListItem>), 10 },
                {typeof(global::Common.DataModels.GenericContainer<global::Common.DataModels.ThreadListPaginator>), 11 },
                {typeof(global::Common.DataModels.GenericContainer<global::Common.DataModels.VipFilterFormItem>), 12 },
                {typeof(global::Common.DataModels.GenericContainer<global::Common.DataModels.VipSettingsItem>), 13 },
                {typeof(global::Common.DataModels.GenericPaginator<global::Common.DataModels.MemberListItem>), 14 },
                {typeof(global::Common.DataModels.GenericPaginatorIndexedKeys<global::Common.DataModels.MemberListItem>), 15 },
                {typeof(global::System.Collections.Generic.Dictionary<int, string>), 16 },
                {typeof(global::System.Collections.Generic.KeyValuePair<string, string>), 17 },
                {typeof(global::System.Collections.Generic.List<global::Common.DataModels.AlbumListItem>), 18 },
                {typeof(global::System.Collections.Generic.List<global::Common.DataModels.MemberGiftsItem>), 19 },
                {typeof(global::System.Collections.Generic.List<global::Common.DataModels.MemberListItem>), 20 },
                {typeof(global::System.Collections.Generic.List<global::Common.DataModels.MemberTagListItem>), 21 },
                {typeof(global::System.Collections.Generic.List<global::Common.DataModels.QuestionGameUser>), 22 },
                {typeof(global::System.Collections.Generic.List<global::Common.DataModels.SubscriptionListItem>), 23 },
                {typeof(global::System.Collections.Generic.List<global::Common.DataModels.ThreadListItem>), 24 },
                {typeof(global::System.Collections.Generic.List<global::System.Collections.Generic.KeyValuePair<string, string>>), 25 },
                {typeof(global::Common.Models.AdsVisibility), 26 },
                {typeof(global::Common.Models.AlbumPermissionStatus), 27 },
                {typeof(global::Common.Models.AlbumPermissionType), 28 },
                {typeof(global::Common.Models.AlbumType), 29 },
                {typeof(global::Common.Models.BadgeType), 30 },
                {typeof(global::Common.Models.CreditsShareType), 31 },
                {typeof(global::Common.Models.MemberBadge), 32 },
                {typeof(global::Common.Models.MembershipPricing), 33 },
                {typeof(global::Common.Models.MessageListType), 34 },
                {typeof(global::Common.Models.MessageStatus), 35 },
                {typeof(global::Common.Models.MessagesVipBanner), 36 },
                {typeof(global::Common.Models.NotificationType), 37 },
                {typeof(global::Common.Models.PreWriteCheckupResult), 38 },
                {typeof(global::Common.Models.ProfileCompletionStatus), 39 },
                {typeof(global::Common.Models.RestrictedArea), 40 },
                {typeof(global::Common.Models.UserSettingsGroupType), 41 },
                {typeof(global::Common.Models.UserState), 42 },
                {typeof(global::Common.Models.VipSettingsGroupType), 43 },
                {typeof(global::Common.Models.VipSettingsType), 44 },
                {typeof(global::Xamarin.Essentials.AppTheme), 45 },
                {typeof(global::Common.DataModels.AlbumListItem), 46 },
                {typeof(global::Common.DataModels.FromTo), 47 },
                {typeof(global::Common.DataModels.ListPropertyItem), 48 },
                {typeof(global::Common.DataModels.Location), 49 },
                {typeof(global::Common.DataModels.MainPageModel), 50 },
                {typeof(global::Common.DataModels.MemberGiftsItem), 51 },
                {typeof(global::Common.DataModels.MemberItem), 52 },
                {typeof(global::Common.DataModels.MemberListItem), 53 },
                {typeof(global::Common.DataModels.MemberListPaginator), 54 },
                {typeof(global::Common.DataModels.MemberTagListItem), 55 },
                {typeof(global::Common.DataModels.MessageListPaginator), 56 },
                {typeof(global::Common.DataModels.MessagePackTypeHints), 57 },
                {typeof(global::Common.DataModels.NavigationUserItem), 58 },
                {typeof(global::Common.DataModels.NotificationItem), 59 },
                {typeof(global::Common.DataModels.PhotoListPaginator), 60 },
                {typeof(global::Common.DataModels.PreWriteCheckupResponse), 61 },
                {typeof(global::Common.DataModels.QuestionGameResponse), 62 },
                {typeof(global::Common.DataModels.QuestionGameUser), 63 },
                {typeof(global::Common.DataModels.SubscriptionFormItem), 64 },
                {typeof(global::Common.DataModels.SubscriptionItem), 65 },
                {typeof(global::Common.DataModels.SubscriptionListItem), 66 },
                {typeof(global::Common.DataModels.ThreadAdBannerListItem), 67 },
                {typeof(global::Common.DataModels.ThreadCustomSuggestionListItem), 68 },
                {typeof(global::Common.DataModels.ThreadEroClubMessageListItem), 69 },
                {typeof(global::Common.DataModels.ThreadListItem), 70 },
                {typeof(global::Common.DataModels.ThreadListPaginator), 71 },
                {typeof(global::Common.DataModels.ThreadLock), 72 },
                {typeof(global::Common.DataModels.UserSettingsItem), 73 },
                {typeof(global::Common.DataModels.VipFilterFormItem), 74 },
                {typeof(global::Common.DataModels.VipSettingsItem), 75 },
                {typeof(global::Common.RateConversationButton), 76 },
            };
        }

        /// <summary>
        /// Returns object because no generic type is available here; the caller casts the result to
        /// IMessagePackFormatter&lt;T&gt;, which works because each case builds the formatter for
        /// exactly the type that carries its number.
        /// </summary>
        internal static object GetFormatter(Type t)
        {
            int key;
            // An unknown type returns null before the switch is reached, so an unsupported type
            // costs a single hash lookup.
            if (!lookup.TryGetValue(t, out key)) return null;

            // For example, typeof(AlbumType) yields 29, which builds an AlbumTypeFormatter, and
            // typeof(List<ThreadListItem>) yields 24, which builds a
            // ListFormatter<ThreadListItem>. Every call creates a fresh instance.
            switch (key)
            {
                // Numbers 0 to 13 each close GenericContainerFormatter over one payload type; only
                // these listed payloads are covered, so a GenericContainer over any other type
                // gets null here.
                case 0: return new MessagePack.Formatters.Common.DataModels.GenericContainerFormatter<global::Common.DataModels.GenericPaginator<global::Common.DataModels.MemberListItem>>();
                case 1: return new MessagePack.Formatters.Common.DataModels.GenericContainerFormatter<global::Common.DataModels.GenericPaginatorIndexedKeys<global::Common.DataModels.MemberListItem>>();
                case 2: return new MessagePack.Formatters.Common.DataModels.GenericContainerFormatter<global::Common.DataModels.MainPageModel>();
                case 3: return new MessagePack.Formatters.Common.DataModels.GenericContainerFormatter<global::Common.DataModels.MemberItem>();
                case 4: return new MessagePack.Formatters.Common.DataModels.GenericContainerFormatter<global::Common.DataModels.MemberListItem>();
                case 5: return new MessagePack.Formatters.Common.DataModels.GenericContainerFormatter<global::Common.DataModels.MemberListPaginator>();
                case 6: return new MessagePack.Formatters.Common.DataModels.GenericContainerFormatter<global::Common.DataModels.MessageListPaginator>();
                case 7: return new MessagePack.Formatters.Common.DataModels.GenericContainerFormatter<global::Common.DataModels.NotificationItem>();
                case 8: return new MessagePack.Formatters.Common.DataModels.GenericContainerFormatter<global::Common.DataModels.PhotoListPaginator>();
                case 9: return new MessagePack.Formatters.Common.DataModels.GenericContainerFormatter<global::Common.DataModels.SubscriptionItem>();
                case 10: return new MessagePack.Formatters.Common.DataModels.GenericContainerFormatter<global::Common.DataModels.ThreadListItem>();
                case 11: return new MessagePack.Formatters.Common.DataModels.GenericContainerFormatter<global::Common.DataModels.ThreadListPaginator>();
                case 12: return new MessagePack.Formatters.Common.DataModels.GenericContainerFormatter<global::Common.DataModels.VipFilterFormItem>();
                case 13: return new MessagePack.Formatters.Common.DataModels.GenericContainerFormatter<global::Common.DataModels.VipSettingsItem>();
                // 14 and 15 cover the two paginator shapes, each over MemberListItem only.
                case 14: return new MessagePack.Formatters.Common.DataModels.GenericPaginatorFormatter<global::Common.DataModels.MemberListItem>();
                case 15: return new MessagePack.Formatters.Common.DataModels.GenericPaginatorIndexedKeysFormatter<global::Common.DataModels.MemberListItem>();
                // 16 to 25 reuse the library's dictionary, pair and list formatters for specific
                // closed types. Those formatters fetch their element formatters from the resolver
                // in the options, so List<ThreadListItem> also relies on ThreadListItem, which
                // this table holds at 70.
                case 16: return new global::MessagePack.Formatters.DictionaryFormatter<int, string>();
                case 17: return new global::MessagePack.Formatters.KeyValuePairFormatter<string, string>();
                case 18: return new global::MessagePack.Formatters.ListFormatter<global::Common.DataModels.AlbumListItem>();
                case 19: return new global::MessagePack.Formatters.ListFormatter<global::Common.DataModels.MemberGiftsItem>();
                case 20: return new global::MessagePack.Formatters.ListFormatter<global::Common.DataModels.MemberListItem>();
                case 21: return new global::MessagePack.Formatters.ListFormatter<global::Common.DataModels.MemberTagListItem>();
                case 22: return new global::MessagePack.Formatters.ListFormatter<global::Common.DataModels.QuestionGameUser>();
                case 23: return new global::MessagePack.Formatters.ListFormatter<global::Common.DataModels.SubscriptionListItem>();
                case 24: return new global::MessagePack.Formatters.ListFormatter<global::Common.DataModels.ThreadListItem>();
                // Each element of this list is written by whatever formatter the options' resolver
                // gives for KeyValuePair<string, string>, which this table supplies at 17.
                case 25: return new global::MessagePack.Formatters.ListFormatter<global::System.Collections.Generic.KeyValuePair<string, string>>();
                // 26 is AdsVisibilityFormatter, and 27 to 44 are the integer-casting enum
                // formatters of Common.Models, in the same order as their table entries.
                case 26: return new MessagePack.Formatters.Common.Models.AdsVisibilityFormatter();
                case 27: return new MessagePack.Formatters.Common.Models.AlbumPermissionStatusFormatter();
                case 28: return new MessagePack.Formatters.Common.Models.AlbumPermissionTypeFormatter();
                case 29: return new MessagePack.Formatters.Common.Models.AlbumTypeFormatter();
                case 30: return new MessagePack.Formatters.Common.Models.BadgeTypeFormatter();
                case 31: return new MessagePack.Formatters.Common.Models.CreditsShareTypeFormatter();
                case 32: return new MessagePack.Formatters.Common.Models.MemberBadgeFormatter();
                case 33: return new MessagePack.Formatters.Common.Models.MembershipPricingFormatter();
                case 34: return new MessagePack.Formatters.Common.Models.MessageListTypeFormatter();
                case 35: return new MessagePack.Formatters.Common.Models.MessageStatusFormatter();
                case 36: return new MessagePack.Formatters.Common.Models.MessagesVipBannerFormatter();
                case 37: return new MessagePack.Formatters.Common.Models.NotificationTypeFormatter();
                case 38: return new MessagePack.Formatters.Common.Models.PreWriteCheckupResultFormatter();
                case 39: return new MessagePack.Formatters.Common.Models.ProfileCompletionStatusFormatter();
                case 40: return new MessagePack.Formatters.Common.Models.RestrictedAreaFormatter();
                case 41: return new MessagePack.Formatters.Common.Models.UserSettingsGroupTypeFormatter();
                case 42: return new MessagePack.Formatters.Common.Models.UserStateFormatter();
                case 43: return new MessagePack.Formatters.Common.Models.VipSettingsGroupTypeFormatter();
                case 44: return new MessagePack.Formatters.Common.Models.VipSettingsTypeFormatter();
                // 45 covers AppTheme from Xamarin.Essentials with a formatter whose namespace
                // mirrors that library's.
                case 45: return new MessagePack.Formatters.Xamarin.Essentials.AppThemeFormatter();
                // 46 to 75 give one formatter per model class in Common.DataModels, each matched
                // only to its own class.
                case 46: return new MessagePack.Formatters.Common.DataModels.AlbumListItemFormatter();
                case 47: return new MessagePack.Formatters.Common.DataModels.FromToFormatter();
                case 48: return new MessagePack.Formatters.Common.DataModels.ListPropertyItemFormatter();
                case 49: return new MessagePack.Formatters.Common.DataModels.LocationFormatter();
                case 50: return new MessagePack.Formatters.Common.DataModels.MainPageModelFormatter();
                case 51: return new MessagePack.Formatters.Common.DataModels.MemberGiftsItemFormatter();
                case 52: return new MessagePack.Formatters.Common.DataModels.MemberItemFormatter();
                case 53: return new MessagePack.Formatters.Common.DataModels.MemberListItemFormatter();
                case 54: return new MessagePack.Formatters.Common.DataModels.MemberListPaginatorFormatter();
                case 55: return new MessagePack.Formatters.Common.DataModels.MemberTagListItemFormatter();
                case 56: return new MessagePack.Formatters.Common.DataModels.MessageListPaginatorFormatter();
                case 57: return new MessagePack.Formatters.Common.DataModels.MessagePackTypeHintsFormatter();
                case 58: return new MessagePack.Formatters.Common.DataModels.NavigationUserItemFormatter();
                case 59: return new MessagePack.Formatters.Common.DataModels.NotificationItemFormatter();
                case 60: return new MessagePack.Formatters.Common.DataModels.PhotoListPaginatorFormatter();
                case 61: return new MessagePack.Formatters.Common.DataModels.PreWriteCheckupResponseFormatter();
                case 62: return new MessagePack.Formatters.Common.DataModels.QuestionGameResponseFormatter();
                case 63: return new MessagePack.Formatters.Common.DataModels.QuestionGameUserFormatter();
                case 64: return new MessagePack.Formatters.Common.DataModels.SubscriptionFormItemFormatter();
                case 65: return new MessagePack.Formatters.Common.DataModels.SubscriptionItemFormatter();
                case 66: return new MessagePack.Formatters.Common.DataModels.SubscriptionListItemFormatter();
                case 67: return new MessagePack.Formatters.Common.DataModels.ThreadAdBannerListItemFormatter();
                case 68: return new MessagePack.Formatters.Common.DataModels.ThreadCustomSuggestionListItemFormatter();
                case 69: return new MessagePack.Formatters.Common.DataModels.ThreadEroClubMessageListItemFormatter();
                case 70: return new MessagePack.Formatters.Common.DataModels.ThreadListItemFormatter();
                case 71: return new MessagePack.Formatters.Common.DataModels.ThreadListPaginatorFormatter();
                case 72: return new MessagePack.Formatters.Common.DataModels.ThreadLockFormatter();
                case 73: return new MessagePack.Formatters.Common.DataModels.UserSettingsItemFormatter();
                case 74: return new MessagePack.Formatters.Common.DataModels.VipFilterFormItemFormatter();
                case 75: return new MessagePack.Formatters.Common.DataModels.VipSettingsItemFormatter();
                // 76 is the only entry whose type sits directly in the Common namespace, so its
                // formatter lives one namespace level higher than the others.
                case 76: return new MessagePack.Formatters.Common.RateConversationButtonFormatter();
                // Returns null for a table number that has no case, the same answer as for an
                // unknown type; each number from 0 to 76 in the table has a case above.
                default: return null;
            }
        }
    }
}
