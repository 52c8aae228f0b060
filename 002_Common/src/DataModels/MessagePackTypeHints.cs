/*
 * Groups one GenericContainer property per MessagePack model type, covering pages, paginators,
 * list items and settings. The class has no logic and only declares these closed generic types as
 * typed members. MessagePack writes each property under its property name.
 */
using MessagePack;

namespace Common.DataModels
{
    /// <summary>
    /// Keys come from property names, so renaming a property changes its key in serialized data.
    /// </summary>
    [MessagePackObject(true)]
    public class MessagePackTypeHints
    {
        public GenericContainer<MainPageModel> MainPage { get; set; }
        public GenericContainer<MemberListPaginator> MemberListPaginator { get; set; }
        public GenericContainer<ThreadListPaginator> ThreadListPaginator { get; set; }
        public GenericContainer<MemberListItem> MemberListItem { get; set; }
        public GenericContainer<MessageListPaginator> MessageListPaginator { get; set; }
        public GenericContainer<MemberItem> MemberItem { get; set; }
        public GenericContainer<PhotoListPaginator> PhotoListPaginator { get; set; }
        public GenericContainer<VipSettingsItem> VipSettingsItem { get; set; }
        public GenericContainer<ThreadListItem> ThreadListItem { get; set; }
        public GenericContainer<NotificationItem> NotificationItem { get; set; }
        public GenericContainer<SubscriptionItem> SubscriptionItem { get; set; }
        public GenericContainer<VipFilterFormItem> VipFilterFormItem { get; set; }
        /// <summary>
        /// Property names spell out the nested generic type in words, because angle brackets cannot
        /// appear in a member name.
        /// </summary>
        public GenericContainer<GenericPaginator<MemberListItem>> GenericPaginatorMemberListItem { get; set; }
        public GenericContainer<GenericPaginatorIndexedKeys<MemberListItem>> GenericPaginatorIndexedKeysMemberListItem { get; set; }
    }
}
