/*
 * Converts a MemberListPaginator to and from a MessagePack array in which each property's position
 * acts as its key. Serialize writes 16 elements in a fixed order, and Deserialize maps each array
 * index back to a property, so the order of writes and the case labels must stay in step. Indices
 * 0 to 8 hold the member, the item list and the paging values. Index 9 is written as nil and
 * carries no property. Indices 10 to 15 hold the subscription, online-count, hidden and search
 * values. Nested objects and strings go through formatters obtained from the options' resolver.
 */
using System;
using MessagePack;
using MessagePack.Formatters;
using Common.DataModels;

namespace MessagePack.Formatters.Common.DataModels {
public sealed class MemberListPaginatorFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Common.DataModels.MemberListPaginator>
{

    /// <summary>
    /// A null paginator becomes a single nil, which Deserialize turns back into null. Any other
    /// value becomes an array whose header count, 16, must equal the number of elements written
    /// after it, or a reader would lose its place in the data that follows.
    /// </summary>
    public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Common.DataModels.MemberListPaginator value, global::MessagePack.MessagePackSerializerOptions options)
    {
        if (value == null)
        {
            writer.WriteNil();
            return;
        }

        var formatterResolver = options.Resolver;
        
        writer.WriteArrayHeader(16);
        // GetFormatterWithVerify throws when the resolver has no formatter for the requested type,
        // so every nested type used here must be available from the resolver passed in options.
        formatterResolver.GetFormatterWithVerify<global::Common.DataModels.MemberListItem>().Serialize(ref writer, value.Member, options);
        formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<global::Common.DataModels.MemberListItem>>().Serialize(ref writer, value.List, options);
        writer.Write(value.CurrentPage);
        writer.Write(value.PageSize);
        writer.Write(value.PreviousPage);
        writer.Write(value.NextPage);
        writer.Write(value.HasPreviousPage);
        writer.Write(value.HasNextPage);
        writer.Write(value.TotalCount);
        // Slot 9 has no property. This nil keeps IsSubscribed at index 10 and the later values at
        // the indices that Deserialize's case labels expect.
        writer.WriteNil();
        writer.Write(value.IsSubscribed);
        formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.SubscriptionTitle, options);
        formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.SubscriptionParams, options);
        formatterResolver.GetFormatterWithVerify<global::System.Nullable<int>>().Serialize(ref writer, value.TotalOnline, options);
        writer.Write(value.IsHidden);
        formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.SearchParams, options);
    }

    public global::Common.DataModels.MemberListPaginator Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
    {
        if (reader.TryReadNil())
        {
            return null;
        }

        // DepthStep raises the reader's depth and throws once it passes the limit set in
        // options.Security, which bounds how deeply nested data may go. The nil check above
        // returns before this line, so a null value never changes the depth.
        options.Security.DepthStep(ref reader);
        var formatterResolver = options.Resolver;
        // The element count comes from the data, not from the 16 written above. With a header of
        // 12, indices 12 to 15 are never read, and TotalOnline, IsHidden and SearchParams keep the
        // values the constructor gave them. Extra trailing elements fall to the default branch.
        var length = reader.ReadArrayHeader();
        var result = new global::Common.DataModels.MemberListPaginator();

        for (int i = 0; i < length; i++)
        {
            switch (i)
            {
                case 0:
                    result.Member = formatterResolver.GetFormatterWithVerify<global::Common.DataModels.MemberListItem>().Deserialize(ref reader, options);
                    break;
                case 1:
                    result.List = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<global::Common.DataModels.MemberListItem>>().Deserialize(ref reader, options);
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
                // There is no case 9, so the nil placeholder at that index reaches the default
                // branch and is skipped.
                case 10:
                    result.IsSubscribed = reader.ReadBoolean();
                    break;
                case 11:
                    result.SubscriptionTitle = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                    break;
                case 12:
                    result.SubscriptionParams = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                    break;
                case 13:
                    result.TotalOnline = formatterResolver.GetFormatterWithVerify<global::System.Nullable<int>>().Deserialize(ref reader, options);
                    break;
                case 14:
                    result.IsHidden = reader.ReadBoolean();
                    break;
                case 15:
                    result.SearchParams = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                    break;
                // Skip consumes one whole element, nested contents included, so the next iteration
                // starts at the following element.
                default:
                    reader.Skip();
                    break;
            }
        }

        // Undoes the DepthStep above so the enclosing formatter continues with the depth it had
        // before this object.
        reader.Depth--;
        return result;
    }
}

}
