/*
 * Converts MainPageModel to a two-slot MessagePack array, with the thread list paginator at index
 * 0 and the message list type at index 1. Both are handled by formatters from the options'
 * resolver. A null model is written as nil and read back as null; otherwise Deserialize fills a
 * new model slot by slot.
 */
#nullable enable
using System.Buffers;
using MessagePack;
using MessagePack.Formatters;
using Common.DataModels;

namespace MessagePack.Formatters.Common.DataModels
{
    public sealed class MainPageModelFormatter : IMessagePackFormatter<global::Common.DataModels.MainPageModel>
    {
        public void Serialize(ref MessagePackWriter writer, global::Common.DataModels.MainPageModel? value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            IFormatterResolver __options__ = options.Resolver;

            writer.WriteArrayHeader(2);
            __options__.GetFormatterWithVerify<global::Common.DataModels.ThreadListPaginator>().Serialize(ref writer, value.MessageList, options);
            __options__.GetFormatterWithVerify<global::Common.Models.MessageListType>().Serialize(ref writer, value.MessageListType, options);
        }

        public global::Common.DataModels.MainPageModel? Deserialize(ref MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            IFormatterResolver __options__ = options.Resolver;
            // Only slots present in the stream are assigned. A one-element array sets MessageList
            // and leaves MessageListType at its constructor default, and any slot past index 1 is
            // skipped.
            var length = reader.ReadArrayHeader();
            var ____result = new global::Common.DataModels.MainPageModel();

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        ____result.MessageList = __options__.GetFormatterWithVerify<global::Common.DataModels.ThreadListPaginator>().Deserialize(ref reader, options);
                        break;
                    case 1:
                        ____result.MessageListType = __options__.GetFormatterWithVerify<global::Common.Models.MessageListType>().Deserialize(ref reader, options);
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // Balances the DepthStep call made after the nil check, so a nil model never changes
            // the depth.
            reader.Depth--;

            return ____result;
        }
    }
}
