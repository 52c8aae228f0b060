/*
 * Converts MemberGiftsItem objects to and from MessagePack maps keyed by property name. Serialize
 * writes a three-entry map of pre-encoded keys, with values passed to the resolver's formatters: a
 * nullable long for Id and strings for Title and Url. Deserialize reads entries in any order,
 * matches each key first by length and then by a packed-integer comparison, and fills a new
 * object. Values under unknown keys are skipped, and null maps to nil both ways.
 */
using Common.DataModels;
using MessagePack;
using MessagePack.Formatters;
using System;
using System.Runtime.CompilerServices;
using System.Buffers;
using MessagePack.Internal;

namespace MessagePack.Formatters.Common.DataModels
{
    using System.Linq;
    
    
    
    
    

    public sealed class MemberGiftsItemFormatter : MessagePack.Formatters.IMessagePackFormatter<global::Common.DataModels.MemberGiftsItem>
    {
        
        #region Serialize
        /// <summary>
        /// Pre-encoded key bytes, header included, are written verbatim by WriteRaw.
        /// </summary>
        private static System.ReadOnlySpan<byte> GetSpan_Id() => new byte[3] { 162, 73, 100 };

        private static System.ReadOnlySpan<byte> GetSpan_Title() => new byte[6] { 165, 84, 105, 116, 108, 101 };

        private static System.ReadOnlySpan<byte> GetSpan_Url() => new byte[4] { 163, 85, 114, 108 };

        
        public void Serialize(ref MessagePack.MessagePackWriter writer, global::Common.DataModels.MemberGiftsItem value, MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }
            
            MessagePack.IFormatterResolver formatterResolver = options.Resolver;
            // Must equal the three key/value pairs that follow.
            writer.WriteMapHeader(3);
            writer.WriteRaw(GetSpan_Id());
            // The nullable formatter writes a null Id as nil instead of omitting the key, and
            // reads it back as null.
            formatterResolver.GetFormatterWithVerify<long?>().Serialize(ref writer, value.Id, options);
            writer.WriteRaw(GetSpan_Title());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Title, options);
            writer.WriteRaw(GetSpan_Url());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Url, options);
        }

        #endregion CachedMethods?Serialize
        

        #region Deserialize
        public global::Common.DataModels.MemberGiftsItem Deserialize(ref MessagePack.MessagePackReader reader, MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }
            // Counts this map toward the security depth limit; it is undone by the decrement
            // before returning.
            options.Security.DepthStep(ref reader);
            MessagePack.IFormatterResolver formatterResolver = options.Resolver;
            // Keys absent from the stream leave the constructor's defaults.
            int nCount = reader.ReadMapHeader();
            global::Common.DataModels.MemberGiftsItem result = new global::Common.DataModels.MemberGiftsItem();
            for (int i = 0; i < nCount; i++)
            {
                System.ReadOnlySpan<byte> span = MessagePack.Internal.CodeGenHelpers.ReadStringSpan(ref reader);
                // All three cases check their content with GetKey's packed integer; a same-length
                // but different key goes to default.
                switch (span.Length)
                {
                    case 2:
                    {
                        if (AutomataKeyGen.GetKey(ref span) != 25673uL)
                        {
                            goto default;
                        }
                        
                        result.Id = formatterResolver.GetFormatterWithVerify<long?>().Deserialize(ref reader, options);
                        continue;
                    }
                    case 5:
                    {
                        if (AutomataKeyGen.GetKey(ref span) != 435611265364uL)
                        {
                            goto default;
                        }
                        
                        result.Title = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                        continue;
                    }
                    case 3:
                    {
                        if (AutomataKeyGen.GetKey(ref span) != 7107157uL)
                        {
                            goto default;
                        }
                        
                        result.Url = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                        continue;
                    }
                    default:
                    {
                        // Skip discards the value of an unrecognised key so that the next read
                        // starts at a key.
                        reader.Skip();
                        continue;
                    }
                }
            }

            // Restores the depth raised by DepthStep so that sibling objects are not counted as
            // nested.
            reader.Depth--;
            return result;
        }
        #endregion CachedMethods?Deserialize
    }
}
