/*
 * Encodes a ListPropertyItem as a four-entry MessagePack map holding an int array and three
 * int-to-string dictionaries. All four are written and read through formatters taken from the
 * options' resolver. Deserialize matches keys of length 4, 6 and 8 by packed integer, and the
 * 12-byte key by comparing it against the serialization span. It skips everything else and leaves
 * absent members at the constructor's values.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Linq;
using Common.DataModels;
using MessagePack;
using MessagePack.Internal;

namespace MessagePack.Formatters.Common.DataModels {
    /// <summary>
    /// Formatter for list properties.
    /// </summary>
    public sealed class ListPropertyItemFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Common.DataModels.ListPropertyItem>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Common.DataModels.ListPropertyItem value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                // A null item becomes nil and is read back as null.
                writer.WriteNil();
                return;
            }
        
            // Every member goes through the resolver, so null arrays or dictionaries and the
            // encoding of each entry are decided by those formatters, not here.
            IFormatterResolver formatterResolver = options.Resolver;
            // Four pairs follow, and this count must change whenever a member is added or removed.
            writer.WriteMapHeader(4);
            writer.WriteRaw(GetSpan_Selected());
            formatterResolver.GetFormatterWithVerify<int[]>().Serialize(ref writer, value.Selected, options);
            writer.WriteRaw(GetSpan_Values());
            formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.Dictionary<int, string>>().Serialize(ref writer, value.Values, options);
            writer.WriteRaw(GetSpan_Help());
            formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.Dictionary<int, string>>().Serialize(ref writer, value.Help, options);
            writer.WriteRaw(GetSpan_Descriptions());
            formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.Dictionary<int, string>>().Serialize(ref writer, value.Descriptions, options);
        }

        public global::Common.DataModels.ListPropertyItem Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            // Raises the depth counter and throws past the limit. The matching decrement comes
            // before the return.
            options.Security.DepthStep(ref reader);
            IFormatterResolver formatterResolver = options.Resolver;
            // Any map size is accepted. The loop runs once for each pair read, not once for each
            // expected member.
            var length = reader.ReadMapHeader();
            var result = new global::Common.DataModels.ListPropertyItem();
        
            for (int i = 0; i < length; i++)
            {
                var stringKey = global::MessagePack.Internal.CodeGenHelpers.ReadStringSpan(ref reader);
                switch (stringKey.Length)
                {
                    // Unknown lengths and keys that fail a check fall through here. Skip consumes
                    // the value so the reader stays aligned.
                    default:
                    FAIL:
                        reader.Skip();
                        continue;
                    case 4:
                        // One integer comparison confirms a four-byte key. Any other key of that
                        // length has its value skipped.
                        if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) != 1886152008UL) { goto FAIL; }
        
                        result.Help = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.Dictionary<int, string>>().Deserialize(ref reader, options);
                        continue;
                    case 6:
                        if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) != 126879598928214UL) { goto FAIL; }
        
                        result.Values = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.Dictionary<int, string>>().Deserialize(ref reader, options);
                        continue;
                    case 8:
                        // Eight bytes still fit in one packed integer, so a single comparison is
                        // enough here too.
                        if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) != 7234316346692756819UL) { goto FAIL; }
        
                        result.Selected = formatterResolver.GetFormatterWithVerify<int[]>().Deserialize(ref reader, options);
                        continue;
                    case 12:
                        // This is the only key longer than eight bytes. It is compared in full
                        // with the 13-byte span Serialize writes, sliced to 12.
                        if (!global::System.MemoryExtensions.SequenceEqual<byte>(stringKey, GetSpan_Descriptions().Slice(1))) { goto FAIL; }
        
                        result.Descriptions = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.Dictionary<int, string>>().Deserialize(ref reader, options);
                        continue;
                }
            }

            // Undoes DepthStep before returning.
            reader.Depth--;
            return result;
        }

        /// <summary>
        /// These spans must stay in step with the length cases and the sliced comparison in
        /// Deserialize.
        /// </summary>
        private static global::System.ReadOnlySpan<byte> GetSpan_Selected() { return new byte[9] { 168, 83, 101, 108, 101, 99, 116, 101, 100 }; }
        private static global::System.ReadOnlySpan<byte> GetSpan_Values() { return new byte[7] { 166, 86, 97, 108, 117, 101, 115 }; }
        private static global::System.ReadOnlySpan<byte> GetSpan_Help() { return new byte[5] { 164, 72, 101, 108, 112 }; }
        private static global::System.ReadOnlySpan<byte> GetSpan_Descriptions() { return new byte[13] { 172, 68, 101, 115, 99, 114, 105, 112, 116, 105, 111, 110, 115 }; }
    }
}
