/*
 * Converts a ThreadListPaginator to and from a 19-element MessagePack array keyed by position.
 * Indices 0 to 9 follow the same paginator layout as the other formatters here: member,
 * ThreadListItem list, paging values and a nil placeholder. Indices 10 to 12 hold a suggested
 * member, a ThreadCustomSuggestionListItem and a ThreadEroClubMessageListItem, and indices 13 to
 * 18 hold six integer counters. The nested items and the list go through formatters from the
 * options' resolver, and Serialize and Deserialize must keep the same order.
 */
using MessagePack;
using MessagePack.Formatters;
using Common.DataModels;

namespace MessagePack.Formatters.Common.DataModels {
public sealed class ThreadListPaginatorFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Common.DataModels.ThreadListPaginator>
{

    /// <summary>
    /// Null becomes nil. Otherwise the header announces 19 elements, and exactly 19 values follow.
    /// </summary>
    public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Common.DataModels.ThreadListPaginator value, global::MessagePack.MessagePackSerializerOptions options)
    {
        if (value == null)
        {
            writer.WriteNil();
            return;
        }

        var formatterResolver = options.Resolver;
        
        writer.WriteArrayHeader(19);
        formatterResolver.GetFormatterWithVerify<global::Common.DataModels.MemberListItem>().Serialize(ref writer, value.Member, options);
        formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<global::Common.DataModels.ThreadListItem>>().Serialize(ref writer, value.List, options);
        writer.Write(value.CurrentPage);
        writer.Write(value.PageSize);
        writer.Write(value.PreviousPage);
        writer.Write(value.NextPage);
        writer.Write(value.HasPreviousPage);
        writer.Write(value.HasNextPage);
        writer.Write(value.TotalCount);
        // Placeholder for index 9 so SuggestedMember lands at index 10, where Deserialize expects
        // it.
        writer.WriteNil();
        // SuggestedMember reuses the MemberListItem formatter already used for Member at index 0.
        formatterResolver.GetFormatterWithVerify<global::Common.DataModels.MemberListItem>().Serialize(ref writer, value.SuggestedMember, options);
        formatterResolver.GetFormatterWithVerify<global::Common.DataModels.ThreadCustomSuggestionListItem>().Serialize(ref writer, value.CustomSuggestion, options);
        formatterResolver.GetFormatterWithVerify<global::Common.DataModels.ThreadEroClubMessageListItem>().Serialize(ref writer, value.EroClubMessage, options);
        // The six counters are plain ints written in compact integer form. For example, an
        // UnreadCount of 0 takes one byte.
        writer.Write(value.UnreadCount);
        writer.Write(value.NotAnsweredCount);
        writer.Write(value.GameCount);
        writer.Write(value.ImportantCount);
        writer.Write(value.ChatsCount);
        writer.Write(value.RequestsCount);
    }

    /// <summary>
    /// Reads back the array written by Serialize. A nil token gives null without touching the
    /// depth.
    /// </summary>
    public global::Common.DataModels.ThreadListPaginator Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
    {
        if (reader.TryReadNil())
        {
            return null;
        }

        // Raises the reader's depth and throws once the limit in options.Security is passed. This
        // bounds nesting through the list and the suggestion items.
        options.Security.DepthStep(ref reader);
        var formatterResolver = options.Resolver;
        // The count comes from the data. A 13-element array leaves all six counters at their
        // constructor values, and indices above 18 are skipped.
        var length = reader.ReadArrayHeader();
        var result = new global::Common.DataModels.ThreadListPaginator();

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
                // There is no case 9, so the placeholder nil falls to the default branch and is
                // skipped.
                case 10:
                    result.SuggestedMember = formatterResolver.GetFormatterWithVerify<global::Common.DataModels.MemberListItem>().Deserialize(ref reader, options);
                    break;
                case 11:
                    result.CustomSuggestion = formatterResolver.GetFormatterWithVerify<global::Common.DataModels.ThreadCustomSuggestionListItem>().Deserialize(ref reader, options);
                    break;
                case 12:
                    result.EroClubMessage = formatterResolver.GetFormatterWithVerify<global::Common.DataModels.ThreadEroClubMessageListItem>().Deserialize(ref reader, options);
                    break;
                case 13:
                    result.UnreadCount = reader.ReadInt32();
                    break;
                case 14:
                    result.NotAnsweredCount = reader.ReadInt32();
                    break;
                case 15:
                    result.GameCount = reader.ReadInt32();
                    break;
                case 16:
                    result.ImportantCount = reader.ReadInt32();
                    break;
                case 17:
                    result.ChatsCount = reader.ReadInt32();
                    break;
                case 18:
                    result.RequestsCount = reader.ReadInt32();
                    break;
                // Reached for index 9 and for any index above 18. Skip consumes the whole element
                // so the next index stays aligned.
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
