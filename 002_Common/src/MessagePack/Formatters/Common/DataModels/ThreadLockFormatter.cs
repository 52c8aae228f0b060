/*
 * Converts ThreadLock objects to and from a MessagePack map holding a flag and four strings under
 * property-name keys. Serialize writes nil for a null object; otherwise it writes a five-entry map
 * using prebuilt key spans and resolver formatters for the strings. Deserialize checks the key's
 * byte length, then its bytes, assigns the matching property on a new instance and skips the
 * values of unknown keys.
 */
using System;
using System.Buffers;
using MessagePack;

namespace MessagePack.Formatters.Common.DataModels
{
    public sealed class ThreadLockFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Common.DataModels.ThreadLock>
    {
        
        /// <summary>
        /// Each array is a whole MessagePack string token (header byte, then the key's bytes),
        /// written verbatim by Serialize and compared without its header by Deserialize.
        /// </summary>
        private static global::System.ReadOnlySpan<byte> GetSpan_IsActive() { return new byte[]{168, 73, 115, 65, 99, 116, 105, 118, 101}; }
        
        private static global::System.ReadOnlySpan<byte> GetSpan_Reason() { return new byte[]{166, 82, 101, 97, 115, 111, 110}; }
        
        private static global::System.ReadOnlySpan<byte> GetSpan_UnlockAction() { return new byte[]{172, 85, 110, 108, 111, 99, 107, 65, 99, 116, 105, 111, 110}; }
        
        private static global::System.ReadOnlySpan<byte> GetSpan_UnlockText() { return new byte[]{170, 85, 110, 108, 111, 99, 107, 84, 101, 120, 116}; }
        
        private static global::System.ReadOnlySpan<byte> GetSpan_Type() { return new byte[]{164, 84, 121, 112, 101}; }
        

        public void Serialize(ref MessagePackWriter writer, global::Common.DataModels.ThreadLock value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            var formatterResolver = options.Resolver;
            // Must equal the five pairs written below, or readers will misparse the map.
            writer.WriteMapHeader(5);
            
            writer.WriteRaw(GetSpan_IsActive());
            writer.Write(value.IsActive);
            writer.WriteRaw(GetSpan_Reason());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Reason, options);
            writer.WriteRaw(GetSpan_UnlockAction());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.UnlockAction, options);
            writer.WriteRaw(GetSpan_UnlockText());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.UnlockText, options);
            writer.WriteRaw(GetSpan_Type());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Type, options);
        }

        public global::Common.DataModels.ThreadLock Deserialize(ref MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            // Raises the nesting depth and enforces the security limit; the decrement before
            // returning restores it.
            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            var length = reader.ReadMapHeader();
            var ____result = new global::Common.DataModels.ThreadLock();

            for (int i = 0; i < length; i++)
            {
                var stringKey = global::MessagePack.Internal.CodeGenHelpers.ReadStringSpan(ref reader);
                switch (stringKey.Length)
                {
                    // Unmatched keys land here, and Skip consumes their values so the next pass
                    // reads a key.
                    default:
                    FAIL:
                        reader.Skip();
                        continue;
                        
                        case 4:
                        // Each length from 4 to 8 bytes has one key here, matched with a single
                        // packed-number comparison.
                        if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) != 1701869908uL) { goto FAIL;}
                        ____result.Type = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                        continue;
                        
                        case 6:
                        if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) != 121424956187986uL) { goto FAIL;}
                        ____result.Reason = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                        continue;
                        
                        case 8:
                        if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) != 7311146993684935497uL) { goto FAIL;}
                        ____result.IsActive = reader.ReadBoolean();
                        continue;
                        
                        case 10:
                        // Keys longer than 8 bytes are compared in full against their span minus
                        // the header byte.
                        if (!global::System.MemoryExtensions.SequenceEqual<byte>(stringKey, GetSpan_UnlockText().Slice(1))) { goto FAIL;}
                        ____result.UnlockText = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                        continue;
                        
                        case 12:
                        if (!global::System.MemoryExtensions.SequenceEqual<byte>(stringKey, GetSpan_UnlockAction().Slice(1))) { goto FAIL;}
                        ____result.UnlockAction = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                        continue;
                        
                }
            }

            reader.Depth--;
            return ____result;
        }
    }
}
