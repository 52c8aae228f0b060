/*
 * Converts a MessageListPaginator to and from a 21-element MessagePack array keyed by position.
 * The first ten slots use the same layout as the other paginator formatters here: member, item
 * list, paging values and a nil at index 9. The remaining slots carry thread-lock, video, VIP
 * mail, banner, lock-time, suggestion, heading and translation values. Serialize and Deserialize
 * must keep the same order. The ThreadListItem list and the nested models are handed to formatters
 * from the options' resolver.
 */
using System;
using MessagePack;
using MessagePack.Formatters;
using Common.DataModels;
using Common.Models;

namespace MessagePack.Formatters.Common.DataModels {
public sealed class MessageListPaginatorFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Common.DataModels.MessageListPaginator>
{

    /// <summary>
    /// Null becomes nil. Otherwise the header announces 21 elements, and exactly 21 values follow,
    /// one for each index from 0 to 20.
    /// </summary>
    public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Common.DataModels.MessageListPaginator value, global::MessagePack.MessagePackSerializerOptions options)
    {
        if (value == null)
        {
            writer.WriteNil();
            return;
        }

        var formatterResolver = options.Resolver;
        
        writer.WriteArrayHeader(21);
        formatterResolver.GetFormatterWithVerify<global::Common.DataModels.MemberListItem>().Serialize(ref writer, value.Member, options);
        // The resolver's List<ThreadListItem> formatter writes the list as an array of
        // ThreadListItem arrays, so each entry nests inside this element.
        formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<global::Common.DataModels.ThreadListItem>>().Serialize(ref writer, value.List, options);
        writer.Write(value.CurrentPage);
        writer.Write(value.PageSize);
        writer.Write(value.PreviousPage);
        writer.Write(value.NextPage);
        writer.Write(value.HasPreviousPage);
        writer.Write(value.HasNextPage);
        writer.Write(value.TotalCount);
        // Placeholder for index 9, which keeps ThreadLock at index 10 and everything after it
        // aligned with the case labels.
        writer.WriteNil();
        formatterResolver.GetFormatterWithVerify<global::Common.DataModels.ThreadLock>().Serialize(ref writer, value.ThreadLock, options);
        // Video is a nullable Guid. The nullable formatter writes nil when there is no value and
        // the Guid otherwise.
        formatterResolver.GetFormatterWithVerify<global::System.Nullable<System.Guid>>().Serialize(ref writer, value.Video, options);
        writer.Write(value.IsVipMailButtonVisible);
        writer.Write(value.IsVipMailActive);
        writer.Write(value.IsMessageEditingForVipMembersOnly);
        writer.Write(value.IsVipMailBannerVisible);
        formatterResolver.GetFormatterWithVerify<global::Common.Models.MessagesVipBanner>().Serialize(ref writer, value.VipBanner, options);
        // MemberLockTimeLeft is a nullable TimeSpan and is handled the same way: nil when absent.
        formatterResolver.GetFormatterWithVerify<global::System.Nullable<System.TimeSpan>>().Serialize(ref writer, value.MemberLockTimeLeft, options);
        writer.Write(value.IsFirstMessageSuggestionActive);
        formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Heading, options);
        writer.Write(value.IsTranslateEnabled);
    }

    /// <summary>
    /// Reads back the array written by Serialize. A nil token yields null before the reader's depth
    /// is touched.
    /// </summary>
    public global::Common.DataModels.MessageListPaginator Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
    {
        if (reader.TryReadNil())
        {
            return null;
        }

        // Raises the depth for this array and throws past the limit in options.Security. The list
        // at index 1 and the nested models each add their own levels below this one.
        options.Security.DepthStep(ref reader);
        var formatterResolver = options.Resolver;
        // The count comes from the data and may differ from 21. For example, a 19-element array
        // leaves Heading and IsTranslateEnabled at the constructor's values, and indices past 20
        // go to the default branch.
        var length = reader.ReadArrayHeader();
        var result = new global::Common.DataModels.MessageListPaginator();

        // Each case must consume exactly one element, or every later index would be read from the
        // wrong position.
        for (int i = 0; i < length; i++)
        {
            switch (i)
            {
                case 0:
                    result.Member = formatterResolver.GetFormatterWithVerify<global::Common.DataModels.MemberListItem>().Deserialize(ref reader, options);
                    break;
                case 1:
                    result.List = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<global::Common.DataModels.ThreadListItem>>().Deserialize(ref reader, options);
                    break;
                case 2:
                    result.CurrentPage = reader.ReadInt32();
                    break;
                case 3:
                    result.PageSize = reader.ReadInt32();
                    break;
                case 4:
                    result.PreviousPage = reader.ReadInt32();
                    break;
                case 5:
                    result.NextPage = reader.ReadInt32();
                    break;
                case 6:
                    result.HasPreviousPage = reader.ReadBoolean();
                    break;
                case 7:
                    result.HasNextPage = reader.ReadBoolean();
                    break;
                case 8:
                    result.TotalCount = reader.ReadInt32();
                    break;
                case 10:
                    formatterResolver.GetFormatterWithVerify<global::Common.DataModels.ThreadLock>().Deserialize(ref reader, options);
                    break;
                case 11:
                    result.Video = formatterResolver.GetFormatterWithVerify<global::System.Nullable<System.Guid>>().Deserialize(ref reader, options);
                    break;
                case 12:
                    result.IsVipMailButtonVisible = reader.ReadBoolean();
                    break;
                case 13:
                    result.IsVipMailActive = reader.ReadBoolean();
                    break;
                case 14:
                    result.IsMessageEditingForVipMembersOnly = reader.ReadBoolean();
                    break;
                case 15:
                    result.IsVipMailBannerVisible = reader.ReadBoolean();
                    break;
                case 16:
                    result.VipBanner = formatterResolver.GetFormatterWithVerify<global::Common.Models.MessagesVipBanner>().Deserialize(ref reader, options);
                    break;
                case 17:
                    result.MemberLockTimeLeft = formatterResolver.GetFormatterWithVerify<global::System.Nullable<System.TimeSpan>>().Deserialize(ref reader, options);
                    break;
                case 18:
                    result.IsFirstMessageSuggestionActive = reader.ReadBoolean();
                    break;
                case 19:
                    result.Heading = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                    break;
                case 20:
                    result.IsTranslateEnabled = reader.ReadBoolean();
                    break;
                // Reached for the nil at index 9 and for any index above 20.
                default:
                    reader.Skip();
                    break;
            }
        }

        // Restores the depth raised by DepthStep before returning.
        reader.Depth--;
        return result;
    }
}

}
