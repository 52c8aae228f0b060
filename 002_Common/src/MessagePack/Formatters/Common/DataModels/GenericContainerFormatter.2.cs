/*
 * Converts GenericContainer<T> to and from a three-element MessagePack array with one slot per
 * property at a fixed position: User at 0, Data at 1 and Parent at 2. Nested values go through
 * formatters taken from the options' resolver, so T can be any type that resolver handles, while
 * Parent is always a string here. A null container is written as a single nil and read back as
 * null.
 */
#nullable enable
using System.Buffers;
using MessagePack;
using MessagePack.Formatters;
using Common.DataModels;

namespace MessagePack.Formatters.Common.DataModels
{
    public sealed class GenericContainerFormatter<T> : IMessagePackFormatter<global::Common.DataModels.GenericContainer<T>>
    {
        public void Serialize(ref MessagePackWriter writer, global::Common.DataModels.GenericContainer<T>? value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            IFormatterResolver __options__ = options.Resolver;

            // The header count must equal the number of values written below. A reader trusts the
            // header, so writing three slots after a different count would misalign everything
            // that follows in the stream.
            writer.WriteArrayHeader(3);
            __options__.GetFormatterWithVerify<global::Common.DataModels.NavigationUserItem>().Serialize(ref writer, value.User, options);
            __options__.GetFormatterWithVerify<T>().Serialize(ref writer, value.Data, options);
            __options__.GetFormatterWithVerify<string>().Serialize(ref writer, value.Parent, options);
        }

        public global::Common.DataModels.GenericContainer<T>? Deserialize(ref MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            // DepthStep raises the reader's depth and enforces the configured nesting limit. The
            // matching decrement comes just before the return, so nested formatters see the
            // correct depth.
            options.Security.DepthStep(ref reader);
            IFormatterResolver __options__ = options.Resolver;
            var length = reader.ReadArrayHeader();
            var ____result = new global::Common.DataModels.GenericContainer<T>();

            // Slots are matched by index alone, so the case numbers must stay in step with the
            // write order in Serialize.
            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        ____result.User = __options__.GetFormatterWithVerify<global::Common.DataModels.NavigationUserItem>().Deserialize(ref reader, options);
                        break;
                    case 1:
                        ____result.Data = __options__.GetFormatterWithVerify<T>().Deserialize(ref reader, options);
                        break;
                    case 2:
                        ____result.Parent = __options__.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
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
