/*
 * Converts SubscriptionListItem to and from a nine-entry MessagePack map keyed by property-name
 * strings. Serialize writes the pairs in a fixed order using pre-encoded keys. Id and UserCount go
 * straight through writer.Write, while the strings and the nullable int go through resolver
 * formatters. Deserialize reads the keys in any order, dispatching on key length and then on the
 * packed key bytes. It skips unrecognized keys, leaves absent properties at their defaults, and
 * maps nil to null.
 */
using System;
using System.Buffers;
using MessagePack;
using MessagePack.Formatters;
using Common.DataModels;




namespace MessagePack.Formatters.Common.DataModels
{
    public sealed class SubscriptionListItemFormatter : IMessagePackFormatter<global::Common.DataModels.SubscriptionListItem>
    {
        private static global::System.ReadOnlySpan<byte> GetSpan_Id()
        {
            return new byte[]{162, 73, 100};
        }

        private static global::System.ReadOnlySpan<byte> GetSpan_Age()
        {
            return new byte[]{163, 65, 103, 101};
        }

        private static global::System.ReadOnlySpan<byte> GetSpan_City()
        {
            return new byte[]{164, 67, 105, 116, 121};
        }

        private static global::System.ReadOnlySpan<byte> GetSpan_Photo()
        {
            return new byte[]{165, 80, 104, 111, 116, 111};
        }

        private static global::System.ReadOnlySpan<byte> GetSpan_Gender()
        {
            return new byte[]{166, 71, 101, 110, 100, 101, 114};
        }

        /// <summary>
        /// The first byte of each helper's array is the string header, and only the bytes after it
        /// are the key text. This is why the 9-byte case in Deserialize compares against
        /// GetSpan_UserCount().Slice(1).
        /// </summary>
        private static global::System.ReadOnlySpan<byte> GetSpan_GenderValue()
        {
            return new byte[]{171, 71, 101, 110, 100, 101, 114, 86, 97, 108, 117, 101};
        }

        private static global::System.ReadOnlySpan<byte> GetSpan_Period()
        {
            return new byte[]{166, 80, 101, 114, 105, 111, 100};
        }

        private static global::System.ReadOnlySpan<byte> GetSpan_UserCount()
        {
            return new byte[]{169, 85, 115, 101, 114, 67, 111, 117, 110, 116};
        }

        private static global::System.ReadOnlySpan<byte> GetSpan_SearchQuery()
        {
            return new byte[]{171, 83, 101, 97, 114, 99, 104, 81, 117, 101, 114, 121};
        }

        public void Serialize(ref MessagePackWriter writer, global::Common.DataModels.SubscriptionListItem value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            var formatterResolver = options.Resolver;
            // Nine pairs follow, and the count must match them exactly or a reader will take a
            // value for the next key.
            writer.WriteMapHeader(9);
            writer.WriteRaw(GetSpan_Id());
            // This value is written directly rather than through a resolver formatter, so it is
            // never nil here, and Deserialize reads it back with ReadInt64.
            writer.Write(value.Id);
            writer.WriteRaw(GetSpan_Age());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Age, options);
            writer.WriteRaw(GetSpan_City());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.City, options);
            writer.WriteRaw(GetSpan_Photo());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Photo, options);
            writer.WriteRaw(GetSpan_Gender());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Gender, options);
            writer.WriteRaw(GetSpan_GenderValue());
            formatterResolver.GetFormatterWithVerify<int?>().Serialize(ref writer, value.GenderValue, options);
            writer.WriteRaw(GetSpan_Period());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Period, options);
            writer.WriteRaw(GetSpan_UserCount());
            writer.Write(value.UserCount);
            writer.WriteRaw(GetSpan_SearchQuery());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.SearchQuery, options);
        }

        public global::Common.DataModels.SubscriptionListItem Deserialize(ref MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            var length = reader.ReadMapHeader();
            var ____result = new global::Common.DataModels.SubscriptionListItem();

            for (int i = 0; i < length; i++)
            {
                // ReadStringSpan yields the key bytes without their header. GetKey takes the span
                // by ref and advances it past the up-to-eight bytes it packs, which the 11-byte
                // keys below rely on.
                var stringKey = global::MessagePack.Internal.CodeGenHelpers.ReadStringSpan(ref reader);
                switch (stringKey.Length)
                {
                    default:
                        reader.Skip();
                        continue;
                    case 2:
                        if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) != 25673uL)
                        {
                            reader.Skip();
                            continue;
                        }
                        // ReadInt64 accepts any MessagePack integer that fits in 64 bits, but a
                        // nil or non-integer value here throws instead of leaving the default.
                        ____result.Id = reader.ReadInt64();
                        continue;
                    case 3:
                        if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) != 6645569uL)
                        {
                            reader.Skip();
                            continue;
                        }
                        ____result.Age = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                        continue;
                    case 4:
                        if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) != 2037672259uL)
                        {
                            reader.Skip();
                            continue;
                        }
                        ____result.City = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                        continue;
                    case 5:
                        if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) != 478694828112uL)
                        {
                            reader.Skip();
                            continue;
                        }
                        ____result.Photo = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                        continue;
                    case 6:
                        // Two known keys are six bytes long, so the packed value chooses between
                        // them, and unmatched six-byte keys are skipped.
                        switch (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey))
                        {
                            default:
                                reader.Skip();
                                continue;
                            case 110429673252176ul: 
                                ____result.Period = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                                continue;
                            case 125779802219847ul: 
                                ____result.Gender = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                                continue;
                        }
                    // Eleven-byte keys need two GetKey calls. The first packs bytes 0 to 7 and
                    // selects the candidate, and the second packs the remaining 3 bytes, which
                    // must also match or the value is skipped. For example, a key that shares its
                    // first eight bytes with SearchQuery but ends differently fails the inner
                    // check.
                    case 11:
                        switch (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey))
                        {
                            default:
                                reader.Skip();
                                continue;
                            case 8453652751881168211ul: 
                                if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) != 7959141uL)
                                {
                                    reader.Skip();
                                    continue;
                                }
                                ____result.SearchQuery = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                                continue;
                            case 7013919249478346055ul: 
                                if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) != 6649196uL)
                                {
                                    reader.Skip();
                                    continue;
                                }
                                ____result.GenderValue = formatterResolver.GetFormatterWithVerify<int?>().Deserialize(ref reader, options);
                                continue;
                        }
                    // The single nine-byte key is matched by comparing bytes with SequenceEqual
                    // against its pre-encoded form minus the header byte, not by packed keys.
                    case 9:
                        if (!global::System.MemoryExtensions.SequenceEqual<byte>(stringKey, MessagePack.Formatters.Common.DataModels.SubscriptionListItemFormatter.GetSpan_UserCount().Slice(1)))
                        {
                            reader.Skip();
                            continue;
                        }
                        // ReadInt32 throws an OverflowException when the stored integer does not
                        // fit in 32 bits.
                        ____result.UserCount = reader.ReadInt32();
                        continue;
                }
            }

            // This restores the depth raised by DepthStep. If a key was repeated, the last value
            // read for it is the one that stays.
            reader.Depth--;
            return ____result;
        }
    }

}
