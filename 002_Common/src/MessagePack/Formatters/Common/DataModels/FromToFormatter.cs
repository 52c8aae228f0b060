/*
 * Encodes a FromTo as a two-entry MessagePack map of int values and rebuilds it from such a map.
 * Deserialize collects both values in locals while scanning keys in any order, then calls the
 * two-argument constructor once. A missing key therefore passes 0, and unknown keys are skipped.
 */
using System;
using System.Buffers;
using System.Linq;
using Common.DataModels;
using MessagePack;
using MessagePack.Internal;

namespace MessagePack.Formatters.Common.DataModels {
    /// <summary>
    /// MessagePack formatter that serializes <see cref="FromTo"/> objects.
    /// </summary>
    public sealed class FromToFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Common.DataModels.FromTo>
    {

        /// <summary>
        /// Serializes <see cref="FromTo"/> in MessagePack format.
        /// </summary>
        /// <param name="writer">Writer where this object should be serialized.</param>
        /// <param name="value">Object to serialize.</param>
        /// <param name="options">MessagePack serialization options.</param>
        public void Serialize(
            ref global::MessagePack.MessagePackWriter writer,
            global::Common.DataModels.FromTo value,
            global::MessagePack.MessagePackSerializerOptions options)
        {
            // Null is written as nil, which Deserialize reads back as null.
            if (value == null)
            {
                writer.WriteNil();
                return;
            }
            
            // This header count of 2 must match the number of pairs written below.
            writer.WriteMapHeader(2);
            writer.WriteRaw(GetSpan_From());
            writer.Write(value.From);
            writer.WriteRaw(GetSpan_To());
            writer.Write(value.To);
        }

        /// <summary>
        /// Deserializes <see cref="FromTo"/> from MessagePack bytes.
        /// </summary>
        /// <param name="reader">Reader with bytes where object is encoded.</param>
        /// <param name="options">MessagePack serialization options.</param>
        /// <returns>Object from MessagePack.</returns>
        public global::Common.DataModels.FromTo Deserialize(
            ref global::MessagePack.MessagePackReader reader,
            global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            // Raises the depth counter, which throws past the configured limit. The counter is
            // lowered again just before returning.
            options.Security.DepthStep(ref reader);
            var length = reader.ReadMapHeader();
            // Locals hold the values until the loop ends, because the object is only created
            // afterwards. default(int) is what an absent key leaves.
            var fromResult = default(int);
            var toResult = default(int);
        
            for (int i = 0; i < length; i++)
            {
                var stringKey = global::MessagePack.Internal.CodeGenHelpers.ReadStringSpan(ref reader);
                switch (stringKey.Length)
                {
                    // Unlisted lengths and mismatched keys share this path. Skip consumes the
                    // value so that the next key is read from the right place.
                    default:
                    FAIL:
                        reader.Skip();
                        continue;
                    case 4:
                        // The four key bytes, packed into one integer, must equal this constant.
                        // Otherwise the value is skipped.
                        if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) != 1836020294UL) { goto FAIL; }
        
                        fromResult = reader.ReadInt32();
                        continue;
                    case 2:
                        if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) != 28500UL) { goto FAIL; }
        
                        // ReadInt32 throws on a nil or non-integer value rather than skipping it.
                        toResult = reader.ReadInt32();
                        continue;
                }
            }

            // Built after the loop so both values reach the constructor whatever order they
            // arrived in. For example, a map holding only the two-byte key passes 0 as the first
            // argument.
            var result = new global::Common.DataModels.FromTo(fromResult, toResult);
            reader.Depth--;
            return result;
        }

        private static global::System.ReadOnlySpan<byte> GetSpan_From() { return new byte[5] { 164, 70, 114, 111, 109 }; }
        private static global::System.ReadOnlySpan<byte> GetSpan_To() { return new byte[3] { 162, 84, 111 }; }
    }
}
