/*
 * Converts VipSettingsItem to and from a five-entry MessagePack map keyed by property name. Text
 * and Action are strings, Enabled is a boolean, and Type and Group go through the resolver's
 * formatters for their own types. Serialize writes each prebuilt key span and then its value.
 * Deserialize narrows each incoming key by byte length and a packed-key constant, assigns the
 * match, and skips unknown entries.
 */
#nullable enable
using System;
using System.Buffers;
using MessagePack;
using MessagePack.Formatters;
using Common.DataModels;

namespace MessagePack.Formatters.Common.DataModels
{
    public sealed class VipSettingsItemFormatter : IMessagePackFormatter<global::Common.DataModels.VipSettingsItem>
    {
        // Text
        static ReadOnlySpan<byte> GetSpan_Text() => new byte[]{ 164, 84, 101, 120, 116 };
        // Action
        static ReadOnlySpan<byte> GetSpan_Action() => new byte[]{ 166, 65, 99, 116, 105, 111, 110 };
        // Enabled
        static ReadOnlySpan<byte> GetSpan_Enabled() => new byte[]{ 167, 69, 110, 97, 98, 108, 101, 100 };
        // Type
        static ReadOnlySpan<byte> GetSpan_Type() => new byte[]{ 164, 84, 121, 112, 101 };
        // Group
        static ReadOnlySpan<byte> GetSpan_Group() => new byte[]{ 165, 71, 114, 111, 117, 112 };

        public void Serialize(ref MessagePackWriter writer, global::Common.DataModels.VipSettingsItem? value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            IFormatterResolver __options__ = options.Resolver;

            // Five must equal the number of pairs written below. The write order fixes the key
            // order in the output, but Deserialize does not depend on it.
            writer.WriteMapHeader(5);

            writer.WriteRaw(GetSpan_Text());
            __options__.GetFormatterWithVerify<string>().Serialize(ref writer, value.Text, options);
            writer.WriteRaw(GetSpan_Action());
            __options__.GetFormatterWithVerify<string>().Serialize(ref writer, value.Action, options);
            writer.WriteRaw(GetSpan_Enabled());
            // Enabled is written as a plain boolean and read with ReadBoolean, so a nil under this
            // key is not accepted.
            writer.Write(value.Enabled);
            writer.WriteRaw(GetSpan_Type());
            __options__.GetFormatterWithVerify<global::Common.Models.VipSettingsType>().Serialize(ref writer, value.Type, options);
            writer.WriteRaw(GetSpan_Group());
            __options__.GetFormatterWithVerify<global::Common.Models.VipSettingsGroupType>().Serialize(ref writer, value.Group, options);
        }

        public global::Common.DataModels.VipSettingsItem? Deserialize(ref MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            IFormatterResolver __options__ = options.Resolver;
            var length = reader.ReadMapHeader();
            var ____result = new global::Common.DataModels.VipSettingsItem();

            for (int i = 0; i < length; i++)
            {
                // Each key is read as raw bytes, and the switch on its length picks the only
                // candidates worth testing before any key comparison.
                var stringKey = global::MessagePack.Internal.CodeGenHelpers.ReadStringSpan(ref reader);
                switch (stringKey.Length)
                {
                    case 4:
                        // Type and Text are both four bytes long and are separated by their GetKey
                        // constants.
                        switch (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey))
                        {
                            case 1701869908UL:
                                ____result.Type = __options__.GetFormatterWithVerify<global::Common.Models.VipSettingsType>().Deserialize(ref reader, options);
                                continue;
                            case 1954047316UL:
                                ____result.Text = __options__.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                                continue;
                        }
                        break;

                    case 6:
                        // UserSettingsItemFormatter uses this same constant for its Action key,
                        // and the Group constant below also appears there. The constants, not the
                        // spans, decide what matches, so changing a key span means changing its
                        // constant too.
                        if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) == 121424789660481UL)
                        {
                            ____result.Action = __options__.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                            continue;
                        }
                        break;

                    case 7:
                        if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) == 28259013852491333UL)
                        {
                            ____result.Enabled = reader.ReadBoolean();
                            continue;
                        }
                        break;

                    case 5:
                        if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) == 483006575175UL)
                        {
                            ____result.Group = __options__.GetFormatterWithVerify<global::Common.Models.VipSettingsGroupType>().Deserialize(ref reader, options);
                            continue;
                        }
                        break;
                } // switch

                // Skips the value of a key that no case claimed, keeping the reader on the next
                // key. Missing keys leave properties at their constructor values.
                reader.Skip();
            }

            // Balances DepthStep so enclosing formatters see the depth they had before this item.
            reader.Depth--;

            return ____result;
        }
    }
}
