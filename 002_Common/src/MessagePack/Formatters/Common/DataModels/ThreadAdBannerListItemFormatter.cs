/*
 * Converts ThreadAdBannerListItem objects to and from MessagePack maps keyed by property-name
 * strings. Serialize writes a fixed 29-entry map in a set order, emitting each key as a
 * precomputed byte span and each value either directly or through the resolver's formatter for its
 * type. Deserialize reads entries in any order. It narrows each key by its byte length, then by
 * comparing packed 8-byte chunks or whole byte spans, and skips keys it does not know. The GetSpan
 * helpers are shared by both directions, so a key's bytes are defined in one place.
 */
using MessagePack;
using System;
using System.Buffers;

namespace MessagePack.Formatters.Common.DataModels
{
    /// <summary>
    /// Stateless and sealed, so one instance can serve every call. All per-call state lives in the
    /// ref writer or reader and in the local object being built.
    /// </summary>
    public sealed class ThreadAdBannerListItemFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Common.DataModels.ThreadAdBannerListItem>
    {
        /// <summary>
        /// Each helper returns a complete encoded map key that Serialize copies verbatim with
        /// WriteRaw. Deserialize compares incoming key text against the same array after Slice(1),
        /// so the first byte is not part of the key text and only the bytes after it are. Changing
        /// an array's contents or length also changes which length case in Deserialize can find it.
        /// </summary>
        private static global::System.ReadOnlySpan<byte> GetSpan_User() => new byte[5] { 164, 85, 115, 101, 114 };

        private static global::System.ReadOnlySpan<byte> GetSpan_OtherUser() => new byte[10] { 169, 79, 116, 104, 101, 114, 85, 115, 101, 114 };

        private static global::System.ReadOnlySpan<byte> GetSpan_Id() => new byte[3] { 162, 73, 100 };

        private static global::System.ReadOnlySpan<byte> GetSpan_Status() => new byte[7] { 166, 83, 116, 97, 116, 117, 115 };

        private static global::System.ReadOnlySpan<byte> GetSpan_AdId() => new byte[5] { 164, 65, 100, 73, 100 };

        private static global::System.ReadOnlySpan<byte> GetSpan_ThreadId() => new byte[9] { 168, 84, 104, 114, 101, 97, 100, 73, 100 };

        private static global::System.ReadOnlySpan<byte> GetSpan_Message() => new byte[8] { 167, 77, 101, 115, 115, 97, 103, 101 };

        private static global::System.ReadOnlySpan<byte> GetSpan_Date() => new byte[5] { 164, 68, 97, 116, 101 };

        private static global::System.ReadOnlySpan<byte> GetSpan_DateTime() => new byte[9] { 168, 68, 97, 116, 101, 84, 105, 109, 101 };

        private static global::System.ReadOnlySpan<byte> GetSpan_AttachmentType() => new byte[15] { 174, 65, 116, 116, 97, 99, 104, 109, 101, 110, 116, 84, 121, 112, 101 };

        private static global::System.ReadOnlySpan<byte> GetSpan_Attachment() => new byte[11] { 170, 65, 116, 116, 97, 99, 104, 109, 101, 110, 116 };

        private static global::System.ReadOnlySpan<byte> GetSpan_IsLiked() => new byte[8] { 167, 73, 115, 76, 105, 107, 101, 100 };

        private static global::System.ReadOnlySpan<byte> GetSpan_IsNew() => new byte[6] { 165, 73, 115, 78, 101, 119 };

        private static global::System.ReadOnlySpan<byte> GetSpan_IsNewReceiver() => new byte[14] { 173, 73, 115, 78, 101, 119, 82, 101, 99, 101, 105, 118, 101, 114 };

        private static global::System.ReadOnlySpan<byte> GetSpan_IsAnswered() => new byte[11] { 170, 73, 115, 65, 110, 115, 119, 101, 114, 101, 100 };

        private static global::System.ReadOnlySpan<byte> GetSpan_IsSuper() => new byte[8] { 167, 73, 115, 83, 117, 112, 101, 114 };

        private static global::System.ReadOnlySpan<byte> GetSpan_IsLastMessageOfTheDay() => new byte[22] { 181, 73, 115, 76, 97, 115, 116, 77, 101, 115, 115, 97, 103, 101, 79, 102, 84, 104, 101, 68, 97, 121 };

        private static global::System.ReadOnlySpan<byte> GetSpan_IsLastMessageOfTheThread() => new byte[25] { 184, 73, 115, 76, 97, 115, 116, 77, 101, 115, 115, 97, 103, 101, 79, 102, 84, 104, 101, 84, 104, 114, 101, 97, 100 };

        private static global::System.ReadOnlySpan<byte> GetSpan_IsSystemMessage() => new byte[16] { 175, 73, 115, 83, 121, 115, 116, 101, 109, 77, 101, 115, 115, 97, 103, 101 };

        private static global::System.ReadOnlySpan<byte> GetSpan_IsFirstMessageOfTheDay() => new byte[23] { 182, 73, 115, 70, 105, 114, 115, 116, 77, 101, 115, 115, 97, 103, 101, 79, 102, 84, 104, 101, 68, 97, 121 };

        private static global::System.ReadOnlySpan<byte> GetSpan_IsFirstMessage() => new byte[15] { 174, 73, 115, 70, 105, 114, 115, 116, 77, 101, 115, 115, 97, 103, 101 };

        private static global::System.ReadOnlySpan<byte> GetSpan_Video() => new byte[6] { 165, 86, 105, 100, 101, 111 };

        private static global::System.ReadOnlySpan<byte> GetSpan_QuotedMessage() => new byte[14] { 173, 81, 117, 111, 116, 101, 100, 77, 101, 115, 115, 97, 103, 101 };

        private static global::System.ReadOnlySpan<byte> GetSpan_IsNegative() => new byte[11] { 170, 73, 115, 78, 101, 103, 97, 116, 105, 118, 101 };

        private static global::System.ReadOnlySpan<byte> GetSpan_IsAnsweredAtLeastOnce() => new byte[22] { 181, 73, 115, 65, 110, 115, 119, 101, 114, 101, 100, 65, 116, 76, 101, 97, 115, 116, 79, 110, 99, 101 };

        private static global::System.ReadOnlySpan<byte> GetSpan_IsLastReceiverMessage() => new byte[22] { 181, 73, 115, 76, 97, 115, 116, 82, 101, 99, 101, 105, 118, 101, 114, 77, 101, 115, 115, 97, 103, 101 };

        private static global::System.ReadOnlySpan<byte> GetSpan_IsLastReceiverReadMessage() => new byte[26] { 185, 73, 115, 76, 97, 115, 116, 82, 101, 99, 101, 105, 118, 101, 114, 82, 101, 97, 100, 77, 101, 115, 115, 97, 103, 101 };

        /// <summary>
        /// The longest key array here has 30 bytes, so its key text is 29 bytes long. This is why
        /// Deserialize has a case for length 29 with no other candidate.
        /// </summary>
        private static global::System.ReadOnlySpan<byte> GetSpan_IsReceiverAnsweredAtLeastOnce() => new byte[30] { 189, 73, 115, 82, 101, 99, 101, 105, 118, 101, 114, 65, 110, 115, 119, 101, 114, 101, 100, 65, 116, 76, 101, 97, 115, 116, 79, 110, 99, 101 };

        private static global::System.ReadOnlySpan<byte> GetSpan_IsLastSenderReadMessage() => new byte[24] { 183, 73, 115, 76, 97, 115, 116, 83, 101, 110, 100, 101, 114, 82, 101, 97, 100, 77, 101, 115, 115, 97, 103, 101 };

        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Common.DataModels.ThreadAdBannerListItem value, global::MessagePack.MessagePackSerializerOptions options)
        {
            // A null item is written as a single nil with no map header. Deserialize turns that
            // nil back into null through TryReadNil.
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            // The resolver is fetched once and reused for every nested or nullable member below.
            global::MessagePack.IFormatterResolver formatterResolver = options.Resolver;
            // The header promises exactly 29 key/value pairs, which matches the 29 WriteRaw/value
            // pairs that follow. Adding or removing a member without updating this count would
            // make readers misalign on every following entry.
            writer.WriteMapHeader(29);
            // Every pair is written as the raw key bytes followed immediately by the value. The
            // order here only affects output layout, because Deserialize matches keys by content,
            // not by position.
            writer.WriteRaw(GetSpan_User());
            // Nested objects are handed to the resolver's formatter for their type.
            // GetFormatterWithVerify throws if the resolver in options has no formatter registered
            // for that type.
            formatterResolver.GetFormatterWithVerify<global::Common.DataModels.MemberListItem>().Serialize(ref writer, value.User, options);
            writer.WriteRaw(GetSpan_OtherUser());
            formatterResolver.GetFormatterWithVerify<global::Common.DataModels.MemberListItem>().Serialize(ref writer, value.OtherUser, options);
            writer.WriteRaw(GetSpan_Id());
            // Long, int and bool members go straight to writer.Write, which picks the encoding
            // from the value. Deserialize reads them back with ReadInt64, ReadInt32 and
            // ReadBoolean to match.
            writer.Write(value.Id);
            writer.WriteRaw(GetSpan_Status());
            formatterResolver.GetFormatterWithVerify<global::Common.Models.MessageStatus>().Serialize(ref writer, value.Status, options);
            writer.WriteRaw(GetSpan_AdId());
            // Nullable members such as AdId and Video go through the resolver, because
            // MessagePackWriter.Write has no overloads for nullable types.
            formatterResolver.GetFormatterWithVerify<long?>().Serialize(ref writer, value.AdId, options);
            writer.WriteRaw(GetSpan_ThreadId());
            writer.Write(value.ThreadId);
            writer.WriteRaw(GetSpan_Message());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Message, options);
            writer.WriteRaw(GetSpan_Date());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Date, options);
            writer.WriteRaw(GetSpan_DateTime());
            // DateTime is also delegated to the resolver, so the formatter chosen by options
            // decides its wire form. The same options must be used on the reading side.
            formatterResolver.GetFormatterWithVerify<global::System.DateTime>().Serialize(ref writer, value.DateTime, options);
            writer.WriteRaw(GetSpan_AttachmentType());
            // AttachmentType is written as an integer and read back with ReadInt32, so only values
            // within int range round-trip.
            writer.Write(value.AttachmentType);
            writer.WriteRaw(GetSpan_Attachment());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Attachment, options);
            writer.WriteRaw(GetSpan_IsLiked());
            writer.Write(value.IsLiked);
            writer.WriteRaw(GetSpan_IsNew());
            writer.Write(value.IsNew);
            writer.WriteRaw(GetSpan_IsNewReceiver());
            writer.Write(value.IsNewReceiver);
            writer.WriteRaw(GetSpan_IsAnswered());
            writer.Write(value.IsAnswered);
            writer.WriteRaw(GetSpan_IsSuper());
            writer.Write(value.IsSuper);
            writer.WriteRaw(GetSpan_IsLastMessageOfTheDay());
            writer.Write(value.IsLastMessageOfTheDay);
            writer.WriteRaw(GetSpan_IsLastMessageOfTheThread());
            writer.Write(value.IsLastMessageOfTheThread);
            writer.WriteRaw(GetSpan_IsSystemMessage());
            writer.Write(value.IsSystemMessage);
            writer.WriteRaw(GetSpan_IsFirstMessageOfTheDay());
            writer.Write(value.IsFirstMessageOfTheDay);
            writer.WriteRaw(GetSpan_IsFirstMessage());
            writer.Write(value.IsFirstMessage);
            writer.WriteRaw(GetSpan_Video());
            formatterResolver.GetFormatterWithVerify<global::System.Guid?>().Serialize(ref writer, value.Video, options);
            writer.WriteRaw(GetSpan_QuotedMessage());
            // QuotedMessage is a ThreadListItem, not a ThreadAdBannerListItem, so it is resolved
            // through a separate formatter rather than by recursion into this one.
            formatterResolver.GetFormatterWithVerify<global::Common.DataModels.ThreadListItem>().Serialize(ref writer, value.QuotedMessage, options);
            writer.WriteRaw(GetSpan_IsNegative());
            writer.Write(value.IsNegative);
            writer.WriteRaw(GetSpan_IsAnsweredAtLeastOnce());
            writer.Write(value.IsAnsweredAtLeastOnce);
            writer.WriteRaw(GetSpan_IsLastReceiverMessage());
            writer.Write(value.IsLastReceiverMessage);
            writer.WriteRaw(GetSpan_IsLastReceiverReadMessage());
            writer.Write(value.IsLastReceiverReadMessage);
            writer.WriteRaw(GetSpan_IsReceiverAnsweredAtLeastOnce());
            writer.Write(value.IsReceiverAnsweredAtLeastOnce);
            writer.WriteRaw(GetSpan_IsLastSenderReadMessage());
            writer.Write(value.IsLastSenderReadMessage);
        }

        public global::Common.DataModels.ThreadAdBannerListItem Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            // Nil is consumed and null is returned before DepthStep, so a null item never changes
            // the reader's depth.
            if (reader.TryReadNil())
                return null;

            // DepthStep raises the reader's depth and throws once the limit in options.Security is
            // exceeded. This limits how deeply nested QuotedMessage or user objects can go. The
            // matching decrement is at the end of this method.
            options.Security.DepthStep(ref reader);
            global::MessagePack.IFormatterResolver formatterResolver = options.Resolver;
            // The entry count comes from the stream, not from the 29 written by Serialize. Input
            // with fewer, more or repeated keys is still read entry by entry.
            int num = reader.ReadMapHeader();
            // Properties whose keys never appear keep whatever value the parameterless constructor
            // gives them. When a key appears twice, the later value overwrites the earlier one.
            global::Common.DataModels.ThreadAdBannerListItem threadAdBannerListItem = new global::Common.DataModels.ThreadAdBannerListItem();
            for (int i = 0; i < num; i++)
            {
                // ReadStringSpan returns only the key's text bytes without its header. That is why
                // the comparisons below use the GetSpan arrays with their first byte sliced off.
                ReadOnlySpan<byte> stringKey = global::MessagePack.Internal.CodeGenHelpers.ReadStringSpan(ref reader);
                // Switching on key length first means each branch only has to tell apart keys of
                // the same length. For example, a 4-byte key can only be one of the three
                // candidates in case 4.
                switch (stringKey.Length)
                {
                    case 2:
                        // GetKey reads up to 8 bytes of the span into one ulong and advances the
                        // span past them. A key of 8 bytes or fewer is therefore matched by one
                        // integer comparison against a constant built from the expected bytes.
                        if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) == 25673)
                            threadAdBannerListItem.Id = reader.ReadInt64();
                        else
                            reader.Skip();
                        break;
                    // Three 4-byte keys share this length. The single packed value decides between
                    // AdId, Date and User, and any other 4-byte key is skipped together with its
                    // value.
                    case 4:
                        {
                            ulong key = global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey);
                            if (key == 1682531393)
                                threadAdBannerListItem.AdId = formatterResolver.GetFormatterWithVerify<long?>().Deserialize(ref reader, options);
                            else if (key == 1702125892)
                                threadAdBannerListItem.Date = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                            else if (key == 1919251285)
                                threadAdBannerListItem.User = formatterResolver.GetFormatterWithVerify<global::Common.DataModels.MemberListItem>().Deserialize(ref reader, options);
                            else
                                reader.Skip();
                            break;
                        }
                    case 5:
                        {
                            ulong key = global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey);
                            // Both 5-byte candidates fit in one packed ulong, so one GetKey call
                            // is enough. A key that matches neither has its value consumed by
                            // Skip.
                            if (key == 478442449238)
                                threadAdBannerListItem.Video = formatterResolver.GetFormatterWithVerify<global::System.Guid?>().Deserialize(ref reader, options);
                            else if (key == 512800748361)
                                threadAdBannerListItem.IsNew = reader.ReadBoolean();
                            else
                                reader.Skip();
                            break;
                        }
                    case 6:
                        if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) == 126948300911699)
                            threadAdBannerListItem.Status = formatterResolver.GetFormatterWithVerify<global::Common.Models.MessageStatus>().Deserialize(ref reader, options);
                        else
                            reader.Skip();
                        break;
                    case 7:
                        {
                            ulong key = global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey);
                            // Three 7-byte keys are told apart by their packed values. Only the
                            // Message branch needs a resolver formatter, because string can be
                            // null.
                            if (key == 28259009673589577)
                                threadAdBannerListItem.IsLiked = reader.ReadBoolean();
                            else if (key == 28542640894207309)
                                threadAdBannerListItem.Message = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                            else if (key == 32199681024160585)
                                threadAdBannerListItem.IsSuper = reader.ReadBoolean();
                            else
                                reader.Skip();
                            break;
                        }
                    case 8:
                        {
                            ulong key = global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey);
                            // At exactly 8 bytes, one GetKey call consumes the whole key, so no
                            // second check is needed for ThreadId or DateTime.
                            if (key == 7226417446569273428)
                                threadAdBannerListItem.ThreadId = reader.ReadInt64();
                            else if (key == 7308613581492478276)
                                threadAdBannerListItem.DateTime = formatterResolver.GetFormatterWithVerify<global::System.DateTime>().Deserialize(ref reader, options);
                            else
                                reader.Skip();
                            break;
                        }
                    case 9:
                        // Length 9 has only one candidate, so the whole key is compared byte for
                        // byte. GetSpan_OtherUser has 10 bytes, and Slice(1) leaves the 9 bytes of
                        // key text.
                        if (global::System.MemoryExtensions.SequenceEqual(stringKey, GetSpan_OtherUser().Slice(1)))
                            threadAdBannerListItem.OtherUser = formatterResolver.GetFormatterWithVerify<global::Common.DataModels.MemberListItem>().Deserialize(ref reader, options);
                        else
                            reader.Skip();
                        break;
                    case 10:
                        {
                            ulong key = global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey);
                            // A 10-byte key needs two chunks. The first GetKey takes 8 bytes and
                            // the second takes the remaining 2. Because of &&, the second GetKey
                            // runs only when the first chunk matches, and each branch compares the
                            // stored first chunk.
                            if (key == 7308612546338255937 && global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) == 29806)
                                threadAdBannerListItem.Attachment = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                            else if (key == 7598805567990035273 && global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) == 25974)
                                threadAdBannerListItem.IsNegative = reader.ReadBoolean();
                            else if (key == 8243126030626288457 && global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) == 25701)
                                threadAdBannerListItem.IsAnswered = reader.ReadBoolean();
                            else
                                reader.Skip();
                            break;
                        }
                    case 13:
                        {
                            ulong key = global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey);
                            // For 13-byte keys, the first chunk covers 8 bytes and the second
                            // packs the last 5. Both must match before IsNewReceiver or
                            // QuotedMessage is assigned.
                            if (key == 7162221455156867913 && global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) == 491328530789)
                                threadAdBannerListItem.IsNewReceiver = reader.ReadBoolean();
                            else if (key == 7299600957945378129 && global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) == 435526136691)
                                threadAdBannerListItem.QuotedMessage = formatterResolver.GetFormatterWithVerify<global::Common.DataModels.ThreadListItem>().Deserialize(ref reader, options);
                            else
                                reader.Skip();
                            break;
                        }
                    case 14:
                        {
                            ulong key = global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey);
                            // The first chunk compared for AttachmentType is the same constant as
                            // in the Attachment branch of case 10. Keys that share a prefix are
                            // kept apart by the length switch and the second chunk.
                            if (key == 5581212773448577865 && global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) == 111494690992997)
                                threadAdBannerListItem.IsFirstMessage = reader.ReadBoolean();
                            else if (key == 7308612546338255937 && global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) == 111533746320494)
                                threadAdBannerListItem.AttachmentType = reader.ReadInt32();
                            else
                                reader.Skip();
                            break;
                        }
                    case 15:
                        // IsSystemMessage is the only 15-byte key, so a single full-span
                        // comparison of the key text against the array without its first byte
                        // decides the match.
                        if (global::System.MemoryExtensions.SequenceEqual(stringKey, GetSpan_IsSystemMessage().Slice(1)))
                            threadAdBannerListItem.IsSystemMessage = reader.ReadBoolean();
                        else
                            reader.Skip();
                        break;
                    case 21:
                        {
                            ulong key = global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey);
                            // After the first GetKey, 13 of the 21 bytes remain in stringKey.
                            // Slice(9) drops the array's first byte plus the 8 bytes already
                            // compared; for the 22-byte arrays this also leaves 13 bytes. The
                            // IsAnswered first chunk is shared with case 10, and length keeps the
                            // two apart.
                            if (key == 7299618609939903305 && global::System.MemoryExtensions.SequenceEqual(stringKey, GetSpan_IsLastMessageOfTheDay().Slice(9)))
                                threadAdBannerListItem.IsLastMessageOfTheDay = reader.ReadBoolean();
                            else if (key == 7301025984823456585 && global::System.MemoryExtensions.SequenceEqual(stringKey, GetSpan_IsLastReceiverMessage().Slice(9)))
                                threadAdBannerListItem.IsLastReceiverMessage = reader.ReadBoolean();
                            else if (key == 8243126030626288457 && global::System.MemoryExtensions.SequenceEqual(stringKey, GetSpan_IsAnsweredAtLeastOnce().Slice(9)))
                                threadAdBannerListItem.IsAnsweredAtLeastOnce = reader.ReadBoolean();
                            else
                                reader.Skip();
                            break;
                        }
                    case 22:
                        // The remaining long keys each have a unique length, so a single
                        // SequenceEqual on the full remaining text replaces chunked comparison.
                        if (global::System.MemoryExtensions.SequenceEqual(stringKey, GetSpan_IsFirstMessageOfTheDay().Slice(1)))
                            threadAdBannerListItem.IsFirstMessageOfTheDay = reader.ReadBoolean();
                        else
                            reader.Skip();
                        break;
                    case 23:
                        // A 24-byte array yields 23 bytes of key text, which is the only key of
                        // this length.
                        if (global::System.MemoryExtensions.SequenceEqual(stringKey, GetSpan_IsLastSenderReadMessage().Slice(1)))
                            threadAdBannerListItem.IsLastSenderReadMessage = reader.ReadBoolean();
                        else
                            reader.Skip();
                        break;
                    case 24:
                        if (global::System.MemoryExtensions.SequenceEqual(stringKey, GetSpan_IsLastMessageOfTheThread().Slice(1)))
                            threadAdBannerListItem.IsLastMessageOfTheThread = reader.ReadBoolean();
                        else
                            reader.Skip();
                        break;
                    case 25:
                        if (global::System.MemoryExtensions.SequenceEqual(stringKey, GetSpan_IsLastReceiverReadMessage().Slice(1)))
                            threadAdBannerListItem.IsLastReceiverReadMessage = reader.ReadBoolean();
                        else
                            reader.Skip();
                        break;
                    case 29:
                        // A 29-byte key would need four packed chunks. One span comparison against
                        // the 30-byte array after Slice(1) is used instead.
                        if (global::System.MemoryExtensions.SequenceEqual(stringKey, GetSpan_IsReceiverAnsweredAtLeastOnce().Slice(1)))
                            threadAdBannerListItem.IsReceiverAnsweredAtLeastOnce = reader.ReadBoolean();
                        else
                            reader.Skip();
                        break;
                    default:
                        // Keys of any length not listed are unknown to this type. Skip consumes
                        // the whole value, including nested maps or arrays, so the next loop
                        // iteration starts on the next key.
                        reader.Skip();
                        break;
                }
            }

            // This undoes the depth increase from DepthStep, so sibling objects read later by a
            // parent formatter are measured from the correct depth.
            reader.Depth--;
            // The object may be only partly filled if the stream left out some keys, because every
            // property that was not read keeps its constructor default.
            return threadAdBannerListItem;
        }
    }
}
