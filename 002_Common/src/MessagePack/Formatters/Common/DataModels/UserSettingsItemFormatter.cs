/*
 * Converts UserSettingsItem to and from a three-entry MessagePack map keyed by property name
 * rather than by position. Serialize writes each key from a prebuilt byte span, followed by the
 * value from the resolver's formatter. Deserialize reads each key as a byte span, narrows it by
 * length and then by a packed key compared with fixed constants, assigns the matching property,
 * and skips the value of any key it does not know.
 */
#nullable enable
using System;
using System.Buffers;
using MessagePack;
using MessagePack.Formatters;
using Common.DataModels;

namespace MessagePack.Formatters.Common.DataModels
{
    public sealed class UserSettingsItemFormatter : IMessagePackFormatter<global::Common.DataModels.UserSettingsItem>
    {
        // Group
        static ReadOnlySpan<byte> GetSpan_Group() => new byte[]{ 165, 71, 114, 111, 117, 112 };
        // Title
        static ReadOnlySpan<byte> GetSpan_Title() => new byte[]{ 165, 84, 105, 116, 108, 101 };
        // Action
        static ReadOnlySpan<byte> GetSpan_Action() => new byte[]{ 166, 65, 99, 116, 105, 111, 110 };

        public void Serialize(ref MessagePackWriter writer, global::Common.DataModels.UserSettingsItem? value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            IFormatterResolver __options__ = options.Resolver;

            // The map count must match the three key/value pairs written below. The key bytes come
            // from the spans already in wire form, so WriteRaw copies them unchanged.
            writer.WriteMapHeader(3);

            writer.WriteRaw(GetSpan_Group());
            __options__.GetFormatterWithVerify<global::Common.Models.UserSettingsGroupType>().Serialize(ref writer, value.Group, options);
            writer.WriteRaw(GetSpan_Title());
            __options__.GetFormatterWithVerify<string>().Serialize(ref writer, value.Title, options);
            writer.WriteRaw(GetSpan_Action());
            __options__.GetFormatterWithVerify<string>().Serialize(ref writer, value.Action, options);
        }

        public global::Common.DataModels.UserSettingsItem? Deserialize(ref MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            IFormatterResolver __options__ = options.Resolver;
            var length = reader.ReadMapHeader();
            var ____result = new global::Common.DataModels.UserSettingsItem();

            // Keys may arrive in any order. Each known key assigns its property and continues to
            // the next pair, and a repeated key overwrites the earlier value.
            for (int i = 0; i < length; i++)
            {
                var stringKey = global::MessagePack.Internal.CodeGenHelpers.ReadStringSpan(ref reader);
                switch (stringKey.Length)
                {
                    case 5:
                        // Two five-byte keys, Title and Group, share this length and are told
                        // apart by their GetKey constants. The comparison is on exact bytes, so a
                        // key that differs only in letter case does not match.
                        switch (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey))
                        {
                            case 435611265364UL:
                                ____result.Title = __options__.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                                continue;
                            case 483006575175UL:
                                ____result.Group = __options__.GetFormatterWithVerify<global::Common.Models.UserSettingsGroupType>().Deserialize(ref reader, options);
                                continue;
                        }
                        break;

                    case 6:
                        if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) == 121424789660481UL)
                        {
                            ____result.Action = __options__.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                            continue;
                        }
                        break;
                } // switch

                // Reached for an unknown key, including a key of a known length that matched no
                // constant. Skip discards that key's value so the next key read starts at the
                // right place.
                reader.Skip();
            }

            reader.Depth--;

            return ____result;
        }
    }
}
