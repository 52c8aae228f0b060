/*
 * Maps GenericPaginatorIndexedKeys<T> to a nine-slot MessagePack array. The member item and the
 * list of T go through resolver formatters, and the seven paging numbers and flags are written
 * directly as integers and booleans. Deserialize walks the incoming array by index, assigns each
 * known slot onto a freshly constructed object and skips the rest.
 */
#nullable enable
using System.Buffers;
using MessagePack;
using MessagePack.Formatters;
using System.Collections.Generic;
using Common.DataModels;

namespace MessagePack.Formatters.Common.DataModels
{
    public sealed class GenericPaginatorIndexedKeysFormatter<T> : IMessagePackFormatter<global::Common.DataModels.GenericPaginatorIndexedKeys<T>>
        where T : class
    {
        public void Serialize(ref MessagePackWriter writer, global::Common.DataModels.GenericPaginatorIndexedKeys<T>? value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            IFormatterResolver __options__ = options.Resolver;

            // Slot order is the wire contract: 0 Member, 1 List, 2 CurrentPage, 3 PageSize, 4
            // PreviousPage, 5 NextPage, 6 HasPreviousPage, 7 HasNextPage, 8 TotalCount. If a write
            // moves without the matching case in Deserialize, values are swapped silently whenever
            // their types agree, for example PageSize landing in CurrentPage.
            writer.WriteArrayHeader(9);
            __options__.GetFormatterWithVerify<global::Common.DataModels.MemberListItem>().Serialize(ref writer, value.Member, options);
            __options__.GetFormatterWithVerify<global::System.Collections.Generic.List<T>>().Serialize(ref writer, value.List, options);
            writer.Write(value.CurrentPage);
            writer.Write(value.PageSize);
            writer.Write(value.PreviousPage);
            writer.Write(value.NextPage);
            writer.Write(value.HasPreviousPage);
            writer.Write(value.HasNextPage);
            writer.Write(value.TotalCount);
        }

        public global::Common.DataModels.GenericPaginatorIndexedKeys<T>? Deserialize(ref MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            IFormatterResolver __options__ = options.Resolver;
            var length = reader.ReadArrayHeader();
            var ____result = new global::Common.DataModels.GenericPaginatorIndexedKeys<T>();

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        ____result.Member = __options__.GetFormatterWithVerify<global::Common.DataModels.MemberListItem>().Deserialize(ref reader, options);
                        break;
                    case 1:
                        // The list is read by the resolver's List<T> formatter, so the element
                        // type needs a formatter of its own. The class constraint limits T to
                        // reference types.
                        ____result.List = __options__.GetFormatterWithVerify<global::System.Collections.Generic.List<T>>().Deserialize(ref reader, options);
                        break;
                    case 2:
                        // The page numbers are read with ReadInt32 directly rather than through a
                        // formatter, so a nil in these slots is not accepted. CurrentPage,
                        // PageSize, PreviousPage, NextPage and TotalCount must be integers in the
                        // stream.
                        ____result.CurrentPage = reader.ReadInt32();
                        break;
                    case 3:
                        ____result.PageSize = reader.ReadInt32();
                        break;
                    case 4:
                        ____result.PreviousPage = reader.ReadInt32();
                        break;
                    case 5:
                        ____result.NextPage = reader.ReadInt32();
                        break;
                    case 6:
                        ____result.HasPreviousPage = reader.ReadBoolean();
                        break;
                    case 7:
                        ____result.HasNextPage = reader.ReadBoolean();
                        break;
                    case 8:
                        ____result.TotalCount = reader.ReadInt32();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            reader.Depth--;

            return ____result;
        }
    }
}
