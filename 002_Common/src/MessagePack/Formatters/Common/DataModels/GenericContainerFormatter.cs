/*
 * Applies the same array-slot mapping to the two-parameter GenericContainer<T, TParent>. Here
 * Parent has its own type parameter and is written and read with whatever formatter the resolver
 * supplies for TParent. Serialize writes User, Data and Parent in slots 0 to 2, and Deserialize
 * rebuilds a new container by slot index.
 */
#nullable enable
using System.Buffers;
using MessagePack;
using MessagePack.Formatters;
using Common.DataModels;

namespace MessagePack.Formatters.Common.DataModels
{
    public sealed class GenericContainerFormatter<T, TParent> : IMessagePackFormatter<global::Common.DataModels.GenericContainer<T, TParent>>
    {
        public void Serialize(ref MessagePackWriter writer, global::Common.DataModels.GenericContainer<T, TParent>? value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            IFormatterResolver __options__ = options.Resolver;

            writer.WriteArrayHeader(3);
            __options__.GetFormatterWithVerify<global::Common.DataModels.NavigationUserItem>().Serialize(ref writer, value.User, options);
            __options__.GetFormatterWithVerify<T>().Serialize(ref writer, value.Data, options);
            __options__.GetFormatterWithVerify<TParent>().Serialize(ref writer, value.Parent, options);
        }

        public global::Common.DataModels.GenericContainer<T, TParent>? Deserialize(ref MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            IFormatterResolver __options__ = options.Resolver;
            var length = reader.ReadArrayHeader();
            var ____result = new global::Common.DataModels.GenericContainer<T, TParent>();

            // Reading is driven by the incoming array length, not by the three slots written. A
            // two-element array leaves Parent at whatever the constructor set, and a four-element
            // array has its extra item passed over by Skip. Data with more or fewer slots
            // therefore still loads.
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
                        ____result.Parent = __options__.GetFormatterWithVerify<TParent>().Deserialize(ref reader, options);
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            // Undoes the DepthStep above. It is reached only when every slot was read without
            // throwing.
            reader.Depth--;

            return ____result;
        }
    }
}
