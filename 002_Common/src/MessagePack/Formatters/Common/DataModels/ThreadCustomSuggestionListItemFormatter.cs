/*
 * Converts ThreadCustomSuggestionListItem objects to and from MessagePack maps keyed by
 * property-name strings. Serialize writes a 34-entry map. It emits each key as a precomputed raw
 * byte span, then the value. Long, int and bool fields are written directly; strings, nullable
 * values, dates and nested types go through formatters taken from options.Resolver. Deserialize
 * reads the map header and, for each entry, picks the target property from the key's byte length
 * and then from 8-byte chunks packed by AutomataKeyGen.GetKey or a byte comparison against the
 * same spans. Unknown keys are skipped.
 */
using System;
using System.Buffers;
using MessagePack;

namespace MessagePack.Formatters.Common.DataModels
{
    /// <summary>
    /// The formatter holds no fields, so each call depends only on its arguments and the resolver
    /// carried in the options.
    /// </summary>
    public sealed class ThreadCustomSuggestionListItemFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Common.DataModels.ThreadCustomSuggestionListItem>
    {
        /// <summary>
        /// Each GetSpan_ method returns a new array, viewed as a span, that holds one key already
        /// in encoded form with its header byte first, so Serialize can copy it with WriteRaw
        /// instead of encoding the name each time. Deserialize reuses these spans for byte
        /// comparisons, slicing off the leading bytes it has already consumed. Renaming a property
        /// means changing its span and the matching constants in Deserialize together.
        /// </summary>
        static global::System.ReadOnlySpan<byte> GetSpan_Photo() { return new byte[] { 165, 80, 104, 111, 116, 111, }; }
        static global::System.ReadOnlySpan<byte> GetSpan_Name() { return new byte[] { 164, 78, 97, 109, 101, }; }
        static global::System.ReadOnlySpan<byte> GetSpan_Badge() { return new byte[] { 165, 66, 97, 100, 103, 101, }; }
        static global::System.ReadOnlySpan<byte> GetSpan_BadgeCss() { return new byte[] { 168, 66, 97, 100, 103, 101, 67, 115, 115, }; }
        static global::System.ReadOnlySpan<byte> GetSpan_Action() { return new byte[] { 166, 65, 99, 116, 105, 111, 110, }; }
        static global::System.ReadOnlySpan<byte> GetSpan_User() { return new byte[] { 164, 85, 115, 101, 114, }; }
        static global::System.ReadOnlySpan<byte> GetSpan_OtherUser() { return new byte[] { 169, 79, 116, 104, 101, 114, 85, 115, 101, 114, }; }
        static global::System.ReadOnlySpan<byte> GetSpan_Id() { return new byte[] { 162, 73, 100, }; }
        static global::System.ReadOnlySpan<byte> GetSpan_Status() { return new byte[] { 166, 83, 116, 97, 116, 117, 115, }; }
        static global::System.ReadOnlySpan<byte> GetSpan_AdId() { return new byte[] { 164, 65, 100, 73, 100, }; }
        static global::System.ReadOnlySpan<byte> GetSpan_ThreadId() { return new byte[] { 168, 84, 104, 114, 101, 97, 100, 73, 100, }; }
        static global::System.ReadOnlySpan<byte> GetSpan_Message() { return new byte[] { 167, 77, 101, 115, 115, 97, 103, 101, }; }
        static global::System.ReadOnlySpan<byte> GetSpan_Date() { return new byte[] { 164, 68, 97, 116, 101, }; }
        static global::System.ReadOnlySpan<byte> GetSpan_DateTime() { return new byte[] { 168, 68, 97, 116, 101, 84, 105, 109, 101, }; }
        static global::System.ReadOnlySpan<byte> GetSpan_AttachmentType() { return new byte[] { 174, 65, 116, 116, 97, 99, 104, 109, 101, 110, 116, 84, 121, 112, 101, }; }
        static global::System.ReadOnlySpan<byte> GetSpan_Attachment() { return new byte[] { 170, 65, 116, 116, 97, 99, 104, 109, 101, 110, 116, }; }
        static global::System.ReadOnlySpan<byte> GetSpan_IsLiked() { return new byte[] { 167, 73, 115, 76, 105, 107, 101, 100, }; }
        static global::System.ReadOnlySpan<byte> GetSpan_IsNew() { return new byte[] { 165, 73, 115, 78, 101, 119, }; }
        static global::System.ReadOnlySpan<byte> GetSpan_IsNewReceiver() { return new byte[] { 173, 73, 115, 78, 101, 119, 82, 101, 99, 101, 105, 118, 101, 114, }; }
        static global::System.ReadOnlySpan<byte> GetSpan_IsAnswered() { return new byte[] { 170, 73, 115, 65, 110, 115, 119, 101, 114, 101, 100, }; }
        static global::System.ReadOnlySpan<byte> GetSpan_IsSuper() { return new byte[] { 167, 73, 115, 83, 117, 112, 101, 114, }; }
        static global::System.ReadOnlySpan<byte> GetSpan_IsLastMessageOfTheDay() { return new byte[] { 181, 73, 115, 76, 97, 115, 116, 77, 101, 115, 115, 97, 103, 101, 79, 102, 84, 104, 101, 68, 97, 121, }; }
        static global::System.ReadOnlySpan<byte> GetSpan_IsLastMessageOfTheThread() { return new byte[] { 184, 73, 115, 76, 97, 115, 116, 77, 101, 115, 115, 97, 103, 101, 79, 102, 84, 104, 101, 84, 104, 114, 101, 97, 100, }; }
        static global::System.ReadOnlySpan<byte> GetSpan_IsSystemMessage() { return new byte[] { 175, 73, 115, 83, 121, 115, 116, 101, 109, 77, 101, 115, 115, 97, 103, 101, }; }
        static global::System.ReadOnlySpan<byte> GetSpan_IsFirstMessageOfTheDay() { return new byte[] { 182, 73, 115, 70, 105, 114, 115, 116, 77, 101, 115, 115, 97, 103, 101, 79, 102, 84, 104, 101, 68, 97, 121, }; }
        static global::System.ReadOnlySpan<byte> GetSpan_IsFirstMessage() { return new byte[] { 174, 73, 115, 70, 105, 114, 115, 116, 77, 101, 115, 115, 97, 103, 101, }; }
        static global::System.ReadOnlySpan<byte> GetSpan_Video() { return new byte[] { 165, 86, 105, 100, 101, 111, }; }
        static global::System.ReadOnlySpan<byte> GetSpan_QuotedMessage() { return new byte[] { 173, 81, 117, 111, 116, 101, 100, 77, 101, 115, 115, 97, 103, 101, }; }
        static global::System.ReadOnlySpan<byte> GetSpan_IsNegative() { return new byte[] { 170, 73, 115, 78, 101, 103, 97, 116, 105, 118, 101, }; }
        static global::System.ReadOnlySpan<byte> GetSpan_IsAnsweredAtLeastOnce() { return new byte[] { 181, 73, 115, 65, 110, 115, 119, 101, 114, 101, 100, 65, 116, 76, 101, 97, 115, 116, 79, 110, 99, 101, }; }
        static global::System.ReadOnlySpan<byte> GetSpan_IsLastReceiverMessage() { return new byte[] { 181, 73, 115, 76, 97, 115, 116, 82, 101, 99, 101, 105, 118, 101, 114, 77, 101, 115, 115, 97, 103, 101, }; }
        static global::System.ReadOnlySpan<byte> GetSpan_IsLastReceiverReadMessage() { return new byte[] { 185, 73, 115, 76, 97, 115, 116, 82, 101, 99, 101, 105, 118, 101, 114, 82, 101, 97, 100, 77, 101, 115, 115, 97, 103, 101, }; }
        static global::System.ReadOnlySpan<byte> GetSpan_IsReceiverAnsweredAtLeastOnce() { return new byte[] { 189, 73, 115, 82, 101, 99, 101, 105, 118, 101, 114, 65, 110, 115, 119, 101, 114, 101, 100, 65, 116, 76, 101, 97, 115, 116, 79, 110, 99, 101, }; }
        static global::System.ReadOnlySpan<byte> GetSpan_IsLastSenderReadMessage() { return new byte[] { 183, 73, 115, 76, 97, 115, 116, 83, 101, 110, 100, 101, 114, 82, 101, 97, 100, 77, 101, 115, 115, 97, 103, 101, }; }

        /// <summary>
        /// Writes nil for a null item; otherwise writes a map in a fixed order. The order does not
        /// matter to Deserialize, which dispatches on each key, but every WriteRaw must be followed
        /// by exactly one value, or readers pair keys with the wrong values.
        /// </summary>
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Common.DataModels.ThreadCustomSuggestionListItem value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null) { writer.WriteNil(); return; }

            // The resolver is read once and used for every non-primitive value;
            // GetFormatterWithVerify throws if the resolver has no formatter for the requested
            // type.
            var formatterResolver = options.Resolver;
            // The header count must equal the number of key/value pairs written below: 34 here,
            // one per GetSpan_ method. If a property is added or removed without updating this
            // count, readers misparse the map.
            writer.WriteMapHeader(34);
            writer.WriteRaw(GetSpan_Photo());
            // Strings go through the resolved string formatter rather than a direct writer call,
            // so a null string is left to that formatter.
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Photo, options);
            writer.WriteRaw(GetSpan_Name());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Name, options);
            writer.WriteRaw(GetSpan_Badge());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Badge, options);
            writer.WriteRaw(GetSpan_BadgeCss());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.BadgeCss, options);
            writer.WriteRaw(GetSpan_Action());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Action, options);
            writer.WriteRaw(GetSpan_User());
            // User and OtherUser are nested MemberListItem objects written by whatever formatter
            // the resolver supplies, so their inner layout is decided outside this class.
            formatterResolver.GetFormatterWithVerify<global::Common.DataModels.MemberListItem>().Serialize(ref writer, value.User, options);
            writer.WriteRaw(GetSpan_OtherUser());
            formatterResolver.GetFormatterWithVerify<global::Common.DataModels.MemberListItem>().Serialize(ref writer, value.OtherUser, options);
            writer.WriteRaw(GetSpan_Id());
            // Id, ThreadId, AttachmentType and the bool flags use the writer's typed Write
            // overloads directly. Deserialize reads them back with ReadInt64, ReadInt32 and
            // ReadBoolean, so the value on the wire must stay of that kind.
            writer.Write(value.Id);
            writer.WriteRaw(GetSpan_Status());
            formatterResolver.GetFormatterWithVerify<global::Common.Models.MessageStatus>().Serialize(ref writer, value.Status, options);
            writer.WriteRaw(GetSpan_AdId());
            // AdId is a nullable long, so it goes through the resolver's nullable formatter, which
            // writes nil when there is no value; Id, by contrast, is always written as an integer.
            formatterResolver.GetFormatterWithVerify<long?>().Serialize(ref writer, value.AdId, options);
            writer.WriteRaw(GetSpan_ThreadId());
            writer.Write(value.ThreadId);
            writer.WriteRaw(GetSpan_Message());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Message, options);
            writer.WriteRaw(GetSpan_Date());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Date, options);
            writer.WriteRaw(GetSpan_DateTime());
            // The DateTime encoding is decided by the resolved formatter, and Deserialize must use
            // the same resolver setup to read it back.
            formatterResolver.GetFormatterWithVerify<global::System.DateTime>().Serialize(ref writer, value.DateTime, options);
            writer.WriteRaw(GetSpan_AttachmentType());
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
            // Video, a nullable Guid, and QuotedMessage, a nested ThreadListItem, also rely on
            // resolver formatters; QuotedMessage places another object's encoding inside this map.
            formatterResolver.GetFormatterWithVerify<global::System.Guid?>().Serialize(ref writer, value.Video, options);
            writer.WriteRaw(GetSpan_QuotedMessage());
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

        /// <summary>
        /// Returns null for a nil token. Otherwise it creates an item and fills only the properties
        /// whose keys appear, so absent keys keep whatever the item's constructor set. A key
        /// repeated in the input overwrites the earlier value.
        /// </summary>
        public global::Common.DataModels.ThreadCustomSuggestionListItem Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            // DepthStep raises the reader's nesting depth and throws once the limit in
            // options.Security is exceeded. The matching reader.Depth-- at the end must run on
            // every successful call, so that later sibling objects are not counted as nested.
            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            // ReadMapHeader fails if the next token is not a map. Length is the number of
            // key/value pairs, and each loop pass must consume exactly one key and one value.
            var length = reader.ReadMapHeader();
            var ____result = new global::Common.DataModels.ThreadCustomSuggestionListItem();

            for (int i = 0; i < length; i++)
            {
                // ReadStringSpan returns the key's bytes without the string header. The switch
                // narrows candidates by byte length first, because different property names can
                // share the same first eight bytes.
                var stringKey = global::MessagePack.Internal.CodeGenHelpers.ReadStringSpan(ref reader);
                switch (stringKey.Length)
                {
                    // A two-byte key fits in one GetKey result, so a single comparison identifies
                    // Id; on a mismatch, break leads to reader.Skip.
                    case 2:
                        if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) != 25673UL) break;
                        ____result.Id = reader.ReadInt64();
                        continue;

                    case 4:
                        // GetKey packs up to eight bytes of stringKey into a ulong and advances
                        // stringKey past them. For keys of four to eight bytes, one call consumes
                        // the whole key, so each case constant decides the property outright.
                        switch (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey))
                        {
                            case 1682531393UL:
                                // The nullable formatter turns a nil value into a null AdId.
                                ____result.AdId = formatterResolver.GetFormatterWithVerify<long?>().Deserialize(ref reader, options);
                                continue;
                            case 1701667150UL:
                                ____result.Name = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                                continue;
                            case 1702125892UL:
                                ____result.Date = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                                continue;
                            case 1919251285UL:
                                ____result.User = formatterResolver.GetFormatterWithVerify<global::Common.DataModels.MemberListItem>().Deserialize(ref reader, options);
                                continue;
                        }
                        // A key of a known length that matches no constant drops out of the switch
                        // to reader.Skip, which consumes its value so the next pass starts at the
                        // following key.
                        break;

                    case 5:
                        switch (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey))
                        {
                            case 435526328642UL:
                                ____result.Badge = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                                continue;
                            case 478442449238UL:
                                ____result.Video = formatterResolver.GetFormatterWithVerify<global::System.Guid?>().Deserialize(ref reader, options);
                                continue;
                            case 478694828112UL:
                                ____result.Photo = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                                continue;
                            case 512800748361UL:
                                // Booleans are read with ReadBoolean, which throws if the value is
                                // not a boolean token, so a writer that sends another kind for
                                // IsNew breaks deserialization.
                                ____result.IsNew = reader.ReadBoolean();
                                continue;
                        }
                        break;

                    case 6:
                        switch (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey))
                        {
                            case 121424789660481UL:
                                ____result.Action = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                                continue;
                            case 126948300911699UL:
                                // Status is read through the resolver, so its wire form is
                                // whatever the MessageStatus formatter expects.
                                ____result.Status = formatterResolver.GetFormatterWithVerify<global::Common.Models.MessageStatus>().Deserialize(ref reader, options);
                                continue;
                        }
                        break;

                    case 7:
                        switch (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey))
                        {
                            case 28259009673589577UL:
                                ____result.IsLiked = reader.ReadBoolean();
                                continue;
                            case 28542640894207309UL:
                                ____result.Message = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                                continue;
                            case 32199681024160585UL:
                                ____result.IsSuper = reader.ReadBoolean();
                                continue;
                        }
                        break;

                    case 8:
                        switch (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey))
                        {
                            case 7226417446569273428UL:
                                ____result.ThreadId = reader.ReadInt64();
                                continue;
                            case 7308613581492478276UL:
                                ____result.DateTime = formatterResolver.GetFormatterWithVerify<global::System.DateTime>().Deserialize(ref reader, options);
                                continue;
                            case 8319067039488827714UL:
                                ____result.BadgeCss = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                                continue;
                        }
                        break;

                    case 9:
                        // Length 9 has a single candidate, so the key is compared byte for byte.
                        // Slice(1) drops the span's leading header byte, so both sides hold 9
                        // bytes.
                        if (!global::System.MemoryExtensions.SequenceEqual(stringKey, GetSpan_OtherUser().Slice(1))) break;
                        ____result.OtherUser = formatterResolver.GetFormatterWithVerify<global::Common.DataModels.MemberListItem>().Deserialize(ref reader, options);
                        continue;

                    // Ten-byte keys need two GetKey calls. The first consumes eight bytes and
                    // selects the case; the second packs the remaining two and must also match.
                    // Otherwise the inner break leaves the inner switch, and the outer break sends
                    // the value to reader.Skip.
                    case 10:
                        switch (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey))
                        {
                            // This first-chunk constant appears again under length 14 for
                            // AttachmentType; only the outer length switch keeps the two
                            // properties apart.
                            case 7308612546338255937UL:
                                if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) != 29806UL) break;
                                ____result.Attachment = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                                continue;
                            case 7598805567990035273UL:
                                if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) != 25974UL) break;
                                ____result.IsNegative = reader.ReadBoolean();
                                continue;
                            case 8243126030626288457UL:
                                if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) != 25701UL) break;
                                ____result.IsAnswered = reader.ReadBoolean();
                                continue;
                        }
                        break;

                    // For thirteen-byte keys, the first GetKey takes eight bytes and the second
                    // takes the remaining five, and both results must match.
                    case 13:
                        switch (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey))
                        {
                            case 7162221455156867913UL:
                                if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) != 491328530789UL) break;
                                ____result.IsNewReceiver = reader.ReadBoolean();
                                continue;
                            case 7299600957945378129UL:
                                if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) != 435526136691UL) break;
                                ____result.QuotedMessage = formatterResolver.GetFormatterWithVerify<global::Common.DataModels.ThreadListItem>().Deserialize(ref reader, options);
                                continue;
                        }
                        break;

                    // For fourteen-byte keys, the first GetKey takes eight bytes, then the second
                    // packs the remaining six.
                    case 14:
                        switch (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey))
                        {
                            case 5581212773448577865UL:
                                if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) != 111494690992997UL) break;
                                ____result.IsFirstMessage = reader.ReadBoolean();
                                continue;
                            case 7308612546338255937UL:
                                if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) != 111533746320494UL) break;
                                // AttachmentType is read as a 32-bit integer, matching the int
                                // written by Serialize.
                                ____result.AttachmentType = reader.ReadInt32();
                                continue;
                        }
                        break;

                    case 15:
                        // Length 15 has one candidate, so the whole key is compared with the span
                        // minus its leading byte.
                        if (!global::System.MemoryExtensions.SequenceEqual(stringKey, GetSpan_IsSystemMessage().Slice(1))) break;
                        ____result.IsSystemMessage = reader.ReadBoolean();
                        continue;

                    // Three 21-byte keys share this length. The first GetKey consumes 8 bytes to
                    // choose among them, leaving 13 in stringKey. Each case then compares against
                    // Slice(9), which skips the span's leading byte plus those same 8 bytes, so a
                    // 22-byte span becomes 13 bytes and lines up with the rest of the key.
                    case 21:
                        switch (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey))
                        {
                            case 7299618609939903305UL:
                                if (!global::System.MemoryExtensions.SequenceEqual(stringKey, GetSpan_IsLastMessageOfTheDay().Slice(9))) break;
                                ____result.IsLastMessageOfTheDay = reader.ReadBoolean();
                                continue;
                            case 7301025984823456585UL:
                                if (!global::System.MemoryExtensions.SequenceEqual(stringKey, GetSpan_IsLastReceiverMessage().Slice(9))) break;
                                ____result.IsLastReceiverMessage = reader.ReadBoolean();
                                continue;
                            case 8243126030626288457UL:
                                if (!global::System.MemoryExtensions.SequenceEqual(stringKey, GetSpan_IsAnsweredAtLeastOnce().Slice(9))) break;
                                ____result.IsAnsweredAtLeastOnce = reader.ReadBoolean();
                                continue;
                        }
                        break;

                    case 22:
                        // Lengths 22 through 29 each have one candidate. These cases skip GetKey
                        // and compare the whole key directly, again using Slice(1) to leave out
                        // the span's leading byte.
                        if (!global::System.MemoryExtensions.SequenceEqual(stringKey, GetSpan_IsFirstMessageOfTheDay().Slice(1))) break;
                        ____result.IsFirstMessageOfTheDay = reader.ReadBoolean();
                        continue;

                    case 23:
                        if (!global::System.MemoryExtensions.SequenceEqual(stringKey, GetSpan_IsLastSenderReadMessage().Slice(1))) break;
                        ____result.IsLastSenderReadMessage = reader.ReadBoolean();
                        continue;

                    case 24:
                        if (!global::System.MemoryExtensions.SequenceEqual(stringKey, GetSpan_IsLastMessageOfTheThread().Slice(1))) break;
                        ____result.IsLastMessageOfTheThread = reader.ReadBoolean();
                        continue;

                    case 25:
                        if (!global::System.MemoryExtensions.SequenceEqual(stringKey, GetSpan_IsLastReceiverReadMessage().Slice(1))) break;
                        ____result.IsLastReceiverReadMessage = reader.ReadBoolean();
                        continue;

                    case 29:
                        if (!global::System.MemoryExtensions.SequenceEqual(stringKey, GetSpan_IsReceiverAnsweredAtLeastOnce().Slice(1))) break;
                        ____result.IsReceiverAnsweredAtLeastOnce = reader.ReadBoolean();
                        continue;
                }

                // This is reached for any key that matched no case, including lengths with no case
                // at all. Skip consumes the whole value, nested maps and arrays included, so
                // unknown properties are tolerated.
                reader.Skip();
            }

            // Undoes the DepthStep above. If a nested formatter throws, this line is not reached.
            reader.Depth--;
            return ____result;
        }
    }
}
