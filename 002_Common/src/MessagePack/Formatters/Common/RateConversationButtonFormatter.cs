/*
 * Encodes a RateConversationButton as a three-entry MessagePack map of ThreadId, MessageId and
 * IsVisible, and reads such maps back into a newly constructed button. Deserialize matches keys
 * first by length, then by packed integer plus a ninth-byte check, and skips anything it does not
 * match. Deserialize never assigns IsVisible, so the returned button keeps the constructor's value
 * for it.
 */
using System;
using System.Buffers;
using System.Linq;
using MessagePack;
using MessagePack.Internal;

namespace MessagePack.Formatters.Common {
    /// <summary>
    /// Formatter for the button to rate a conversation.
    /// </summary>
    public sealed class RateConversationButtonFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Common.RateConversationButton>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Common.RateConversationButton value, global::MessagePack.MessagePackSerializerOptions options)
        {
            // A null button is written as nil and read back as null.
            if (value == null)
            {
                writer.WriteNil();
                return;
            }
        
            // Three pairs follow, matching the header count.
            writer.WriteMapHeader(3);
            writer.WriteRaw(GetSpan_ThreadId());
            writer.Write(value.ThreadId);
            writer.WriteRaw(GetSpan_MessageId());
            writer.Write(value.MessageId);
            writer.WriteRaw(GetSpan_IsVisible());
            writer.Write(value.IsVisible);
        }

        public global::Common.RateConversationButton Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            // Raises the depth counter, which throws past the limit. It is lowered before
            // returning.
            options.Security.DepthStep(ref reader);
            var length = reader.ReadMapHeader();
            var result = new global::Common.RateConversationButton();
        
            for (int i = 0; i < length; i++)
            {
                var stringKey = global::MessagePack.Internal.CodeGenHelpers.ReadStringSpan(ref reader);
                switch (stringKey.Length)
                {
                    // Skip consumes the value for any unlisted length or failed check, so the next
                    // key is read correctly.
                    default:
                    FAIL:
                        reader.Skip();
                        continue;
                    // Only one handled key is eight bytes long, so a single integer comparison
                    // confirms it.
                    case 8:
                        if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) != 7226417446569273428UL) { goto FAIL; }
        
                        // ReadInt32 throws on nil or a non-integer value.
                        result.ThreadId = reader.ReadInt32();
                        continue;
                    case 9:
                        // Two nine-byte keys are handled. GetKey consumes the first eight bytes
                        // and advances the span, so each case then checks stringKey[0], the ninth
                        // byte.
                        switch (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey))
                        {
                            default: goto FAIL;
                            case 5288747005662946637UL:
                                if (stringKey[0] != 100) { goto FAIL; }
        
                                result.MessageId = reader.ReadInt32();
                                break;
                            case 7809920648223290185UL:
                                if (stringKey[0] != 101) { goto FAIL; }
        
                                // This key is recognised, but its value is only consumed, not
                                // stored in the result.
                                reader.Skip();
                                break;
                        }
        
                        continue;
                }
            }

            // Undoes DepthStep so that later siblings start from the same depth.
            reader.Depth--;
            return result;
        }

        private static global::System.ReadOnlySpan<byte> GetSpan_ThreadId() { return new byte[9] { 168, 84, 104, 114, 101, 97, 100, 73, 100 }; }
        private static global::System.ReadOnlySpan<byte> GetSpan_MessageId() { return new byte[10] { 169, 77, 101, 115, 115, 97, 103, 101, 73, 100 }; }
        private static global::System.ReadOnlySpan<byte> GetSpan_IsVisible() { return new byte[10] { 169, 73, 115, 86, 105, 115, 105, 98, 108, 101 }; }
    }
}
