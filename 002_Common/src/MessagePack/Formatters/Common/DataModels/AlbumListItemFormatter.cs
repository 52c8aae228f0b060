/*
 * Converts AlbumListItem objects to and from MessagePack maps whose keys are property-name
 * strings. Serialize always writes a 16-entry map. Each key comes from a prebuilt byte span. Each
 * value goes either straight to the writer or through the formatter that options.Resolver supplies
 * for nullable, string and enum types. Deserialize accepts a map of any size and picks the target
 * property by key length. It then confirms the key with either a packed integer from
 * AutomataKeyGen or a byte comparison against the same spans Serialize writes, so both directions
 * depend on one set of key definitions. Unknown keys are skipped, and absent keys leave the
 * freshly constructed object's values in place.
 */
using System;
using System.Buffers;
using System.Linq;
using Common.DataModels;
using Common.Models;
using MessagePack;
using MessagePack.Internal;

namespace MessagePack.Formatters.Common.DataModels {
    /// <summary>
    /// Holds no fields and resolves sub-formatters from the options on every call, so one instance
    /// can serve any number of calls.
    /// </summary>
    public sealed class AlbumListItemFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Common.DataModels.AlbumListItem>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Common.DataModels.AlbumListItem value, global::MessagePack.MessagePackSerializerOptions options)
        {
            // A null item becomes MessagePack nil, which Deserialize turns back into null through
            // TryReadNil.
            if (value == null)
            {
                writer.WriteNil();
                return;
            }
        
            // Nullable, string and enum members are encoded by whatever formatters this resolver
            // returns, so a different resolver changes their wire form. The remaining members use
            // the writer's own typed Write.
            IFormatterResolver formatterResolver = options.Resolver;
            // The count 16 must equal the number of key/value pairs written below. If a property
            // is added or removed without changing it, readers take the wrong bytes as the next
            // key.
            writer.WriteMapHeader(16);
            // Keys are written as raw, already encoded bytes, so no string encoding happens per
            // call. The longer keys' spans are also sliced by Deserialize for its byte
            // comparisons.
            writer.WriteRaw(GetSpan_Id());
            writer.Write(value.Id);
            writer.WriteRaw(GetSpan_UserId());
            // The nullable formatter handles a null UserId itself, so no check is needed here.
            formatterResolver.GetFormatterWithVerify<global::System.Nullable<long>>().Serialize(ref writer, value.UserId, options);
            writer.WriteRaw(GetSpan_AlbumId());
            formatterResolver.GetFormatterWithVerify<global::System.Nullable<long>>().Serialize(ref writer, value.AlbumId, options);
            writer.WriteRaw(GetSpan_Sex());
            formatterResolver.GetFormatterWithVerify<global::System.Nullable<int>>().Serialize(ref writer, value.Sex, options);
            writer.WriteRaw(GetSpan_Title());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Title, options);
            writer.WriteRaw(GetSpan_Photo());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Photo, options);
            writer.WriteRaw(GetSpan_PlaceholderPhoto());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.PlaceholderPhoto, options);
            writer.WriteRaw(GetSpan_Total());
            formatterResolver.GetFormatterWithVerify<global::System.Nullable<int>>().Serialize(ref writer, value.Total, options);
            writer.WriteRaw(GetSpan_TotalLikes());
            formatterResolver.GetFormatterWithVerify<global::System.Nullable<int>>().Serialize(ref writer, value.TotalLikes, options);
            writer.WriteRaw(GetSpan_TotalComments());
            formatterResolver.GetFormatterWithVerify<global::System.Nullable<int>>().Serialize(ref writer, value.TotalComments, options);
            writer.WriteRaw(GetSpan_Type());
            // Enum members also go through the resolver, so their encoding follows its enum
            // formatter rather than a fixed rule here.
            formatterResolver.GetFormatterWithVerify<global::Common.Models.AlbumPermissionType>().Serialize(ref writer, value.Type, options);
            writer.WriteRaw(GetSpan_AlbumType());
            formatterResolver.GetFormatterWithVerify<global::Common.Models.AlbumType>().Serialize(ref writer, value.AlbumType, options);
            writer.WriteRaw(GetSpan_Liked());
            // Liked, Price, IsAllowed and NoPhoto, like Id, are read back with ReadBoolean or
            // ReadInt32 rather than a resolved formatter, so their type must not change on one
            // side only.
            writer.Write(value.Liked);
            writer.WriteRaw(GetSpan_Price());
            writer.Write(value.Price);
            writer.WriteRaw(GetSpan_IsAllowed());
            writer.Write(value.IsAllowed);
            writer.WriteRaw(GetSpan_NoPhoto());
            writer.Write(value.NoPhoto);
        }

        public global::Common.DataModels.AlbumListItem Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            // Nil yields null before any depth tracking starts.
            if (reader.TryReadNil())
            {
                return null;
            }

            // DepthStep raises the reader's depth and throws once the configured maximum is
            // exceeded. The matching decrement sits just before the return.
            options.Security.DepthStep(ref reader);
            IFormatterResolver formatterResolver = options.Resolver;
            // The loop is driven by this count, not by the 16 that Serialize writes, so maps with
            // extra, missing or reordered entries are all accepted.
            var length = reader.ReadMapHeader();
            // Every property starts at what the parameterless constructor sets. Each matching key
            // overwrites one property, so with a repeated key the last value wins.
            var result = new global::Common.DataModels.AlbumListItem();

            for (int i = 0; i < length; i++)
            {
                // The key's bytes are read without creating a string. Switching on their length
                // first narrows the candidates to one or a few keys.
                var stringKey = global::MessagePack.Internal.CodeGenHelpers.ReadStringSpan(ref reader);
                switch (stringKey.Length)
                {
                    // Keys of an unlisted length and keys that fail a check below both land here.
                    // Skip consumes the whole value, nested maps or arrays included, so the reader
                    // stays aligned on the next key.
                    default:
                    FAIL:
                        reader.Skip();
                        continue;
                    case 2:
                        // GetKey packs up to eight key bytes into one integer, so a two-byte key
                        // is confirmed with a single comparison. A same-length key that does not
                        // match is skipped.
                        if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) != 25673UL) { goto FAIL; }
        
                        // ReadInt64 throws on a nil or non-integer value instead of skipping it.
                        result.Id = reader.ReadInt64();
                        continue;
                    case 3:
                        if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) != 7890259UL) { goto FAIL; }
        
                        // The nullable formatter maps a nil value to null, so a Sex stored as null
                        // round-trips.
                        result.Sex = formatterResolver.GetFormatterWithVerify<global::System.Nullable<int>>().Deserialize(ref reader, options);
                        continue;
                    case 4:
                        // Several keys can share a length. Switching on the packed integer chooses
                        // between them, and any other value falls through to FAIL.
                        switch (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey))
                        {
                            default: goto FAIL;
                            case 1701869908UL:
                                result.Type = formatterResolver.GetFormatterWithVerify<global::Common.Models.AlbumPermissionType>().Deserialize(ref reader, options);
                                break;
                        }
        
                        continue;
                    case 5:
                        switch (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey))
                        {
                            default: goto FAIL;
                            case 478694828112UL:
                                result.Photo = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                                break;
                            case 431198267724UL:
                                result.Liked = reader.ReadBoolean();
                                break;
                            case 435459551824UL:
                                result.Price = reader.ReadInt32();
                                break;
                            case 435611265364UL:
                                result.Title = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                                break;
                            case 465491488596UL:
                                result.Total = formatterResolver.GetFormatterWithVerify<global::System.Nullable<int>>().Deserialize(ref reader, options);
                                break;
                        }
        
                        continue;
                    case 6:
                        if (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey) != 110266614641493UL) { goto FAIL; }
        
                        result.UserId = formatterResolver.GetFormatterWithVerify<global::System.Nullable<long>>().Deserialize(ref reader, options);
                        continue;
                    case 7:
                        switch (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey))
                        {
                            default: goto FAIL;
                            case 28228232140713025UL:
                                result.AlbumId = formatterResolver.GetFormatterWithVerify<global::System.Nullable<long>>().Deserialize(ref reader, options);
                                break;
                            case 31371744255176526UL:
                                result.NoPhoto = reader.ReadBoolean();
                                break;
                        }
        
                        continue;
                    // Nine bytes exceed one packed chunk. GetKey consumes the first eight bytes
                    // and advances the span, so stringKey[0] below is the ninth byte, which must
                    // match as well.
                    case 9:
                        switch (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey))
                        {
                            default: goto FAIL;
                            case 8104601833527471169UL:
                                // Two keys whose first eight bytes pack to different values are
                                // told apart by the switch. This check only guards the last byte.
                                if (stringKey[0] != 101) { goto FAIL; }
        
                                result.AlbumType = formatterResolver.GetFormatterWithVerify<global::Common.Models.AlbumType>().Deserialize(ref reader, options);
                                break;
                            case 7311435031522669385UL:
                                if (stringKey[0] != 100) { goto FAIL; }
        
                                result.IsAllowed = reader.ReadBoolean();
                                break;
                        }
        
                        continue;
                    case 10:
                        // Keys this long skip the packed integer. The whole key is compared with
                        // the serialization span minus its first byte, which ReadStringSpan does
                        // not return. For example, this 10-byte key is checked against the 11-byte
                        // span sliced to 10.
                        if (!global::System.MemoryExtensions.SequenceEqual<byte>(stringKey, GetSpan_TotalLikes().Slice(1))) { goto FAIL; }
        
                        result.TotalLikes = formatterResolver.GetFormatterWithVerify<global::System.Nullable<int>>().Deserialize(ref reader, options);
                        continue;
                    case 13:
                        // The same comparison applies here: the 14-byte span, sliced to 13, must
                        // equal the 13-byte key.
                        if (!global::System.MemoryExtensions.SequenceEqual<byte>(stringKey, GetSpan_TotalComments().Slice(1))) { goto FAIL; }
        
                        result.TotalComments = formatterResolver.GetFormatterWithVerify<global::System.Nullable<int>>().Deserialize(ref reader, options);
                        continue;
                    case 16:
                        // The 17-byte span sliced to 16 is compared with the 16-byte key, so
                        // changing that span changes both the written key and what is accepted
                        // here.
                        if (!global::System.MemoryExtensions.SequenceEqual<byte>(stringKey, GetSpan_PlaceholderPhoto().Slice(1))) { goto FAIL; }
        
                        result.PlaceholderPhoto = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                        continue;
                }
            }

            // This undoes DepthStep, so later sibling objects in the stream are measured from the
            // same depth.
            reader.Depth--;
            return result;
        }

        /// <summary>
        /// These key spans must stay in step with the switch in Deserialize. The length cases there
        /// and the sliced comparisons both depend on them.
        /// </summary>
        private static global::System.ReadOnlySpan<byte> GetSpan_Id() { return new byte[3] { 162, 73, 100 }; }
        private static global::System.ReadOnlySpan<byte> GetSpan_UserId() { return new byte[7] { 166, 85, 115, 101, 114, 73, 100 }; }
        private static global::System.ReadOnlySpan<byte> GetSpan_AlbumId() { return new byte[8] { 167, 65, 108, 98, 117, 109, 73, 100 }; }
        private static global::System.ReadOnlySpan<byte> GetSpan_Sex() { return new byte[4] { 163, 83, 101, 120 }; }
        private static global::System.ReadOnlySpan<byte> GetSpan_Title() { return new byte[6] { 165, 84, 105, 116, 108, 101 }; }
        private static global::System.ReadOnlySpan<byte> GetSpan_Photo() { return new byte[6] { 165, 80, 104, 111, 116, 111 }; }
        private static global::System.ReadOnlySpan<byte> GetSpan_PlaceholderPhoto() { return new byte[17] { 176, 80, 108, 97, 99, 101, 104, 111, 108, 100, 101, 114, 80, 104, 111, 116, 111 }; }
        private static global::System.ReadOnlySpan<byte> GetSpan_Total() { return new byte[6] { 165, 84, 111, 116, 97, 108 }; }
        private static global::System.ReadOnlySpan<byte> GetSpan_TotalLikes() { return new byte[11] { 170, 84, 111, 116, 97, 108, 76, 105, 107, 101, 115 }; }
        private static global::System.ReadOnlySpan<byte> GetSpan_TotalComments() { return new byte[14] { 173, 84, 111, 116, 97, 108, 67, 111, 109, 109, 101, 110, 116, 115 }; }
        private static global::System.ReadOnlySpan<byte> GetSpan_Type() { return new byte[5] { 164, 84, 121, 112, 101 }; }
        private static global::System.ReadOnlySpan<byte> GetSpan_AlbumType() { return new byte[10] { 169, 65, 108, 98, 117, 109, 84, 121, 112, 101 }; }
        private static global::System.ReadOnlySpan<byte> GetSpan_Liked() { return new byte[6] { 165, 76, 105, 107, 101, 100 }; }
        private static global::System.ReadOnlySpan<byte> GetSpan_Price() { return new byte[6] { 165, 80, 114, 105, 99, 101 }; }
        private static global::System.ReadOnlySpan<byte> GetSpan_IsAllowed() { return new byte[10] { 169, 73, 115, 65, 108, 108, 111, 119, 101, 100 }; }
        private static global::System.ReadOnlySpan<byte> GetSpan_NoPhoto() { return new byte[8] { 167, 78, 111, 80, 104, 111, 116, 111 }; }
    }
}
