/*
 * Converts SubscriptionFormItem to and from a MessagePack map keyed by property-name strings.
 * Serialize writes six pairs in a fixed order. It copies each key from a pre-encoded GetSpan
 * helper and hands each value to a formatter obtained from options.Resolver. Deserialize accepts
 * the pairs in any order. It matches a key first on its byte length and then on its packed key
 * bytes, skips keys it does not recognize, and leaves absent properties at their constructor
 * defaults. Nil maps to null in both directions.
 */
using System;
using System.Buffers;
using MessagePack;
using MessagePack.Formatters;
using Common.DataModels;




namespace MessagePack.Formatters.Common.DataModels
{
    public sealed class SubscriptionFormItemFormatter : IMessagePackFormatter<global::Common.DataModels.SubscriptionFormItem>
    {
        /// <summary>
        /// Each GetSpan helper returns one complete encoded map key: a string header byte followed
        /// by the key bytes. Serialize can therefore copy the key with WriteRaw without encoding
        /// the name again. Renaming a key means changing these bytes and also the matching packed
        /// constant in Deserialize.
        /// </summary>
        private static global::System.ReadOnlySpan<byte> GetSpan_Sex()
        {
            return new byte[]{163, 83, 101, 120};
        }

        private static global::System.ReadOnlySpan<byte> GetSpan_Period()
        {
            return new byte[]{166, 80, 101, 114, 105, 111, 100};
        }

        private static global::System.ReadOnlySpan<byte> GetSpan_Photo()
        {
            return new byte[]{165, 80, 104, 111, 116, 111};
        }

        private static global::System.ReadOnlySpan<byte> GetSpan_AgeFrom()
        {
            return new byte[]{167, 65, 103, 101, 70, 114, 111, 109};
        }

        private static global::System.ReadOnlySpan<byte> GetSpan_AgeTo()
        {
            return new byte[]{165, 65, 103, 101, 84, 111};
        }

        private static global::System.ReadOnlySpan<byte> GetSpan_Cities()
        {
            return new byte[]{166, 67, 105, 116, 105, 101, 115};
        }

        public void Serialize(ref MessagePackWriter writer, global::Common.DataModels.SubscriptionFormItem value, global::MessagePack.MessagePackSerializerOptions options)
        {
            // A null item is written as nil rather than as an empty map, and Deserialize turns
            // that nil back into null.
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            var formatterResolver = options.Resolver;
            // This count must equal the number of key/value pairs written below. If a property is
            // added without changing the 6, a reader will misread a value as the next key.
            writer.WriteMapHeader(6);
            writer.WriteRaw(GetSpan_Sex());
            // GetFormatterWithVerify throws when the resolver has no formatter for the type, so
            // every property type used here must be resolvable. A null Sex is written as nil by
            // the int? formatter.
            formatterResolver.GetFormatterWithVerify<int?>().Serialize(ref writer, value.Sex, options);
            writer.WriteRaw(GetSpan_Period());
            formatterResolver.GetFormatterWithVerify<global::Common.DataModels.ListPropertyItem>().Serialize(ref writer, value.Period, options);
            writer.WriteRaw(GetSpan_Photo());
            formatterResolver.GetFormatterWithVerify<global::Common.DataModels.ListPropertyItem>().Serialize(ref writer, value.Photo, options);
            writer.WriteRaw(GetSpan_AgeFrom());
            formatterResolver.GetFormatterWithVerify<global::Common.DataModels.ListPropertyItem>().Serialize(ref writer, value.AgeFrom, options);
            writer.WriteRaw(GetSpan_AgeTo());
            formatterResolver.GetFormatterWithVerify<global::Common.DataModels.ListPropertyItem>().Serialize(ref writer, value.AgeTo, options);
            writer.WriteRaw(GetSpan_Cities());
            formatterResolver.GetFormatterWithVerify<global::Common.DataModels.ListPropertyItem>().Serialize(ref writer, value.Cities, options);
        }

        public global::Common.DataModels.SubscriptionFormItem Deserialize(ref MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            // DepthStep raises the reader's depth and throws once the limit in the security
            // options is passed. The decrement before the return undoes it, so sibling objects are
            // not counted as nested.
            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            var length = reader.ReadMapHeader();
            var ____result = new global::Common.DataModels.SubscriptionFormItem();

            for (int i = 0; i < length; i++)
            {
                // The key arrives as raw bytes without its header. Its length narrows the
                // candidates, and AutomataKeyGen.GetKey then packs up to eight of its bytes into a
                // ulong that is compared with the constant for each known name.
                var stringKey = global::MessagePack.Internal.CodeGenHelpers.ReadStringSpan(ref reader);
                switch (stringKey.Length)
                {
                    // For an unrecognized key, Skip consumes the key's value so the reader lands
                    // on the next key. For example, a 7-entry map with one extra key still fills
                    // the known properties from the other six entries.
                    default:
                        reader.Skip();
                        continue;
                    case 3:
                        if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) != 7890259uL)
                        {
                            reader.Skip();
                            continue;
                        }
                        ____result.Sex = formatterResolver.GetFormatterWithVerify<int?>().Deserialize(ref reader, options);
                        continue;
                    // Two known keys are five bytes long, so the packed value picks between them.
                    // If a key appears twice, the later assignment overwrites the earlier one.
                    case 5:
                        switch (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey))
                        {
                            default:
                                reader.Skip();
                                continue;
                            case 478694828112ul: 
                                ____result.Photo = formatterResolver.GetFormatterWithVerify<global::Common.DataModels.ListPropertyItem>().Deserialize(ref reader, options);
                                break;
                            case 478157301569ul: 
                                ____result.AgeTo = formatterResolver.GetFormatterWithVerify<global::Common.DataModels.ListPropertyItem>().Deserialize(ref reader, options);
                                break;
                        }
                        
                        continue;
                    case 6:
                        switch (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey))
                        {
                            default:
                                reader.Skip();
                                continue;
                            case 110429673252176ul: 
                                ____result.Period = formatterResolver.GetFormatterWithVerify<global::Common.DataModels.ListPropertyItem>().Deserialize(ref reader, options);
                                break;
                            case 126879398127939ul: 
                                ____result.Cities = formatterResolver.GetFormatterWithVerify<global::Common.DataModels.ListPropertyItem>().Deserialize(ref reader, options);
                                break;
                        }
                        
                        continue;
                    case 7:
                        if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) != 30803309059467073uL)
                        {
                            reader.Skip();
                            continue;
                        }
                        ____result.AgeFrom = formatterResolver.GetFormatterWithVerify<global::Common.DataModels.ListPropertyItem>().Deserialize(ref reader, options);
                        continue;
                }
            }

            // This decrement pairs with DepthStep above. Any property whose key never appeared
            // keeps the value it got from new SubscriptionFormItem().
            reader.Depth--;
            return ____result;
        }
    }

}
