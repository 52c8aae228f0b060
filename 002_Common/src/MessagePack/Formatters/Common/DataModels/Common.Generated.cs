/*
 * Provides MessagePack formatters that turn four data models into string-keyed maps and read them
 * back: a paged photo album list, a pre-write checkup result, a question game response and a
 * question game user. Each Serialize writes nil for a null object. Otherwise it writes a map
 * header with a fixed entry count and then each key, pre-encoded as a MessagePack string, followed
 * by its value. Nested objects and lists are handed to whatever formatter options.Resolver
 * supplies for their type. Each Deserialize accepts keys in any order: it picks candidates by key
 * byte length, confirms the exact key bytes, and skips unknown entries. Each Deserialize brackets
 * its work with a depth step and a matching depth decrement.
 */
#pragma warning disable 618
#pragma warning disable 612
#pragma warning disable 168
#pragma warning disable 219
#pragma warning disable 414
#pragma warning disable 252
#pragma warning disable 1591


namespace MessagePack.Formatters.Common.DataModels
{
    using System;
    using System.Buffers;
    using MessagePack;

    /// <summary>
    /// Writes PhotoListPaginator as an 11-entry map in one fixed key order. Reading accepts those
    /// same keys in any order and ignores any others.
    /// </summary>
    public sealed class PhotoListPaginatorFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Common.DataModels.PhotoListPaginator>
    {
        /// <summary>
        /// Each GetSpan_ member returns one key already encoded as a MessagePack string. The first
        /// byte is the string header and the remaining bytes are the key text. Serialize copies the
        /// whole span with WriteRaw, and Deserialize compares against it after Slice(1) drops the
        /// header.
        /// </summary>
        static ReadOnlySpan<byte> GetSpan_PublicAlbumCount() => new byte[] { 176, 80, 117, 98, 108, 105, 99, 65, 108, 98, 117, 109, 67, 111, 117, 110, 116 };
        static ReadOnlySpan<byte> GetSpan_PermissionStatus() => new byte[] { 176, 80, 101, 114, 109, 105, 115, 115, 105, 111, 110, 83, 116, 97, 116, 117, 115 };
        static ReadOnlySpan<byte> GetSpan_Member() => new byte[] { 166, 77, 101, 109, 98, 101, 114 };
        static ReadOnlySpan<byte> GetSpan_List() => new byte[] { 164, 76, 105, 115, 116 };
        static ReadOnlySpan<byte> GetSpan_PreviousPage() => new byte[] { 172, 80, 114, 101, 118, 105, 111, 117, 115, 80, 97, 103, 101 };
        static ReadOnlySpan<byte> GetSpan_NextPage() => new byte[] { 168, 78, 101, 120, 116, 80, 97, 103, 101 };
        static ReadOnlySpan<byte> GetSpan_CurrentPage() => new byte[] { 171, 67, 117, 114, 114, 101, 110, 116, 80, 97, 103, 101 };
        static ReadOnlySpan<byte> GetSpan_PageSize() => new byte[] { 168, 80, 97, 103, 101, 83, 105, 122, 101 };
        static ReadOnlySpan<byte> GetSpan_TotalCount() => new byte[] { 170, 84, 111, 116, 97, 108, 67, 111, 117, 110, 116 };
        static ReadOnlySpan<byte> GetSpan_HasPreviousPage() => new byte[] { 175, 72, 97, 115, 80, 114, 101, 118, 105, 111, 117, 115, 80, 97, 103, 101 };
        static ReadOnlySpan<byte> GetSpan_HasNextPage() => new byte[] { 171, 72, 97, 115, 78, 101, 120, 116, 80, 97, 103, 101 };

        /// <summary>
        /// A null value becomes a single nil. Otherwise the output is the map header followed by
        /// alternating raw key spans and values, with every member written each time, whatever its
        /// value.
        /// </summary>
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Common.DataModels.PhotoListPaginator value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            // The resolver is fetched once and reused for the three nested member types below.
            var formatterResolver = options.Resolver;
            // This count must equal the number of key/value pairs written below. If a member is
            // added or removed without changing it, a reader pairs keys with the wrong values or
            // stops early.
            writer.WriteMapHeader(11);
            writer.WriteRaw(GetSpan_PublicAlbumCount());
            writer.Write(value.PublicAlbumCount);
            writer.WriteRaw(GetSpan_PermissionStatus());
            // GetFormatterWithVerify throws if the resolver has no formatter for the type, so
            // every nested member type must be resolvable before the object can be written.
            formatterResolver.GetFormatterWithVerify<global::Common.Models.AlbumPermissionStatus>().Serialize(ref writer, value.PermissionStatus, options);
            writer.WriteRaw(GetSpan_Member());
            formatterResolver.GetFormatterWithVerify<global::Common.DataModels.MemberListItem>().Serialize(ref writer, value.Member, options);
            writer.WriteRaw(GetSpan_List());
            formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<global::Common.DataModels.AlbumListItem>>().Serialize(ref writer, value.List, options);
            writer.WriteRaw(GetSpan_PreviousPage());
            // Integer and boolean members use the writer's direct overloads rather than a resolved
            // formatter.
            writer.Write(value.PreviousPage);
            writer.WriteRaw(GetSpan_NextPage());
            writer.Write(value.NextPage);
            writer.WriteRaw(GetSpan_CurrentPage());
            writer.Write(value.CurrentPage);
            writer.WriteRaw(GetSpan_PageSize());
            writer.Write(value.PageSize);
            writer.WriteRaw(GetSpan_TotalCount());
            writer.Write(value.TotalCount);
            writer.WriteRaw(GetSpan_HasPreviousPage());
            writer.Write(value.HasPreviousPage);
            writer.WriteRaw(GetSpan_HasNextPage());
            writer.Write(value.HasNextPage);
        }

        /// <summary>
        /// Returns null for a nil token. Otherwise it fills a new object from whichever known keys
        /// appear and leaves members without a key at their constructed values.
        /// </summary>
        public global::Common.DataModels.PhotoListPaginator Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            // DepthStep raises the reader's nesting depth and throws once the security options'
            // maximum depth is passed. The Depth-- before the return undoes it, so the two must
            // stay paired.
            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            // The header gives the number of key/value pairs, and each loop pass consumes exactly
            // one key and one value.
            var length = reader.ReadMapHeader();
            // The object is built before any key is read. If a key appears twice, the later value
            // overwrites the earlier one.
            var result = new global::Common.DataModels.PhotoListPaginator();

            for (int i = 0; i < length; i++)
            {
                // The key comes back as its raw UTF-8 bytes, without the string header, so its
                // Length is the byte count that the switch below dispatches on.
                var stringKey = global::MessagePack.Internal.CodeGenHelpers.ReadStringSpan(ref reader);
                switch (stringKey.Length)
                {
                    // Unknown lengths and every failed key check land here. Skip discards the
                    // entry's value so the next pass starts at a key; without it, the value would
                    // be read as the next key.
                    default:
                    FAIL:
                        reader.Skip();
                        continue;
                    case 4:
                        // GetKey packs up to eight leading bytes of the span into one integer and
                        // advances the span past them, so one call covers this whole 4-byte key.
                        if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) != 1953720652) { goto FAIL; }

                        result.List = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<global::Common.DataModels.AlbumListItem>>().Deserialize(ref reader, options);
                        continue;
                    case 6:
                        // A 6-byte key also fits in one GetKey call, so a single integer compare
                        // confirms it.
                        if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) != 125779768599885) { goto FAIL; }

                        result.Member = formatterResolver.GetFormatterWithVerify<global::Common.DataModels.MemberListItem>().Deserialize(ref reader, options);
                        continue;
                    case 8:
                        // Two 8-byte keys share this length. One GetKey call consumes all eight
                        // bytes, and its value selects the member; any other value falls to FAIL.
                        switch (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey))
                        {
                            case 7306915918611244366UL:
                                result.NextPage = reader.ReadInt32();
                                continue;
                            case 7312272751893897552UL:
                                result.PageSize = reader.ReadInt32();
                                continue;
                            default: goto FAIL;
                        }
                    case 10:
                        // Only one key is 10 bytes long, so it is compared whole against the
                        // stored encoded key with its header byte sliced off.
                        if (!global::System.MemoryExtensions.SequenceEqual<byte>(stringKey, GetSpan_TotalCount().Slice(1))) { goto FAIL; }

                        result.TotalCount = reader.ReadInt32();
                        continue;
                    case 11:
                        // An 11-byte key needs two GetKey calls. The first consumes 8 bytes and
                        // chooses between the two candidates, and the second consumes the
                        // remaining 3, which must also match.
                        switch (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey))
                        {
                            case 5797380002323526979UL:
                                // This second read sees only the last 3 bytes left after the first
                                // call. A key that matches the first 8 bytes but differs here is
                                // skipped, not stored.
                                if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) != 6645601) { goto FAIL; }

                                result.CurrentPage = reader.ReadInt32();
                                continue;
                            case 5797390996835885384UL:
                                // This uses the same tail check as the other 11-byte key, with the
                                // same constant.
                                if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) != 6645601) { goto FAIL; }

                                result.HasNextPage = reader.ReadBoolean();
                                continue;
                            default: goto FAIL;
                        }
                    case 12:
                        // The single 12-byte key is checked by full byte comparison.
                        if (!global::System.MemoryExtensions.SequenceEqual<byte>(stringKey, GetSpan_PreviousPage().Slice(1))) { goto FAIL; }

                        result.PreviousPage = reader.ReadInt32();
                        continue;
                    case 15:
                        // The single 15-byte key is checked the same way.
                        if (!global::System.MemoryExtensions.SequenceEqual<byte>(stringKey, GetSpan_HasPreviousPage().Slice(1))) { goto FAIL; }

                        result.HasPreviousPage = reader.ReadBoolean();
                        continue;
                    case 16:
                        // A 16-byte key splits into two 8-byte chunks: the first chunk selects the
                        // candidate, and the second must match the rest of that key.
                        switch (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey))
                        {
                            case 7598543892949132624UL:
                                if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) != 8319683848549133935) { goto FAIL; }

                                result.PermissionStatus = formatterResolver.GetFormatterWithVerify<global::Common.Models.AlbumPermissionStatus>().Deserialize(ref reader, options);
                                continue;
                            case 7800625334023517520UL:
                                if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) != 8389772276570879330) { goto FAIL; }

                                result.PublicAlbumCount = reader.ReadInt32();
                                continue;
                            default: goto FAIL;
                        }
                }
            }

            // Restores the depth raised by DepthStep at the start of this method.
            reader.Depth--;
            return result;
        }
    }
    /// <summary>
    /// Writes PreWriteCheckupResponse as a 3-entry map: a nested result object and two numeric
    /// members.
    /// </summary>
    public sealed class PreWriteCheckupResponseFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Common.DataModels.PreWriteCheckupResponse>
    {
        static ReadOnlySpan<byte> GetSpan_Result() => new byte[] { 166, 82, 101, 115, 117, 108, 116 };
        static ReadOnlySpan<byte> GetSpan_DontWantToCommunicateId() => new byte[] { 183, 68, 111, 110, 116, 87, 97, 110, 116, 84, 111, 67, 111, 109, 109, 117, 110, 105, 99, 97, 116, 101, 73, 100 };
        static ReadOnlySpan<byte> GetSpan_DontWantToCommunicateMessageId() => new byte[] { 190, 68, 111, 110, 116, 87, 97, 110, 116, 84, 111, 67, 111, 109, 109, 117, 110, 105, 99, 97, 116, 101, 77, 101, 115, 115, 97, 103, 101, 73, 100 };

        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Common.DataModels.PreWriteCheckupResponse value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            var formatterResolver = options.Resolver;
            // Three pairs follow, and this count must track them.
            writer.WriteMapHeader(3);
            writer.WriteRaw(GetSpan_Result());
            // The result member is written by the resolver's formatter for its own type, so its
            // layout is decided there.
            formatterResolver.GetFormatterWithVerify<global::Common.Models.PreWriteCheckupResult>().Serialize(ref writer, value.Result, options);
            writer.WriteRaw(GetSpan_DontWantToCommunicateId());
            writer.Write(value.DontWantToCommunicateId);
            writer.WriteRaw(GetSpan_DontWantToCommunicateMessageId());
            writer.Write(value.DontWantToCommunicateMessageId);
        }

        /// <summary>
        /// Follows the same read pattern as the other Deserialize methods: nil gives null, then
        /// keys are dispatched by byte length and confirmed before their values are read.
        /// </summary>
        public global::Common.DataModels.PreWriteCheckupResponse Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            var length = reader.ReadMapHeader();
            var result = new global::Common.DataModels.PreWriteCheckupResponse();

            for (int i = 0; i < length; i++)
            {
                var stringKey = global::MessagePack.Internal.CodeGenHelpers.ReadStringSpan(ref reader);
                // The three keys all have different byte lengths, so the length alone picks the
                // only candidate and the content check only confirms it.
                switch (stringKey.Length)
                {
                    default:
                    FAIL:
                        reader.Skip();
                        continue;
                    case 6:
                        // The 6-byte key is confirmed with one GetKey integer.
                        if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) != 128009175786834) { goto FAIL; }

                        result.Result = formatterResolver.GetFormatterWithVerify<global::Common.Models.PreWriteCheckupResult>().Deserialize(ref reader, options);
                        continue;
                    case 23:
                        // The 23-byte key is too long for one GetKey chunk and is compared whole
                        // against the stored key bytes.
                        if (!global::System.MemoryExtensions.SequenceEqual<byte>(stringKey, GetSpan_DontWantToCommunicateId().Slice(1))) { goto FAIL; }

                        result.DontWantToCommunicateId = reader.ReadInt32();
                        continue;
                    case 30:
                        // The 30-byte key is compared the same way.
                        if (!global::System.MemoryExtensions.SequenceEqual<byte>(stringKey, GetSpan_DontWantToCommunicateMessageId().Slice(1))) { goto FAIL; }

                        result.DontWantToCommunicateMessageId = reader.ReadInt32();
                        continue;
                }
            }

            // Pairs with the DepthStep above.
            reader.Depth--;
            return result;
        }
    }
    /// <summary>
    /// Writes QuestionGameResponse as a 12-entry map. It mixes two FromTo ranges, a list of
    /// QuestionGameUser, a list of string pairs, and plain booleans and integers.
    /// </summary>
    public sealed class QuestionGameResponseFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Common.DataModels.QuestionGameResponse>
    {
        static ReadOnlySpan<byte> GetSpan_CurrentAgeRange() => new byte[] { 175, 67, 117, 114, 114, 101, 110, 116, 65, 103, 101, 82, 97, 110, 103, 101 };
        static ReadOnlySpan<byte> GetSpan_AgeRangeLimits() => new byte[] { 174, 65, 103, 101, 82, 97, 110, 103, 101, 76, 105, 109, 105, 116, 115 };
        static ReadOnlySpan<byte> GetSpan_Users() => new byte[] { 165, 85, 115, 101, 114, 115 };
        static ReadOnlySpan<byte> GetSpan_GoingToBeMutual() => new byte[] { 175, 71, 111, 105, 110, 103, 84, 111, 66, 101, 77, 117, 116, 117, 97, 108 };
        static ReadOnlySpan<byte> GetSpan_GotDailyFreePoint() => new byte[] { 177, 71, 111, 116, 68, 97, 105, 108, 121, 70, 114, 101, 101, 80, 111, 105, 110, 116 };
        static ReadOnlySpan<byte> GetSpan_HasNewCards() => new byte[] { 171, 72, 97, 115, 78, 101, 119, 67, 97, 114, 100, 115 };
        static ReadOnlySpan<byte> GetSpan_IsInterestedInDating() => new byte[] { 180, 73, 115, 73, 110, 116, 101, 114, 101, 115, 116, 101, 100, 73, 110, 68, 97, 116, 105, 110, 103 };
        static ReadOnlySpan<byte> GetSpan_HasPhotoWithFace() => new byte[] { 176, 72, 97, 115, 80, 104, 111, 116, 111, 87, 105, 116, 104, 70, 97, 99, 101 };
        static ReadOnlySpan<byte> GetSpan_FreePointsDisabled() => new byte[] { 178, 70, 114, 101, 101, 80, 111, 105, 110, 116, 115, 68, 105, 115, 97, 98, 108, 101, 100 };
        static ReadOnlySpan<byte> GetSpan_VotesUntilFreePoint() => new byte[] { 179, 86, 111, 116, 101, 115, 85, 110, 116, 105, 108, 70, 114, 101, 101, 80, 111, 105, 110, 116 };
        static ReadOnlySpan<byte> GetSpan_GotFreePoint() => new byte[] { 172, 71, 111, 116, 70, 114, 101, 101, 80, 111, 105, 110, 116 };
        static ReadOnlySpan<byte> GetSpan_TopVotes() => new byte[] { 168, 84, 111, 112, 86, 111, 116, 101, 115 };

        /// <summary>
        /// A null value becomes nil. Otherwise all twelve members are written in the fixed order
        /// below.
        /// </summary>
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Common.DataModels.QuestionGameResponse value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            var formatterResolver = options.Resolver;
            // This must equal the twelve key/value pairs written after it.
            writer.WriteMapHeader(12);
            writer.WriteRaw(GetSpan_CurrentAgeRange());
            // Both age range members go through the same resolved FromTo formatter.
            formatterResolver.GetFormatterWithVerify<global::Common.DataModels.FromTo>().Serialize(ref writer, value.CurrentAgeRange, options);
            writer.WriteRaw(GetSpan_AgeRangeLimits());
            formatterResolver.GetFormatterWithVerify<global::Common.DataModels.FromTo>().Serialize(ref writer, value.AgeRangeLimits, options);
            writer.WriteRaw(GetSpan_Users());
            // The user list is written by the resolver's formatter for List of QuestionGameUser,
            // which handles each element and a null list.
            formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<global::Common.DataModels.QuestionGameUser>>().Serialize(ref writer, value.Users, options);
            writer.WriteRaw(GetSpan_GoingToBeMutual());
            writer.Write(value.GoingToBeMutual);
            writer.WriteRaw(GetSpan_GotDailyFreePoint());
            writer.Write(value.GotDailyFreePoint);
            writer.WriteRaw(GetSpan_HasNewCards());
            writer.Write(value.HasNewCards);
            writer.WriteRaw(GetSpan_IsInterestedInDating());
            writer.Write(value.IsInterestedInDating);
            writer.WriteRaw(GetSpan_HasPhotoWithFace());
            writer.Write(value.HasPhotoWithFace);
            writer.WriteRaw(GetSpan_FreePointsDisabled());
            writer.Write(value.FreePointsDisabled);
            writer.WriteRaw(GetSpan_VotesUntilFreePoint());
            writer.Write(value.VotesUntilFreePoint);
            writer.WriteRaw(GetSpan_GotFreePoint());
            writer.Write(value.GotFreePoint);
            writer.WriteRaw(GetSpan_TopVotes());
            // TopVotes is a list of string pairs and is also written through a resolved list
            // formatter.
            formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<global::System.Collections.Generic.KeyValuePair<string, string>>>().Serialize(ref writer, value.TopVotes, options);
        }

        /// <summary>
        /// Reads the map back in any key order. Unknown or mismatched keys are skipped, and members
        /// with no key keep their constructed values.
        /// </summary>
        public global::Common.DataModels.QuestionGameResponse Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            // Raises the nesting depth so that the nested lists and ranges read below count toward
            // the configured limit.
            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            var length = reader.ReadMapHeader();
            var result = new global::Common.DataModels.QuestionGameResponse();

            for (int i = 0; i < length; i++)
            {
                var stringKey = global::MessagePack.Internal.CodeGenHelpers.ReadStringSpan(ref reader);
                // The length cases are not in ascending order; that is harmless, because only the
                // key's byte length selects a case.
                switch (stringKey.Length)
                {
                    default:
                    FAIL:
                        reader.Skip();
                        continue;
                    case 5:
                        // The 5-byte key fits in one GetKey chunk.
                        if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) != 495840490325) { goto FAIL; }

                        result.Users = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<global::Common.DataModels.QuestionGameUser>>().Deserialize(ref reader, options);
                        continue;
                    case 8:
                        // This 8-byte key is exactly one GetKey chunk and is the only key of that
                        // length.
                        if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) != 8315180308549889876) { goto FAIL; }

                        result.TopVotes = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<global::System.Collections.Generic.KeyValuePair<string, string>>>().Deserialize(ref reader, options);
                        continue;
                    case 14:
                        // The 14-byte key is unique at its length and is compared in full.
                        if (!global::System.MemoryExtensions.SequenceEqual<byte>(stringKey, GetSpan_AgeRangeLimits().Slice(1))) { goto FAIL; }

                        result.AgeRangeLimits = formatterResolver.GetFormatterWithVerify<global::Common.DataModels.FromTo>().Deserialize(ref reader, options);
                        continue;
                    case 15:
                        // Two 15-byte keys share this length. The first GetKey consumes 8 bytes
                        // and picks the candidate, and the second consumes the remaining 7.
                        switch (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey))
                        {
                            case 4716516091754607939UL:
                                if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) != 28542696424629607) { goto FAIL; }

                                result.CurrentAgeRange = formatterResolver.GetFormatterWithVerify<global::Common.DataModels.FromTo>().Deserialize(ref reader, options);
                                continue;
                            case 4787137732128894791UL:
                                if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) != 30506454577663333) { goto FAIL; }

                                result.GoingToBeMutual = reader.ReadBoolean();
                                continue;
                            default: goto FAIL;
                        }
                    case 16:
                        // From here on, each length belongs to just one key longer than eight
                        // bytes, and each is compared whole against its stored span.
                        if (!global::System.MemoryExtensions.SequenceEqual<byte>(stringKey, GetSpan_HasPhotoWithFace().Slice(1))) { goto FAIL; }

                        result.HasPhotoWithFace = reader.ReadBoolean();
                        continue;
                    case 17:
                        if (!global::System.MemoryExtensions.SequenceEqual<byte>(stringKey, GetSpan_GotDailyFreePoint().Slice(1))) { goto FAIL; }

                        result.GotDailyFreePoint = reader.ReadBoolean();
                        continue;
                    case 18:
                        if (!global::System.MemoryExtensions.SequenceEqual<byte>(stringKey, GetSpan_FreePointsDisabled().Slice(1))) { goto FAIL; }

                        result.FreePointsDisabled = reader.ReadBoolean();
                        continue;
                    case 19:
                        if (!global::System.MemoryExtensions.SequenceEqual<byte>(stringKey, GetSpan_VotesUntilFreePoint().Slice(1))) { goto FAIL; }

                        result.VotesUntilFreePoint = reader.ReadInt32();
                        continue;
                    case 20:
                        if (!global::System.MemoryExtensions.SequenceEqual<byte>(stringKey, GetSpan_IsInterestedInDating().Slice(1))) { goto FAIL; }

                        result.IsInterestedInDating = reader.ReadBoolean();
                        continue;
                    // An 11-byte key here is compared as a whole span, unlike in the paginator,
                    // because only one key of this length exists in this type.
                    case 11:
                        if (!global::System.MemoryExtensions.SequenceEqual<byte>(stringKey, GetSpan_HasNewCards().Slice(1))) { goto FAIL; }

                        result.HasNewCards = reader.ReadBoolean();
                        continue;
                    case 12:
                        if (!global::System.MemoryExtensions.SequenceEqual<byte>(stringKey, GetSpan_GotFreePoint().Slice(1))) { goto FAIL; }

                        result.GotFreePoint = reader.ReadBoolean();
                        continue;
                }
            }

            // Undoes the DepthStep made before reading any members.
            reader.Depth--;
            return result;
        }
    }
    /// <summary>
    /// Writes QuestionGameUser as an 8-entry map. The Photo, Name and City members use the
    /// resolver's string formatter, and Photos uses a list formatter.
    /// </summary>
    public sealed class QuestionGameUserFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Common.DataModels.QuestionGameUser>
    {
        static ReadOnlySpan<byte> GetSpan_Id() => new byte[] { 162, 73, 100 };
        static ReadOnlySpan<byte> GetSpan_Photo() => new byte[] { 165, 80, 104, 111, 116, 111 };
        static ReadOnlySpan<byte> GetSpan_Name() => new byte[] { 164, 78, 97, 109, 101 };
        static ReadOnlySpan<byte> GetSpan_Age() => new byte[] { 163, 65, 103, 101 };
        static ReadOnlySpan<byte> GetSpan_City() => new byte[] { 164, 67, 105, 116, 121 };
        static ReadOnlySpan<byte> GetSpan_Distance() => new byte[] { 168, 68, 105, 115, 116, 97, 110, 99, 101 };
        static ReadOnlySpan<byte> GetSpan_Photos() => new byte[] { 166, 80, 104, 111, 116, 111, 115 };
        static ReadOnlySpan<byte> GetSpan_PhotoVerified() => new byte[] { 173, 80, 104, 111, 116, 111, 86, 101, 114, 105, 102, 105, 101, 100 };

        /// <summary>
        /// A null user becomes nil. Otherwise all eight members are written, even when their values
        /// are null or zero.
        /// </summary>
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Common.DataModels.QuestionGameUser value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            var formatterResolver = options.Resolver;
            // Eight pairs follow, and this count must stay equal to them.
            writer.WriteMapHeader(8);
            writer.WriteRaw(GetSpan_Id());
            writer.Write(value.Id);
            writer.WriteRaw(GetSpan_Photo());
            // Strings go through the resolved string formatter rather than a direct writer call.
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Photo, options);
            writer.WriteRaw(GetSpan_Name());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Name, options);
            writer.WriteRaw(GetSpan_Age());
            writer.Write(value.Age);
            writer.WriteRaw(GetSpan_City());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.City, options);
            writer.WriteRaw(GetSpan_Distance());
            writer.Write(value.Distance);
            writer.WriteRaw(GetSpan_Photos());
            formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<global::Common.DataModels.AlbumListItem>>().Serialize(ref writer, value.Photos, options);
            writer.WriteRaw(GetSpan_PhotoVerified());
            writer.Write(value.PhotoVerified);
        }

        /// <summary>
        /// Builds a user from any subset of the eight keys in any order.
        /// </summary>
        public global::Common.DataModels.QuestionGameUser Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            // Raises the depth before the nested Photos list is read, so deep input is still
            // bounded.
            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            var length = reader.ReadMapHeader();
            var result = new global::Common.DataModels.QuestionGameUser();

            for (int i = 0; i < length; i++)
            {
                var stringKey = global::MessagePack.Internal.CodeGenHelpers.ReadStringSpan(ref reader);
                switch (stringKey.Length)
                {
                    default:
                    FAIL:
                        reader.Skip();
                        continue;
                    // The 2-byte key is one GetKey chunk, and its value is read as a 64-bit
                    // integer.
                    case 2:
                        if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) != 25673) { goto FAIL; }

                        result.Id = reader.ReadInt64();
                        continue;
                    case 4:
                        // Name and City are both 4 bytes long, so one GetKey value tells them
                        // apart. Any other 4-byte key is skipped.
                        switch (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey))
                        {
                            case 1701667150UL:
                                result.Name = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                                continue;
                            case 2037672259UL:
                                result.City = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                                continue;
                            default: goto FAIL;
                        }
                    // The 13-byte key is unique at its length and is compared in full.
                    case 13:
                        if (!global::System.MemoryExtensions.SequenceEqual<byte>(stringKey, GetSpan_PhotoVerified().Slice(1))) { goto FAIL; }

                        result.PhotoVerified = reader.ReadBoolean();
                        continue;
                    // Photo and Photos differ only in byte length (5 versus 6), so the length
                    // switch separates them before any content check.
                    case 5:
                        if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) != 478694828112) { goto FAIL; }

                        result.Photo = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                        continue;
                    case 6:
                        if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) != 126922532022352) { goto FAIL; }

                        result.Photos = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<global::Common.DataModels.AlbumListItem>>().Deserialize(ref reader, options);
                        continue;
                    // The 3-byte key is confirmed with one GetKey integer.
                    case 3:
                        if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) != 6645569) { goto FAIL; }

                        result.Age = reader.ReadInt32();
                        continue;
                    // The 8-byte key exactly fills one GetKey chunk.
                    case 8:
                        if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) != 7305804385369680196) { goto FAIL; }

                        result.Distance = reader.ReadInt32();
                        continue;
                }
            }

            // Pairs with the DepthStep at the top of this method.
            reader.Depth--;
            return result;
        }
    }
}
