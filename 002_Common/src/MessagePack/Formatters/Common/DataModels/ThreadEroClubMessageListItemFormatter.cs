/*
 * Converts ThreadEroClubMessageListItem objects to and from MessagePack maps whose keys are
 * property-name strings. Serialize writes a nil token for a null object; otherwise it writes a
 * 32-entry map, emitting each key from a prebuilt byte span with WriteRaw. Each value goes out
 * through a direct writer call for numbers and flags, or through a formatter taken from
 * options.Resolver for strings, nullable, nested and other types. Deserialize reads the map header
 * and, for each entry, picks a branch first by the key's byte length and then by its bytes, then
 * assigns the matching property on a new instance. Unknown keys have their values skipped, entry
 * order does not matter, and absent keys leave the constructor's values in place.
 */
using System;
using System.Buffers;
using MessagePack;

namespace MessagePack.Formatters.Common.DataModels
{
    /// <summary>
    /// Keeps no fields, so Serialize and Deserialize depend only on their arguments, and
    /// Deserialize reads back exactly the keys that Serialize writes.
    /// </summary>
    public sealed class ThreadEroClubMessageListItemFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Common.DataModels.ThreadEroClubMessageListItem>
    {
        
        /// <summary>
        /// Each array is a complete MessagePack string token for one map key: a string header byte
        /// followed by the key's bytes. Serialize copies it verbatim with WriteRaw, and Deserialize
        /// compares against it with the header sliced off. Renaming a key means changing the bytes,
        /// the header and the matching length case and key constants in Deserialize together.
        /// </summary>
        private static global::System.ReadOnlySpan<byte> GetSpan_Url() { return new byte[]{163, 85, 114, 108}; }
        
        private static global::System.ReadOnlySpan<byte> GetSpan_Title() { return new byte[]{165, 84, 105, 116, 108, 101}; }
        
        private static global::System.ReadOnlySpan<byte> GetSpan_Photo() { return new byte[]{165, 80, 104, 111, 116, 111}; }
        
        private static global::System.ReadOnlySpan<byte> GetSpan_User() { return new byte[]{164, 85, 115, 101, 114}; }
        
        private static global::System.ReadOnlySpan<byte> GetSpan_OtherUser() { return new byte[]{169, 79, 116, 104, 101, 114, 85, 115, 101, 114}; }
        
        private static global::System.ReadOnlySpan<byte> GetSpan_Id() { return new byte[]{162, 73, 100}; }
        
        private static global::System.ReadOnlySpan<byte> GetSpan_Status() { return new byte[]{166, 83, 116, 97, 116, 117, 115}; }
        
        private static global::System.ReadOnlySpan<byte> GetSpan_AdId() { return new byte[]{164, 65, 100, 73, 100}; }
        
        private static global::System.ReadOnlySpan<byte> GetSpan_ThreadId() { return new byte[]{168, 84, 104, 114, 101, 97, 100, 73, 100}; }
        
        private static global::System.ReadOnlySpan<byte> GetSpan_Message() { return new byte[]{167, 77, 101, 115, 115, 97, 103, 101}; }
        
        private static global::System.ReadOnlySpan<byte> GetSpan_Date() { return new byte[]{164, 68, 97, 116, 101}; }
        
        private static global::System.ReadOnlySpan<byte> GetSpan_DateTime() { return new byte[]{168, 68, 97, 116, 101, 84, 105, 109, 101}; }
        
        private static global::System.ReadOnlySpan<byte> GetSpan_AttachmentType() { return new byte[]{174, 65, 116, 116, 97, 99, 104, 109, 101, 110, 116, 84, 121, 112, 101}; }
        
        private static global::System.ReadOnlySpan<byte> GetSpan_Attachment() { return new byte[]{170, 65, 116, 116, 97, 99, 104, 109, 101, 110, 116}; }
        
        private static global::System.ReadOnlySpan<byte> GetSpan_IsLiked() { return new byte[]{167, 73, 115, 76, 105, 107, 101, 100}; }
        
        private static global::System.ReadOnlySpan<byte> GetSpan_IsNew() { return new byte[]{165, 73, 115, 78, 101, 119}; }
        
        private static global::System.ReadOnlySpan<byte> GetSpan_IsNewReceiver() { return new byte[]{173, 73, 115, 78, 101, 119, 82, 101, 99, 101, 105, 118, 101, 114}; }
        
        private static global::System.ReadOnlySpan<byte> GetSpan_IsAnswered() { return new byte[]{170, 73, 115, 65, 110, 115, 119, 101, 114, 101, 100}; }
        
        private static global::System.ReadOnlySpan<byte> GetSpan_IsSuper() { return new byte[]{167, 73, 115, 83, 117, 112, 101, 114}; }
        
        private static global::System.ReadOnlySpan<byte> GetSpan_IsLastMessageOfTheDay() { return new byte[]{181, 73, 115, 76, 97, 115, 116, 77, 101, 115, 115, 97, 103, 101, 79, 102, 84, 104, 101, 68, 97, 121}; }
        
        private static global::System.ReadOnlySpan<byte> GetSpan_IsLastMessageOfTheThread() { return new byte[]{184, 73, 115, 76, 97, 115, 116, 77, 101, 115, 115, 97, 103, 101, 79, 102, 84, 104, 101, 84, 104, 114, 101, 97, 100}; }
        
        private static global::System.ReadOnlySpan<byte> GetSpan_IsSystemMessage() { return new byte[]{175, 73, 115, 83, 121, 115, 116, 101, 109, 77, 101, 115, 115, 97, 103, 101}; }
        
        private static global::System.ReadOnlySpan<byte> GetSpan_IsFirstMessageOfTheDay() { return new byte[]{182, 73, 115, 70, 105, 114, 115, 116, 77, 101, 115, 115, 97, 103, 101, 79, 102, 84, 104, 101, 68, 97, 121}; }
        
        private static global::System.ReadOnlySpan<byte> GetSpan_IsFirstMessage() { return new byte[]{174, 73, 115, 70, 105, 114, 115, 116, 77, 101, 115, 115, 97, 103, 101}; }
        
        private static global::System.ReadOnlySpan<byte> GetSpan_Video() { return new byte[]{165, 86, 105, 100, 101, 111}; }
        
        private static global::System.ReadOnlySpan<byte> GetSpan_QuotedMessage() { return new byte[]{173, 81, 117, 111, 116, 101, 100, 77, 101, 115, 115, 97, 103, 101}; }
        
        private static global::System.ReadOnlySpan<byte> GetSpan_IsNegative() { return new byte[]{170, 73, 115, 78, 101, 103, 97, 116, 105, 118, 101}; }
        
        private static global::System.ReadOnlySpan<byte> GetSpan_IsAnsweredAtLeastOnce() { return new byte[]{181, 73, 115, 65, 110, 115, 119, 101, 114, 101, 100, 65, 116, 76, 101, 97, 115, 116, 79, 110, 99, 101}; }
        
        private static global::System.ReadOnlySpan<byte> GetSpan_IsLastReceiverMessage() { return new byte[]{181, 73, 115, 76, 97, 115, 116, 82, 101, 99, 101, 105, 118, 101, 114, 77, 101, 115, 115, 97, 103, 101}; }
        
        private static global::System.ReadOnlySpan<byte> GetSpan_IsLastReceiverReadMessage() { return new byte[]{185, 73, 115, 76, 97, 115, 116, 82, 101, 99, 101, 105, 118, 101, 114, 82, 101, 97, 100, 77, 101, 115, 115, 97, 103, 101}; }
        
        private static global::System.ReadOnlySpan<byte> GetSpan_IsReceiverAnsweredAtLeastOnce() { return new byte[]{189, 73, 115, 82, 101, 99, 101, 105, 118, 101, 114, 65, 110, 115, 119, 101, 114, 101, 100, 65, 116, 76, 101, 97, 115, 116, 79, 110, 99, 101}; }
        
        private static global::System.ReadOnlySpan<byte> GetSpan_IsLastSenderReadMessage() { return new byte[]{183, 73, 115, 76, 97, 115, 116, 83, 101, 110, 100, 101, 114, 82, 101, 97, 100, 77, 101, 115, 115, 97, 103, 101}; }
        

        public void Serialize(ref MessagePackWriter writer, global::Common.DataModels.ThreadEroClubMessageListItem value, global::MessagePack.MessagePackSerializerOptions options)
        {
            // A null object is written as a single nil token instead of a map; TryReadNil in
            // Deserialize turns that token back into null.
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            // GetFormatterWithVerify looks up the formatter for each non-primitive type in this
            // resolver and throws if the resolver cannot supply one, so every type used below must
            // be resolvable under the options passed in.
            var formatterResolver = options.Resolver;
            // The 32 must equal the number of key/value pairs written below. Adding or removing a
            // property without updating it produces a map whose header disagrees with its
            // contents, and a reader would then misplace every following token.
            writer.WriteMapHeader(32);
            
            // Each key is followed at once by its value. Dropping either half would shift every
            // later pair, because MessagePack maps are plain alternating key and value tokens.
            writer.WriteRaw(GetSpan_Url());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Url, options);
            writer.WriteRaw(GetSpan_Title());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Title, options);
            writer.WriteRaw(GetSpan_Photo());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Photo, options);
            writer.WriteRaw(GetSpan_User());
            // Nested objects are written through their own formatters, which embed a complete
            // value (for example a nested map or nil) as the value of this entry.
            formatterResolver.GetFormatterWithVerify<global::Common.DataModels.MemberListItem>().Serialize(ref writer, value.User, options);
            writer.WriteRaw(GetSpan_OtherUser());
            formatterResolver.GetFormatterWithVerify<global::Common.DataModels.MemberListItem>().Serialize(ref writer, value.OtherUser, options);
            writer.WriteRaw(GetSpan_Id());
            // Id and ThreadId go straight to writer.Write, which picks the shortest MessagePack
            // integer encoding for the number; Deserialize reads them back with ReadInt64, which
            // accepts any of those encodings.
            writer.Write(value.Id);
            writer.WriteRaw(GetSpan_Status());
            formatterResolver.GetFormatterWithVerify<global::Common.Models.MessageStatus>().Serialize(ref writer, value.Status, options);
            writer.WriteRaw(GetSpan_AdId());
            // AdId is nullable, so an empty value is written as nil and comes back as null.
            formatterResolver.GetFormatterWithVerify<long?>().Serialize(ref writer, value.AdId, options);
            writer.WriteRaw(GetSpan_ThreadId());
            writer.Write(value.ThreadId);
            writer.WriteRaw(GetSpan_Message());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Message, options);
            writer.WriteRaw(GetSpan_Date());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Date, options);
            writer.WriteRaw(GetSpan_DateTime());
            formatterResolver.GetFormatterWithVerify<global::System.DateTime>().Serialize(ref writer, value.DateTime, options);
            writer.WriteRaw(GetSpan_AttachmentType());
            // AttachmentType is written as a plain integer, and Deserialize reads it with
            // ReadInt32.
            writer.Write(value.AttachmentType);
            writer.WriteRaw(GetSpan_Attachment());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Attachment, options);
            writer.WriteRaw(GetSpan_IsLiked());
            // The flags from here on are written directly as MessagePack true/false tokens and
            // read back with ReadBoolean.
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
            // Video is a nullable Guid: nil when empty, otherwise whatever form the resolver's
            // Guid formatter uses.
            formatterResolver.GetFormatterWithVerify<global::System.Guid?>().Serialize(ref writer, value.Video, options);
            writer.WriteRaw(GetSpan_QuotedMessage());
            // QuotedMessage nests a ThreadListItem, so its formatter adds another level of depth
            // when reading, which Deserialize's depth step bounds.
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

        public global::Common.DataModels.ThreadEroClubMessageListItem Deserialize(ref MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            // A nil token means a null object; the method returns before DepthStep, so the depth
            // needs no undoing.
            if (reader.TryReadNil())
            {
                return null;
            }

            // DepthStep raises reader.Depth and throws once the limit in options.Security is
            // exceeded. This bounds how deeply nested formatters, such as the one for
            // QuotedMessage, can recurse; the decrement at the end undoes it.
            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            // The entry count drives the loop. A zero-entry map yields an object with only
            // constructor values. A key that appears twice is assigned twice, so the later value
            // wins.
            var length = reader.ReadMapHeader();
            // Needs a parameterless constructor; any property whose key is absent from the input
            // keeps the value that constructor gives it.
            var ____result = new global::Common.DataModels.ThreadEroClubMessageListItem();

            for (int i = 0; i < length; i++)
            {
                // The span holds the key's bytes without the string header, so its Length is the
                // key's byte length, which the switch uses as a cheap first filter.
                var stringKey = global::MessagePack.Internal.CodeGenHelpers.ReadStringSpan(ref reader);
                switch (stringKey.Length)
                {
                    // Shared target for any key that matches no property. Skip consumes the
                    // entry's value, however deeply nested, so the next pass starts at the next
                    // key; without it the value would be read as a key.
                    default:
                    FAIL:
                        reader.Skip();
                        continue;
                        
                        case 2:
                        // For keys of at most 8 bytes, GetKey packs the whole key into one number,
                        // so a single comparison checks every byte; any other 2-byte key goes to
                        // FAIL.
                        if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) != 25673uL) { goto FAIL;}
                        ____result.Id = reader.ReadInt64();
                        continue;
                        
                        case 3:
                        if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) != 7107157uL) { goto FAIL;}
                        ____result.Url = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                        continue;
                        
                        case 4:
                        // The 4-byte keys differ in their bytes, so the packed number alone picks
                        // among the three properties; any other 4-byte key goes to FAIL.
                        switch (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey))
                        {
                            case 1682531393uL: 
                            ____result.AdId = formatterResolver.GetFormatterWithVerify<long?>().Deserialize(ref reader, options);
                            continue;

                            case 1702125892uL: 
                            ____result.Date = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                            continue;

                            case 1919251285uL: 
                            ____result.User = formatterResolver.GetFormatterWithVerify<global::Common.DataModels.MemberListItem>().Deserialize(ref reader, options);
                            continue;

                            default: 
                            goto FAIL;
                        }

                        case 5:
                        // Same single-number dispatch as the 4-byte case, here among four 5-byte
                        // keys.
                        switch (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey))
                        {
                            case 435611265364uL: 
                            ____result.Title = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                            continue;

                            case 478442449238uL: 
                            ____result.Video = formatterResolver.GetFormatterWithVerify<global::System.Guid?>().Deserialize(ref reader, options);
                            continue;

                            case 478694828112uL: 
                            ____result.Photo = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                            continue;

                            case 512800748361uL: 
                            ____result.IsNew = reader.ReadBoolean();
                            continue;

                            default: 
                            goto FAIL;
                        }

                        case 6:
                        // Only one key has 6 bytes, so one comparison decides; the value goes
                        // through the resolver's MessageStatus formatter.
                        if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) != 126948300911699uL) { goto FAIL;}
                        ____result.Status = formatterResolver.GetFormatterWithVerify<global::Common.Models.MessageStatus>().Deserialize(ref reader, options);
                        continue;
                        
                        case 7:
                        // Same single-number dispatch as the 4-byte case, here among three 7-byte
                        // keys.
                        switch (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey))
                        {
                            case 28259009673589577uL: 
                            ____result.IsLiked = reader.ReadBoolean();
                            continue;

                            case 28542640894207309uL: 
                            ____result.Message = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                            continue;

                            case 32199681024160585uL: 
                            ____result.IsSuper = reader.ReadBoolean();
                            continue;

                            default: 
                            goto FAIL;
                        }

                        case 8:
                        // Eight bytes is the most one packed number covers, so these two keys are
                        // still matched in full by the number alone.
                        switch (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey))
                        {
                            case 7226417446569273428uL: 
                            ____result.ThreadId = reader.ReadInt64();
                            continue;

                            case 7308613581492478276uL: 
                            ____result.DateTime = formatterResolver.GetFormatterWithVerify<global::System.DateTime>().Deserialize(ref reader, options);
                            continue;

                            default: 
                            goto FAIL;
                        }

                        case 9:
                        // The only 9-byte key is compared byte by byte with SequenceEqual against
                        // its span minus the header byte (Slice(1)), instead of through packed
                        // numbers.
                        if (!global::System.MemoryExtensions.SequenceEqual<byte>(stringKey, GetSpan_OtherUser().Slice(1))) { goto FAIL;}
                        ____result.OtherUser = formatterResolver.GetFormatterWithVerify<global::Common.DataModels.MemberListItem>().Deserialize(ref reader, options);
                        continue;
                        
                        case 10:
                        // GetKey takes stringKey by ref and shortens it past the bytes it packed.
                        // For a 10-byte key, the outer switch matches the first 8 bytes and the
                        // inner call checks the remaining 2, so both parts must match before a
                        // property is set.
                        switch (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey))
                        {
                            case 7308612546338255937uL: 
                            if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) != 29806uL) { goto FAIL;}
                            ____result.Attachment = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                            continue;

                            case 7598805567990035273uL: 
                            if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) != 25974uL) { goto FAIL;}
                            ____result.IsNegative = reader.ReadBoolean();
                            continue;

                            case 8243126030626288457uL: 
                            if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) != 25701uL) { goto FAIL;}
                            ____result.IsAnswered = reader.ReadBoolean();
                            continue;

                            default: 
                            goto FAIL;
                        }

                        case 13:
                        // Same two-step check for 13-byte keys: 8 bytes in the outer switch, then
                        // the remaining 5 in the inner comparison.
                        switch (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey))
                        {
                            case 7162221455156867913uL: 
                            if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) != 491328530789uL) { goto FAIL;}
                            ____result.IsNewReceiver = reader.ReadBoolean();
                            continue;

                            case 7299600957945378129uL: 
                            if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) != 435526136691uL) { goto FAIL;}
                            ____result.QuotedMessage = formatterResolver.GetFormatterWithVerify<global::Common.DataModels.ThreadListItem>().Deserialize(ref reader, options);
                            continue;

                            default: 
                            goto FAIL;
                        }

                        case 14:
                        // Same two-step check for 14-byte keys: 8 bytes, then the remaining 6.
                        switch (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey))
                        {
                            case 5581212773448577865uL: 
                            if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) != 111494690992997uL) { goto FAIL;}
                            ____result.IsFirstMessage = reader.ReadBoolean();
                            continue;

                            // This leading-8-byte number also appears under length 10; the length
                            // switch keeps the two keys apart, so the same number can safely
                            // appear in several length cases.
                            case 7308612546338255937uL: 
                            if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) != 111533746320494uL) { goto FAIL;}
                            ____result.AttachmentType = reader.ReadInt32();
                            continue;

                            default: 
                            goto FAIL;
                        }

                        case 15:
                        // Single 15-byte key, compared in full against its span minus the header
                        // byte.
                        if (!global::System.MemoryExtensions.SequenceEqual<byte>(stringKey, GetSpan_IsSystemMessage().Slice(1))) { goto FAIL;}
                        ____result.IsSystemMessage = reader.ReadBoolean();
                        continue;
                        
                        case 21:
                        // After GetKey matches the first 8 bytes, the remaining 13 are compared
                        // with the key span sliced at 9, which skips the header byte plus the 8
                        // bytes already matched. For example, a 22-byte span minus 9 leaves 13
                        // bytes, equal to the 21 − 8 still in stringKey.
                        switch (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey))
                        {
                            case 7299618609939903305uL: 
                            if (!global::System.MemoryExtensions.SequenceEqual<byte>(stringKey, GetSpan_IsLastMessageOfTheDay().Slice(9))) { goto FAIL;}
                            ____result.IsLastMessageOfTheDay = reader.ReadBoolean();
                            continue;

                            case 7301025984823456585uL: 
                            if (!global::System.MemoryExtensions.SequenceEqual<byte>(stringKey, GetSpan_IsLastReceiverMessage().Slice(9))) { goto FAIL;}
                            ____result.IsLastReceiverMessage = reader.ReadBoolean();
                            continue;

                            // This leading number also appears for a 10-byte key; the shared first
                            // 8 bytes are separated by length, and the tail comparison then
                            // settles the match.
                            case 8243126030626288457uL: 
                            if (!global::System.MemoryExtensions.SequenceEqual<byte>(stringKey, GetSpan_IsAnsweredAtLeastOnce().Slice(9))) { goto FAIL;}
                            ____result.IsAnsweredAtLeastOnce = reader.ReadBoolean();
                            continue;

                            default: 
                            goto FAIL;
                        }

                        case 22:
                        // The 22-, 23-, 24-, 25- and 29-byte lengths each have one key, so each is
                        // compared whole against its span minus the header byte.
                        if (!global::System.MemoryExtensions.SequenceEqual<byte>(stringKey, GetSpan_IsFirstMessageOfTheDay().Slice(1))) { goto FAIL;}
                        ____result.IsFirstMessageOfTheDay = reader.ReadBoolean();
                        continue;
                        
                        case 23:
                        if (!global::System.MemoryExtensions.SequenceEqual<byte>(stringKey, GetSpan_IsLastSenderReadMessage().Slice(1))) { goto FAIL;}
                        ____result.IsLastSenderReadMessage = reader.ReadBoolean();
                        continue;
                        
                        case 24:
                        if (!global::System.MemoryExtensions.SequenceEqual<byte>(stringKey, GetSpan_IsLastMessageOfTheThread().Slice(1))) { goto FAIL;}
                        ____result.IsLastMessageOfTheThread = reader.ReadBoolean();
                        continue;
                        
                        case 25:
                        if (!global::System.MemoryExtensions.SequenceEqual<byte>(stringKey, GetSpan_IsLastReceiverReadMessage().Slice(1))) { goto FAIL;}
                        ____result.IsLastReceiverReadMessage = reader.ReadBoolean();
                        continue;
                        
                        case 29:
                        if (!global::System.MemoryExtensions.SequenceEqual<byte>(stringKey, GetSpan_IsReceiverAnsweredAtLeastOnce().Slice(1))) { goto FAIL;}
                        ____result.IsReceiverAnsweredAtLeastOnce = reader.ReadBoolean();
                        continue;
                        
                }
            }

            // Balances the DepthStep above, so values the caller reads after this object are
            // checked against the original depth.
            reader.Depth--;
            return ____result;
        }
    }
}
