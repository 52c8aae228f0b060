#pragma warning disable 108 // refers to hiding.
#pragma warning disable 162
#pragma warning disable 219
#pragma warning disable 414
#pragma warning disable 649
#pragma warning disable 1591 // document public items

namespace MessagePack.Formatters.Common.DataModels
{
    using System;
    using System.Buffers;

    using MessagePack;

    public sealed class MemberTagListItemFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Common.DataModels.MemberTagListItem>
    {
        private static ReadOnlySpan<byte> GetSpan_TagId() => new byte[6] { 165, 84, 97, 103, 73, 100 };
        private static ReadOnlySpan<byte> GetSpan_Intersects() => new byte[11] { 170, 73, 110, 116, 101, 114, 115, 101, 99, 116, 115 };
        private static ReadOnlySpan<byte> GetSpan_Name() => new byte[5] { 164, 78, 97, 109, 101 };
        private static ReadOnlySpan<byte> GetSpan_CategorySlug() => new byte[13] { 172, 67, 97, 116, 101, 103, 111, 114, 121, 83, 108, 117, 103 };
        private static ReadOnlySpan<byte> GetSpan_CategoryPosition() => new byte[17] { 176, 67, 97, 116, 101, 103, 111, 114, 121, 80, 111, 115, 105, 116, 105, 111, 110 };

        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Common.DataModels.MemberTagListItem value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            var formatterResolver = options.Resolver;
            writer.WriteMapHeader(5);
            writer.WriteRaw(GetSpan_TagId());
            formatterResolver.GetFormatterWithVerify<int?>().Serialize(ref writer, value.TagId, options);
            writer.WriteRaw(GetSpan_Intersects());
            writer.Write(value.Intersects);
            writer.WriteRaw(GetSpan_Name());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Name, options);
            writer.WriteRaw(GetSpan_CategorySlug());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.CategorySlug, options);
            writer.WriteRaw(GetSpan_CategoryPosition());
            writer.Write(value.CategoryPosition);
        }

        public global::Common.DataModels.MemberTagListItem Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            var length = reader.ReadMapHeader();
            var ____result = new global::Common.DataModels.MemberTagListItem();
            for (int i = 0; i < length; i++)
            {
                var stringKey = global::MessagePack.Internal.CodeGenHelpers.ReadStringSpan(ref reader);
                switch (stringKey.Length)
                {
                    case 5:
                        if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) == 430728241492uL)
                        {
                            ____result.TagId = formatterResolver.GetFormatterWithVerify<int?>().Deserialize(ref reader, options);
                            continue;
                        }
                        break;
                    case 10:
                        if (global::System.MemoryExtensions.SequenceEqual<byte>(stringKey, GetSpan_Intersects().Slice(1)))
                        {
                            ____result.Intersects = reader.ReadBoolean();
                            continue;
                        }
                        break;
                    case 4:
                        if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) == 1701667150uL)
                        {
                            ____result.Name = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                            continue;
                        }
                        break;
                    case 12:
                        if (global::System.MemoryExtensions.SequenceEqual<byte>(stringKey, GetSpan_CategorySlug().Slice(1)))
                        {
                            ____result.CategorySlug = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                            continue;
                        }
                        break;
                    case 16:
                        if (global::System.MemoryExtensions.SequenceEqual<byte>(stringKey, GetSpan_CategoryPosition().Slice(1)))
                        {
                            ____result.CategoryPosition = reader.ReadInt32();
                            continue;
                        }
                        break;
                }

                reader.Skip();
            }

            reader.Depth--;
            return ____result;
        }
    }

    public sealed class MessagePackTypeHintsFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Common.DataModels.MessagePackTypeHints>
    {
        private static ReadOnlySpan<byte> GetSpan_MainPage() => new byte[9] { 168, 77, 97, 105, 110, 80, 97, 103, 101 };
        private static ReadOnlySpan<byte> GetSpan_MemberListPaginator() => new byte[20] { 179, 77, 101, 109, 98, 101, 114, 76, 105, 115, 116, 80, 97, 103, 105, 110, 97, 116, 111, 114 };
        private static ReadOnlySpan<byte> GetSpan_ThreadListPaginator() => new byte[20] { 179, 84, 104, 114, 101, 97, 100, 76, 105, 115, 116, 80, 97, 103, 105, 110, 97, 116, 111, 114 };
        private static ReadOnlySpan<byte> GetSpan_MemberListItem() => new byte[15] { 174, 77, 101, 109, 98, 101, 114, 76, 105, 115, 116, 73, 116, 101, 109 };
        private static ReadOnlySpan<byte> GetSpan_MessageListPaginator() => new byte[21] { 180, 77, 101, 115, 115, 97, 103, 101, 76, 105, 115, 116, 80, 97, 103, 105, 110, 97, 116, 111, 114 };
        private static ReadOnlySpan<byte> GetSpan_MemberItem() => new byte[11] { 170, 77, 101, 109, 98, 101, 114, 73, 116, 101, 109 };
        private static ReadOnlySpan<byte> GetSpan_PhotoListPaginator() => new byte[19] { 178, 80, 104, 111, 116, 111, 76, 105, 115, 116, 80, 97, 103, 105, 110, 97, 116, 111, 114 };
        private static ReadOnlySpan<byte> GetSpan_VipSettingsItem() => new byte[16] { 175, 86, 105, 112, 83, 101, 116, 116, 105, 110, 103, 115, 73, 116, 101, 109 };
        private static ReadOnlySpan<byte> GetSpan_ThreadListItem() => new byte[15] { 174, 84, 104, 114, 101, 97, 100, 76, 105, 115, 116, 73, 116, 101, 109 };
        private static ReadOnlySpan<byte> GetSpan_NotificationItem() => new byte[17] { 176, 78, 111, 116, 105, 102, 105, 99, 97, 116, 105, 111, 110, 73, 116, 101, 109 };
        private static ReadOnlySpan<byte> GetSpan_SubscriptionItem() => new byte[17] { 176, 83, 117, 98, 115, 99, 114, 105, 112, 116, 105, 111, 110, 73, 116, 101, 109 };
        private static ReadOnlySpan<byte> GetSpan_VipFilterFormItem() => new byte[18] { 177, 86, 105, 112, 70, 105, 108, 116, 101, 114, 70, 111, 114, 109, 73, 116, 101, 109 };
        private static ReadOnlySpan<byte> GetSpan_GenericPaginatorMemberListItem() => new byte[31] { 190, 71, 101, 110, 101, 114, 105, 99, 80, 97, 103, 105, 110, 97, 116, 111, 114, 77, 101, 109, 98, 101, 114, 76, 105, 115, 116, 73, 116, 101, 109 };
        private static ReadOnlySpan<byte> GetSpan_GenericPaginatorIndexedKeysMemberListItem() => new byte[43] { 217, 41, 71, 101, 110, 101, 114, 105, 99, 80, 97, 103, 105, 110, 97, 116, 111, 114, 73, 110, 100, 101, 120, 101, 100, 75, 101, 121, 115, 77, 101, 109, 98, 101, 114, 76, 105, 115, 116, 73, 116, 101, 109 };

        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Common.DataModels.MessagePackTypeHints value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            var formatterResolver = options.Resolver;
            writer.WriteMapHeader(14);
            writer.WriteRaw(GetSpan_MainPage());
            formatterResolver.GetFormatterWithVerify<global::Common.DataModels.GenericContainer<global::Common.DataModels.MainPageModel>>().Serialize(ref writer, value.MainPage, options);
            writer.WriteRaw(GetSpan_MemberListPaginator());
            formatterResolver.GetFormatterWithVerify<global::Common.DataModels.GenericContainer<global::Common.DataModels.MemberListPaginator>>().Serialize(ref writer, value.MemberListPaginator, options);
            writer.WriteRaw(GetSpan_ThreadListPaginator());
            formatterResolver.GetFormatterWithVerify<global::Common.DataModels.GenericContainer<global::Common.DataModels.ThreadListPaginator>>().Serialize(ref writer, value.ThreadListPaginator, options);
            writer.WriteRaw(GetSpan_MemberListItem());
            formatterResolver.GetFormatterWithVerify<global::Common.DataModels.GenericContainer<global::Common.DataModels.MemberListItem>>().Serialize(ref writer, value.MemberListItem, options);
            writer.WriteRaw(GetSpan_MessageListPaginator());
            formatterResolver.GetFormatterWithVerify<global::Common.DataModels.GenericContainer<global::Common.DataModels.MessageListPaginator>>().Serialize(ref writer, value.MessageListPaginator, options);
            writer.WriteRaw(GetSpan_MemberItem());
            formatterResolver.GetFormatterWithVerify<global::Common.DataModels.GenericContainer<global::Common.DataModels.MemberItem>>().Serialize(ref writer, value.MemberItem, options);
            writer.WriteRaw(GetSpan_PhotoListPaginator());
            formatterResolver.GetFormatterWithVerify<global::Common.DataModels.GenericContainer<global::Common.DataModels.PhotoListPaginator>>().Serialize(ref writer, value.PhotoListPaginator, options);
            writer.WriteRaw(GetSpan_VipSettingsItem());
            formatterResolver.GetFormatterWithVerify<global::Common.DataModels.GenericContainer<global::Common.DataModels.VipSettingsItem>>().Serialize(ref writer, value.VipSettingsItem, options);
            writer.WriteRaw(GetSpan_ThreadListItem());
            formatterResolver.GetFormatterWithVerify<global::Common.DataModels.GenericContainer<global::Common.DataModels.ThreadListItem>>().Serialize(ref writer, value.ThreadListItem, options);
            writer.WriteRaw(GetSpan_NotificationItem());
            formatterResolver.GetFormatterWithVerify<global::Common.DataModels.GenericContainer<global::Common.DataModels.NotificationItem>>().Serialize(ref writer, value.NotificationItem, options);
            writer.WriteRaw(GetSpan_SubscriptionItem());
            formatterResolver.GetFormatterWithVerify<global::Common.DataModels.GenericContainer<global::Common.DataModels.SubscriptionItem>>().Serialize(ref writer, value.SubscriptionItem, options);
            writer.WriteRaw(GetSpan_VipFilterFormItem());
            formatterResolver.GetFormatterWithVerify<global::Common.DataModels.GenericContainer<global::Common.DataModels.VipFilterFormItem>>().Serialize(ref writer, value.VipFilterFormItem, options);
            writer.WriteRaw(GetSpan_GenericPaginatorMemberListItem());
            formatterResolver.GetFormatterWithVerify<global::Common.DataModels.GenericContainer<global::Common.DataModels.GenericPaginator<global::Common.DataModels.MemberListItem>>>().Serialize(ref writer, value.GenericPaginatorMemberListItem, options);
            writer.WriteRaw(GetSpan_GenericPaginatorIndexedKeysMemberListItem());
            formatterResolver.GetFormatterWithVerify<global::Common.DataModels.GenericContainer<global::Common.DataModels.GenericPaginatorIndexedKeys<global::Common.DataModels.MemberListItem>>>().Serialize(ref writer, value.GenericPaginatorIndexedKeysMemberListItem, options);
        }

        public global::Common.DataModels.MessagePackTypeHints Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            var length = reader.ReadMapHeader();
            var ____result = new global::Common.DataModels.MessagePackTypeHints();
            for (int i = 0; i < length; i++)
            {
                var stringKey = global::MessagePack.Internal.CodeGenHelpers.ReadStringSpan(ref reader);
                switch (stringKey.Length)
                {
                    case 8:
                        if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) == 7306915918509597005uL)
                        {
                            ____result.MainPage = formatterResolver.GetFormatterWithVerify<global::Common.DataModels.GenericContainer<global::Common.DataModels.MainPageModel>>().Deserialize(ref reader, options);
                            continue;
                        }
                        break;
                    case 19:
                        var key_C20 = global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey);
                        if (key_C20 == 7587565251981043021uL)
                        {
                            if (global::System.MemoryExtensions.SequenceEqual<byte>(stringKey, GetSpan_MemberListPaginator().Slice(9)))
                            {
                                ____result.MemberListPaginator = formatterResolver.GetFormatterWithVerify<global::Common.DataModels.GenericContainer<global::Common.DataModels.MemberListPaginator>>().Deserialize(ref reader, options);
                                continue;
                            }
                        }
                        else if (key_C20 == 7587549841689045076uL)
                        {
                            if (global::System.MemoryExtensions.SequenceEqual<byte>(stringKey, GetSpan_ThreadListPaginator().Slice(9)))
                            {
                                ____result.ThreadListPaginator = formatterResolver.GetFormatterWithVerify<global::Common.DataModels.GenericContainer<global::Common.DataModels.ThreadListPaginator>>().Deserialize(ref reader, options);
                                continue;
                            }
                        }
                        break;
                    case 14:
                        var key_C15 = global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey);
                        if (key_C15 == 7587565251981043021uL)
                        {
                            if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) == 120282510095475uL)
                            {
                                ____result.MemberListItem = formatterResolver.GetFormatterWithVerify<global::Common.DataModels.GenericContainer<global::Common.DataModels.MemberListItem>>().Deserialize(ref reader, options);
                                continue;
                            }
                        }
                        else if (key_C15 == 7587549841689045076uL)
                        {
                            if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) == 120282510095475uL)
                            {
                                ____result.ThreadListItem = formatterResolver.GetFormatterWithVerify<global::Common.DataModels.GenericContainer<global::Common.DataModels.ThreadListItem>>().Deserialize(ref reader, options);
                                continue;
                            }
                        }
                        break;
                    case 20:
                        if (global::System.MemoryExtensions.SequenceEqual<byte>(stringKey, GetSpan_MessageListPaginator().Slice(1)))
                        {
                            ____result.MessageListPaginator = formatterResolver.GetFormatterWithVerify<global::Common.DataModels.GenericContainer<global::Common.DataModels.MessageListPaginator>>().Deserialize(ref reader, options);
                            continue;
                        }
                        break;
                    case 10:
                        if (global::System.MemoryExtensions.SequenceEqual<byte>(stringKey, GetSpan_MemberItem().Slice(1)))
                        {
                            ____result.MemberItem = formatterResolver.GetFormatterWithVerify<global::Common.DataModels.GenericContainer<global::Common.DataModels.MemberItem>>().Deserialize(ref reader, options);
                            continue;
                        }
                        break;
                    case 18:
                        if (global::System.MemoryExtensions.SequenceEqual<byte>(stringKey, GetSpan_PhotoListPaginator().Slice(1)))
                        {
                            ____result.PhotoListPaginator = formatterResolver.GetFormatterWithVerify<global::Common.DataModels.GenericContainer<global::Common.DataModels.PhotoListPaginator>>().Deserialize(ref reader, options);
                            continue;
                        }
                        break;
                    case 15:
                        if (global::System.MemoryExtensions.SequenceEqual<byte>(stringKey, GetSpan_VipSettingsItem().Slice(1)))
                        {
                            ____result.VipSettingsItem = formatterResolver.GetFormatterWithVerify<global::Common.DataModels.GenericContainer<global::Common.DataModels.VipSettingsItem>>().Deserialize(ref reader, options);
                            continue;
                        }
                        break;
                    case 16:
                        var key_C17 = global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey);
                        if (key_C17 == 7017568532950183758uL)
                        {
                            if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) == 7882834581516151156uL)
                            {
                                ____result.NotificationItem = formatterResolver.GetFormatterWithVerify<global::Common.DataModels.GenericContainer<global::Common.DataModels.NotificationItem>>().Deserialize(ref reader, options);
                                continue;
                            }
                        }
                        else if (key_C17 == 8100131176265708883uL)
                        {
                            if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) == 7882834581516151156uL)
                            {
                                ____result.SubscriptionItem = formatterResolver.GetFormatterWithVerify<global::Common.DataModels.GenericContainer<global::Common.DataModels.SubscriptionItem>>().Deserialize(ref reader, options);
                                continue;
                            }
                        }
                        break;
                    case 17:
                        if (global::System.MemoryExtensions.SequenceEqual<byte>(stringKey, GetSpan_VipFilterFormItem().Slice(1)))
                        {
                            ____result.VipFilterFormItem = formatterResolver.GetFormatterWithVerify<global::Common.DataModels.GenericContainer<global::Common.DataModels.VipFilterFormItem>>().Deserialize(ref reader, options);
                            continue;
                        }
                        break;
                    case 30:
                        if (global::System.MemoryExtensions.SequenceEqual<byte>(stringKey, GetSpan_GenericPaginatorMemberListItem().Slice(1)))
                        {
                            ____result.GenericPaginatorMemberListItem = formatterResolver.GetFormatterWithVerify<global::Common.DataModels.GenericContainer<global::Common.DataModels.GenericPaginator<global::Common.DataModels.MemberListItem>>>().Deserialize(ref reader, options);
                            continue;
                        }
                        break;
                    case 41:
                        if (global::System.MemoryExtensions.SequenceEqual<byte>(stringKey, GetSpan_GenericPaginatorIndexedKeysMemberListItem().Slice(2)))
                        {
                            ____result.GenericPaginatorIndexedKeysMemberListItem = formatterResolver.GetFormatterWithVerify<global::Common.DataModels.GenericContainer<global::Common.DataModels.GenericPaginatorIndexedKeys<global::Common.DataModels.MemberListItem>>>().Deserialize(ref reader, options);
                            continue;
                        }
                        break;
                }

                reader.Skip();
            }

            reader.Depth--;
            return ____result;
        }
    }

    public sealed class NotificationItemFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Common.DataModels.NotificationItem>
    {
        private static ReadOnlySpan<byte> GetSpan_Type() => new byte[5] { 164, 84, 121, 112, 101 };
        private static ReadOnlySpan<byte> GetSpan_NotificationType() => new byte[17] { 176, 78, 111, 116, 105, 102, 105, 99, 97, 116, 105, 111, 110, 84, 121, 112, 101 };
        private static ReadOnlySpan<byte> GetSpan_Value() => new byte[6] { 165, 86, 97, 108, 117, 101 };
        private static ReadOnlySpan<byte> GetSpan_IntValue() => new byte[9] { 168, 73, 110, 116, 86, 97, 108, 117, 101 };

        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Common.DataModels.NotificationItem value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            var formatterResolver = options.Resolver;
            writer.WriteMapHeader(4);
            writer.WriteRaw(GetSpan_Type());
            formatterResolver.GetFormatterWithVerify<global::Common.Models.BadgeType>().Serialize(ref writer, value.Type, options);
            writer.WriteRaw(GetSpan_NotificationType());
            formatterResolver.GetFormatterWithVerify<global::Common.Models.NotificationType>().Serialize(ref writer, value.NotificationType, options);
            writer.WriteRaw(GetSpan_Value());
            formatterResolver.GetFormatterWithVerify<object>().Serialize(ref writer, value.Value, options);
            writer.WriteRaw(GetSpan_IntValue());
            formatterResolver.GetFormatterWithVerify<int?>().Serialize(ref writer, value.IntValue, options);
        }

        public global::Common.DataModels.NotificationItem Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            var length = reader.ReadMapHeader();
            var ____result = new global::Common.DataModels.NotificationItem();
            for (int i = 0; i < length; i++)
            {
                var stringKey = global::MessagePack.Internal.CodeGenHelpers.ReadStringSpan(ref reader);
                switch (stringKey.Length)
                {
                    case 4:
                        if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) == 1701869908uL)
                        {
                            ____result.Type = formatterResolver.GetFormatterWithVerify<global::Common.Models.BadgeType>().Deserialize(ref reader, options);
                            continue;
                        }
                        break;
                    case 16:
                        if (global::System.MemoryExtensions.SequenceEqual<byte>(stringKey, GetSpan_NotificationType().Slice(1)))
                        {
                            ____result.NotificationType = formatterResolver.GetFormatterWithVerify<global::Common.Models.NotificationType>().Deserialize(ref reader, options);
                            continue;
                        }
                        break;
                    case 5:
                        if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) == 435761733974uL)
                        {
                            ____result.Value = formatterResolver.GetFormatterWithVerify<object>().Deserialize(ref reader, options);
                            continue;
                        }
                        break;
                    case 8:
                        if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) == 7310868735423966793uL)
                        {
                            ____result.IntValue = formatterResolver.GetFormatterWithVerify<int?>().Deserialize(ref reader, options);
                            continue;
                        }
                        break;
                }

                reader.Skip();
            }

            reader.Depth--;
            return ____result;
        }
    }

}

#pragma warning restore 108
#pragma warning restore 162
#pragma warning restore 219
#pragma warning restore 414
#pragma warning restore 649
#pragma warning restore 1591
