/*
 * Encodes a GenericPaginator<T> as a nine-entry MessagePack map. The member item and the list of T
 * go through formatters from the options' resolver, while the page numbers, size, count and flags
 * go straight to the writer. Deserialize accepts a map of any size and chooses each property by
 * key length. It then confirms the key with a packed integer or a byte comparison against the
 * spans Serialize writes, and skips unknown keys. The list is handled by the resolver's List<T>
 * formatter, so that resolver must also be able to provide a formatter for T, or
 * GetFormatterWithVerify throws.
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
    /// Formatter for a paged result with its page navigation info.
    /// </summary>
    public sealed class GenericPaginatorFormatter<T> : global::MessagePack.Formatters.IMessagePackFormatter<global::Common.DataModels.GenericPaginator<T>> where T : class
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Common.DataModels.GenericPaginator<T> value, global::MessagePack.MessagePackSerializerOptions options)
        {
            // A null paginator is written as nil and read back as null.
            if (value == null)
            {
                writer.WriteNil();
                return;
            }
        
            IFormatterResolver formatterResolver = options.Resolver;
            // Nine must equal the number of pairs written below, or readers lose their place in
            // the stream.
            writer.WriteMapHeader(9);
            writer.WriteRaw(GenericPaginatorFormatter<T>.GetSpan_Member());
            // A null Member is left to the resolved MemberListItem formatter.
            formatterResolver.GetFormatterWithVerify<global::Common.DataModels.MemberListItem>().Serialize(ref writer, value.Member, options);
            writer.WriteRaw(GenericPaginatorFormatter<T>.GetSpan_List());
            // The list and each of its elements are encoded by the resolver's List<T> formatter,
            // which in turn looks up a formatter for T.
            formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<T>>().Serialize(ref writer, value.List, options);
            writer.WriteRaw(GenericPaginatorFormatter<T>.GetSpan_PreviousPage());
            // Page numbers and flags are written exactly as stored. Nothing here relates
            // HasNextPage or HasPreviousPage to the page numbers, and Deserialize restores each
            // one separately.
            writer.Write(value.PreviousPage);
            writer.WriteRaw(GenericPaginatorFormatter<T>.GetSpan_NextPage());
            writer.Write(value.NextPage);
            writer.WriteRaw(GenericPaginatorFormatter<T>.GetSpan_CurrentPage());
            writer.Write(value.CurrentPage);
            writer.WriteRaw(GenericPaginatorFormatter<T>.GetSpan_PageSize());
            writer.Write(value.PageSize);
            writer.WriteRaw(GenericPaginatorFormatter<T>.GetSpan_TotalCount());
            writer.Write(value.TotalCount);
            writer.WriteRaw(GenericPaginatorFormatter<T>.GetSpan_HasPreviousPage());
            writer.Write(value.HasPreviousPage);
            writer.WriteRaw(GenericPaginatorFormatter<T>.GetSpan_HasNextPage());
            writer.Write(value.HasNextPage);
        }

        public global::Common.DataModels.GenericPaginator<T> Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            // Raises the depth counter, which throws once the limit is passed. It is lowered again
            // before the return.
            options.Security.DepthStep(ref reader);
            IFormatterResolver formatterResolver = options.Resolver;
            var length = reader.ReadMapHeader();
            // Properties whose keys are absent keep the constructor's values. A repeated key keeps
            // its last value.
            var result = new global::Common.DataModels.GenericPaginator<T>();
        
            for (int i = 0; i < length; i++)
            {
                var stringKey = global::MessagePack.Internal.CodeGenHelpers.ReadStringSpan(ref reader);
                // Lengths 4, 6, 8, 10, 11, 12 and 15 are handled. A key of any other length has
                // its value skipped.
                switch (stringKey.Length)
                {
                    default:
                    // Skip consumes the whole value, even a nested list, so the next key is read
                    // correctly.
                    FAIL:
                        reader.Skip();
                        continue;
                    case 4:
                        if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) != 1953720652UL) { goto FAIL; }
        
                        result.List = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<T>>().Deserialize(ref reader, options);
                        continue;
                    case 6:
                        if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) != 125779768599885UL) { goto FAIL; }
        
                        result.Member = formatterResolver.GetFormatterWithVerify<global::Common.DataModels.MemberListItem>().Deserialize(ref reader, options);
                        continue;
                    case 8:
                        // Two eight-byte keys share this length, and their packed integers tell
                        // them apart.
                        switch (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey))
                        {
                            default: goto FAIL;
                            case 7306915918611244366UL:
                                result.NextPage = reader.ReadInt32();
                                break;
                            case 7312272751893897552UL:
                                result.PageSize = reader.ReadInt32();
                                break;
                        }
        
                        continue;
                    case 11:
                        // For an 11-byte key, this GetKey call packs the first eight bytes and
                        // advances the span. The inner call packs the remaining three, which both
                        // keys here share, so both parts must match before a value is read.
                        switch (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey))
                        {
                            default: goto FAIL;
                            case 5797380002323526979UL:
                                if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) != 6645601UL) { goto FAIL; }
        
                                result.CurrentPage = reader.ReadInt32();
                                break;
                            case 5797390996835885384UL:
                                if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) != 6645601UL) { goto FAIL; }
        
                                result.HasNextPage = reader.ReadBoolean();
                                break;
                        }
        
                        continue;
                    case 10:
                        // Longer keys are compared byte for byte with the serialization span minus
                        // its first byte. For example, the 11-byte span sliced to 10 is matched
                        // against this 10-byte key.
                        if (!global::System.MemoryExtensions.SequenceEqual<byte>(stringKey, GenericPaginatorFormatter<T>.GetSpan_TotalCount().Slice(1))) { goto FAIL; }
        
                        result.TotalCount = reader.ReadInt32();
                        continue;
                    case 12:
                        if (!global::System.MemoryExtensions.SequenceEqual<byte>(stringKey, GenericPaginatorFormatter<T>.GetSpan_PreviousPage().Slice(1))) { goto FAIL; }
        
                        result.PreviousPage = reader.ReadInt32();
                        continue;
                    case 15:
                        // The same comparison applies here, with the 16-byte span sliced to 15 for
                        // this 15-byte key.
                        if (!global::System.MemoryExtensions.SequenceEqual<byte>(stringKey, GenericPaginatorFormatter<T>.GetSpan_HasPreviousPage().Slice(1))) { goto FAIL; }
        
                        result.HasPreviousPage = reader.ReadBoolean();
                        continue;
                }
            }

            // Undoes DepthStep so that later siblings are measured from the same depth.
            reader.Depth--;
            return result;
        }

        /// <summary>
        /// These spans are both the keys Serialize writes and, sliced, the references Deserialize
        /// compares against, so editing one affects both directions.
        /// </summary>
        private static global::System.ReadOnlySpan<byte> GetSpan_Member() { return new byte[7] { 166, 77, 101, 109, 98, 101, 114 }; }
        private static global::System.ReadOnlySpan<byte> GetSpan_List() { return new byte[5] { 164, 76, 105, 115, 116 }; }
        private static global::System.ReadOnlySpan<byte> GetSpan_PreviousPage() { return new byte[13] { 172, 80, 114, 101, 118, 105, 111, 117, 115, 80, 97, 103, 101 }; }
        private static global::System.ReadOnlySpan<byte> GetSpan_NextPage() { return new byte[9] { 168, 78, 101, 120, 116, 80, 97, 103, 101 }; }
        private static global::System.ReadOnlySpan<byte> GetSpan_CurrentPage() { return new byte[12] { 171, 67, 117, 114, 114, 101, 110, 116, 80, 97, 103, 101 }; }
        private static global::System.ReadOnlySpan<byte> GetSpan_PageSize() { return new byte[9] { 168, 80, 97, 103, 101, 83, 105, 122, 101 }; }
        private static global::System.ReadOnlySpan<byte> GetSpan_TotalCount() { return new byte[11] { 170, 84, 111, 116, 97, 108, 67, 111, 117, 110, 116 }; }
        private static global::System.ReadOnlySpan<byte> GetSpan_HasPreviousPage() { return new byte[16] { 175, 72, 97, 115, 80, 114, 101, 118, 105, 111, 117, 115, 80, 97, 103, 101 }; }
        private static global::System.ReadOnlySpan<byte> GetSpan_HasNextPage() { return new byte[12] { 171, 72, 97, 115, 78, 101, 120, 116, 80, 97, 103, 101 }; }
    }
}
