/*
 * Converts VipFilterFormItem to and from a six-entry MessagePack map keyed by property name: Sex
 * as a nullable int, three booleans, and two ListPropertyItem values for the age range. Serialize
 * writes each key from its prebuilt byte span and then the value. Deserialize reads keys in any
 * order and groups them by byte length. Sex, AgeFrom and AgeTo are matched against a packed-key
 * constant; the three longer keys are compared byte by byte with the same span that Serialize
 * writes.
 */
#nullable enable
using System;
using System.Buffers;
using MessagePack;
using MessagePack.Formatters;
using Common.DataModels;

namespace MessagePack.Formatters.Common.DataModels
{
    public sealed class VipFilterFormItemFormatter : IMessagePackFormatter<global::Common.DataModels.VipFilterFormItem>
    {
        // Sex
        static ReadOnlySpan<byte> GetSpan_Sex() => new byte[]{ 163, 83, 101, 120 };
        // PhotoWithFace
        static ReadOnlySpan<byte> GetSpan_PhotoWithFace() => new byte[]{ 173, 80, 104, 111, 116, 111, 87, 105, 116, 104, 70, 97, 99, 101 };
        // NoShortTermRelationship
        static ReadOnlySpan<byte> GetSpan_NoShortTermRelationship() => new byte[]{ 183, 78, 111, 83, 104, 111, 114, 116, 84, 101, 114, 109, 82, 101, 108, 97, 116, 105, 111, 110, 115, 104, 105, 112 };
        // NoMarriage
        static ReadOnlySpan<byte> GetSpan_NoMarriage() => new byte[]{ 170, 78, 111, 77, 97, 114, 114, 105, 97, 103, 101 };
        // AgeFrom
        static ReadOnlySpan<byte> GetSpan_AgeFrom() => new byte[]{ 167, 65, 103, 101, 70, 114, 111, 109 };
        // AgeTo
        static ReadOnlySpan<byte> GetSpan_AgeTo() => new byte[]{ 165, 65, 103, 101, 84, 111 };

        public void Serialize(ref MessagePackWriter writer, global::Common.DataModels.VipFilterFormItem? value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            IFormatterResolver __options__ = options.Resolver;

            // Six matches the six key/value pairs below. A new property needs a span, a write, a
            // length case in Deserialize and a higher count here.
            writer.WriteMapHeader(6);

            writer.WriteRaw(GetSpan_Sex());
            // Sex goes through the nullable-int formatter, so an unset value is written as nil.
            // The three flags after it are written directly as booleans.
            __options__.GetFormatterWithVerify<global::System.Nullable<int>>().Serialize(ref writer, value.Sex, options);
            writer.WriteRaw(GetSpan_PhotoWithFace());
            writer.Write(value.PhotoWithFace);
            writer.WriteRaw(GetSpan_NoShortTermRelationship());
            writer.Write(value.NoShortTermRelationship);
            writer.WriteRaw(GetSpan_NoMarriage());
            writer.Write(value.NoMarriage);
            writer.WriteRaw(GetSpan_AgeFrom());
            __options__.GetFormatterWithVerify<global::Common.DataModels.ListPropertyItem>().Serialize(ref writer, value.AgeFrom, options);
            writer.WriteRaw(GetSpan_AgeTo());
            __options__.GetFormatterWithVerify<global::Common.DataModels.ListPropertyItem>().Serialize(ref writer, value.AgeTo, options);
        }

        public global::Common.DataModels.VipFilterFormItem? Deserialize(ref MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            IFormatterResolver __options__ = options.Resolver;
            var length = reader.ReadMapHeader();
            var ____result = new global::Common.DataModels.VipFilterFormItem();

            for (int i = 0; i < length; i++)
            {
                // The key is read as a byte span rather than decoded into a string, and every
                // match below is exact byte for byte.
                var stringKey = global::MessagePack.Internal.CodeGenHelpers.ReadStringSpan(ref reader);
                switch (stringKey.Length)
                {
                    case 3:
                        // The short keys are matched by comparing GetKey's result with a constant.
                        // That constant is separate from GetSpan_Sex, so renaming the key means
                        // changing both.
                        if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) == 7890259UL)
                        {
                            ____result.Sex = __options__.GetFormatterWithVerify<global::System.Nullable<int>>().Deserialize(ref reader, options);
                            continue;
                        }
                        break;

                    case 13:
                        // Slice(1) drops the leading byte of the stored span, which Serialize
                        // writes ahead of the key text. What remains is just the key bytes, for
                        // comparison with what was read.
                        if (global::System.MemoryExtensions.SequenceEqual(stringKey, GetSpan_PhotoWithFace().Slice(1)))
                        {
                            ____result.PhotoWithFace = reader.ReadBoolean();
                            continue;
                        }
                        break;
                    // The length cases need not be in order. Each length has exactly one candidate
                    // key, so a key of the same length with other bytes falls through to Skip.
                    case 23:
                        if (global::System.MemoryExtensions.SequenceEqual(stringKey, GetSpan_NoShortTermRelationship().Slice(1)))
                        {
                            ____result.NoShortTermRelationship = reader.ReadBoolean();
                            continue;
                        }
                        break;
                    case 10:
                        if (global::System.MemoryExtensions.SequenceEqual(stringKey, GetSpan_NoMarriage().Slice(1)))
                        {
                            ____result.NoMarriage = reader.ReadBoolean();
                            continue;
                        }
                        break;
                    case 7:
                        if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) == 30803309059467073UL)
                        {
                            ____result.AgeFrom = __options__.GetFormatterWithVerify<global::Common.DataModels.ListPropertyItem>().Deserialize(ref reader, options);
                            continue;
                        }
                        break;

                    case 5:
                        if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) == 478157301569UL)
                        {
                            ____result.AgeTo = __options__.GetFormatterWithVerify<global::Common.DataModels.ListPropertyItem>().Deserialize(ref reader, options);
                            continue;
                        }
                        break;
                } // switch

                // Discards the value of any unrecognized key, so the next pass reads a key rather
                // than leftover value bytes.
                reader.Skip();
            }

            // Returns the depth to what it was before DepthStep. Properties whose keys never
            // appeared keep the values the constructor gave them.
            reader.Depth--;

            return ____result;
        }
    }
}
