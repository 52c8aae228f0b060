/*
 * Converts a ThreadListItem to and from a 29-element MessagePack array keyed by position. Two
 * MemberListItem values lead the array. They are followed by 64-bit ids, status, text and date
 * fields, a run of boolean flags, an optional Guid, and QuotedMessage. QuotedMessage is another
 * ThreadListItem, encoded by the formatter the resolver returns for this same type, so quoted
 * items nest as arrays inside arrays. Serialize and Deserialize must agree on order, and the depth
 * check in Deserialize bounds how deep that nesting may be read.
 */
using System;
using MessagePack;
using MessagePack.Formatters;
using Common.DataModels;
using Common.Models;

namespace MessagePack.Formatters.Common.DataModels {
public sealed class ThreadListItemFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Common.DataModels.ThreadListItem>
{

    /// <summary>
    /// Null becomes nil. Otherwise the header announces 29 elements, and exactly 29 values follow.
    /// </summary>
    public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Common.DataModels.ThreadListItem value, global::MessagePack.MessagePackSerializerOptions options)
    {
        if (value == null)
        {
            writer.WriteNil();
            return;
        }

        var formatterResolver = options.Resolver;
        
        writer.WriteArrayHeader(29);
        formatterResolver.GetFormatterWithVerify<global::Common.DataModels.MemberListItem>().Serialize(ref writer, value.User, options);
        formatterResolver.GetFormatterWithVerify<global::Common.DataModels.MemberListItem>().Serialize(ref writer, value.OtherUser, options);
        // Id and ThreadId are 64-bit, and Write(long) still uses the shortest integer form, so a
        // small id costs one byte. Deserialize reads them with ReadInt64, which accepts the full
        // range written here.
        writer.Write(value.Id);
        formatterResolver.GetFormatterWithVerify<global::Common.Models.MessageStatus>().Serialize(ref writer, value.Status, options);
        // AdId is a nullable long: nil when absent, the number otherwise.
        formatterResolver.GetFormatterWithVerify<global::System.Nullable<long>>().Serialize(ref writer, value.AdId, options);
        writer.Write(value.ThreadId);
        formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Message, options);
        // Date is a separate string element from DateTime at index 8, and each is written and read
        // on its own.
        formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Date, options);
        formatterResolver.GetFormatterWithVerify<global::System.DateTime>().Serialize(ref writer, value.DateTime, options);
        writer.Write(value.AttachmentType);
        formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Attachment, options);
        writer.Write(value.IsLiked);
        writer.Write(value.IsNew);
        writer.Write(value.IsNewReceiver);
        writer.Write(value.IsAnswered);
        writer.Write(value.IsSuper);
        writer.Write(value.IsLastMessageOfTheDay);
        writer.Write(value.IsLastMessageOfTheThread);
        writer.Write(value.IsSystemMessage);
        writer.Write(value.IsFirstMessageOfTheDay);
        writer.Write(value.IsFirstMessage);
        formatterResolver.GetFormatterWithVerify<global::System.Nullable<System.Guid>>().Serialize(ref writer, value.Video, options);
        // QuotedMessage goes back through the resolver's ThreadListItem formatter. A quote that
        // itself carries a quote produces a further nested array.
        formatterResolver.GetFormatterWithVerify<global::Common.DataModels.ThreadListItem>().Serialize(ref writer, value.QuotedMessage, options);
        writer.Write(value.IsNegative);
        writer.Write(value.IsAnsweredAtLeastOnce);
        writer.Write(value.IsLastReceiverMessage);
        writer.Write(value.IsLastReceiverReadMessage);
        writer.Write(value.IsReceiverAnsweredAtLeastOnce);
        writer.Write(value.IsLastSenderReadMessage);
    }

    /// <summary>
    /// Rebuilds the item from the array. A nil token returns null before the depth is raised.
    /// </summary>
    public global::Common.DataModels.ThreadListItem Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
    {
        if (reader.TryReadNil())
        {
            return null;
        }

        // DepthStep raises the depth for this array and throws past the limit in options.Security.
        // Each quoted message adds a level, so an item quoting an item that quotes another uses at
        // least three levels for these arrays alone.
        options.Security.DepthStep(ref reader);
        var formatterResolver = options.Resolver;
        // The count comes from the data. Missing trailing indices keep the constructor's values,
        // and indices above 28 are skipped.
        var length = reader.ReadArrayHeader();
        var result = new global::Common.DataModels.ThreadListItem();

        for (int i = 0; i < length; i++)
        {
            switch (i)
            {
                case 0:
                    result.User = formatterResolver.GetFormatterWithVerify<global::Common.DataModels.MemberListItem>().Deserialize(ref reader, options);
                    break;
                case 1:
                    result.OtherUser = formatterResolver.GetFormatterWithVerify<global::Common.DataModels.MemberListItem>().Deserialize(ref reader, options);
                    break;
                case 2:
                    // ReadInt64 matches the 64-bit write of Id. A value beyond the int range would
                    // make ReadInt32 throw.
                    result.Id = reader.ReadInt64();
                    break;
                case 3:
                    result.Status = formatterResolver.GetFormatterWithVerify<global::Common.Models.MessageStatus>().Deserialize(ref reader, options);
                    break;
                case 4:
                    result.AdId = formatterResolver.GetFormatterWithVerify<global::System.Nullable<long>>().Deserialize(ref reader, options);
                    break;
                case 5:
                    result.ThreadId = reader.ReadInt64();
                    break;
                case 6:
                    result.Message = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                    break;
                case 7:
                    result.Date = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                    break;
                case 8:
                    result.DateTime = formatterResolver.GetFormatterWithVerify<global::System.DateTime>().Deserialize(ref reader, options);
                    break;
                case 9:
                    result.AttachmentType = reader.ReadInt32();
                    break;
                case 10:
                    result.Attachment = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                    break;
                case 11:
                    result.IsLiked = reader.ReadBoolean();
                    break;
                case 12:
                    result.IsNew = reader.ReadBoolean();
                    break;
                case 13:
                    result.IsNewReceiver = reader.ReadBoolean();
                    break;
                case 14:
                    result.IsAnswered = reader.ReadBoolean();
                    break;
                case 15:
                    result.IsSuper = reader.ReadBoolean();
                    break;
                case 16:
                    result.IsLastMessageOfTheDay = reader.ReadBoolean();
                    break;
                case 17:
                    result.IsLastMessageOfTheThread = reader.ReadBoolean();
                    break;
                case 18:
                    result.IsSystemMessage = reader.ReadBoolean();
                    break;
                case 19:
                    result.IsFirstMessageOfTheDay = reader.ReadBoolean();
                    break;
                case 20:
                    result.IsFirstMessage = reader.ReadBoolean();
                    break;
                case 21:
                    result.Video = formatterResolver.GetFormatterWithVerify<global::System.Nullable<System.Guid>>().Deserialize(ref reader, options);
                    break;
                case 22:
                    // This is a recursive read of the quoted item. Its own DepthStep and decrement
                    // leave the depth as it was once it returns.
                    result.QuotedMessage = formatterResolver.GetFormatterWithVerify<global::Common.DataModels.ThreadListItem>().Deserialize(ref reader, options);
                    break;
                case 23:
                    result.IsNegative = reader.ReadBoolean();
                    break;
                case 24:
                    result.IsAnsweredAtLeastOnce = reader.ReadBoolean();
                    break;
                case 25:
                    result.IsLastReceiverMessage = reader.ReadBoolean();
                    break;
                case 26:
                    result.IsLastReceiverReadMessage = reader.ReadBoolean();
                    break;
                case 27:
                    result.IsReceiverAnsweredAtLeastOnce = reader.ReadBoolean();
                    break;
                case 28:
                    result.IsLastSenderReadMessage = reader.ReadBoolean();
                    break;
                // Only indices of 29 and above reach this branch, and Skip consumes each whole
                // element.
                default:
                    reader.Skip();
                    break;
            }
        }

        // Restores the depth raised by DepthStep before returning the item.
        reader.Depth--;
        return result;
    }
}

}
