/*
 * Converts Location objects to and from MessagePack maps keyed by property name. Serialize writes
 * a four-entry map in which each key is emitted from pre-encoded bytes and followed by its value.
 * Strings go through the resolver's string formatter, and the two ids are written as integers.
 * Deserialize reads entries in any order, matches each key by byte length and then by content, and
 * fills a new Location. Values under unknown keys are skipped, and a null object maps to
 * MessagePack nil in both directions.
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
    public sealed class LocationFormatter : MessagePack.Formatters.IMessagePackFormatter<global::Common.DataModels.Location>
    {
        
        #region Serialize
        /// <summary>
        /// Each span holds a complete encoded string key, header byte included, so WriteRaw can
        /// emit it without re-encoding.
        /// </summary>
        private static System.ReadOnlySpan<byte> GetSpan_City() => new byte[5] { 164, 67, 105, 116, 121 };

        private static System.ReadOnlySpan<byte> GetSpan_CityId() => new byte[7] { 166, 67, 105, 116, 121, 73, 100 };

        private static System.ReadOnlySpan<byte> GetSpan_Country() => new byte[8] { 167, 67, 111, 117, 110, 116, 114, 121 };

        private static System.ReadOnlySpan<byte> GetSpan_CountryId() => new byte[10] { 169, 67, 111, 117, 110, 116, 114, 121, 73, 100 };

        
        public void Serialize(ref MessagePack.MessagePackWriter writer, global::Common.DataModels.Location value, MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }
            
            MessagePack.IFormatterResolver formatterResolver = options.Resolver;
            // The count of 4 must match the pairs written below, or readers would consume the
            // wrong number of entries.
            writer.WriteMapHeader(4);
            writer.WriteRaw(GetSpan_City());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.City, options);
            writer.WriteRaw(GetSpan_CityId());
            // The ids use the writer's compact integer encoding, which Deserialize reads back with
            // ReadInt32.
            writer.Write(value.CityId);
            writer.WriteRaw(GetSpan_Country());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Country, options);
            writer.WriteRaw(GetSpan_CountryId());
            writer.Write(value.CountryId);
        }

        #endregion CachedMethods?Serialize
        

        #region Deserialize
        public global::Common.DataModels.Location Deserialize(ref MessagePack.MessagePackReader reader, MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }
            // DepthStep counts nesting against the configured security limit; the Depth decrement
            // before returning balances it.
            options.Security.DepthStep(ref reader);
            MessagePack.IFormatterResolver formatterResolver = options.Resolver;
            // Missing keys leave the Location constructor's defaults in place, and key order in
            // the stream does not matter.
            int nCount = reader.ReadMapHeader();
            global::Common.DataModels.Location result = new global::Common.DataModels.Location();
            
            for (int i = 0; i < nCount; i++)
            {
                // Switching on the raw key's byte length narrows the match to at most one property
                // before any content check.
                System.ReadOnlySpan<byte> span = MessagePack.Internal.CodeGenHelpers.ReadStringSpan(ref reader);
                switch (span.Length)
                {
                    case 4: 
                    {
                        // GetKey packs the key bytes into one integer for a single comparison; a
                        // same-length key with different bytes falls to default.
                        if (AutomataKeyGen.GetKey(ref span) != 2037672259uL)
                        {
                            goto default;
                        }
                        
                        result.City = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                        continue;
                    }
                    case 6: 
                    {
                        if (AutomataKeyGen.GetKey(ref span) != 110266733062467uL)
                        {
                            goto default;
                        }
                        
                        result.CityId = reader.ReadInt32();
                        continue;
                    }
                    case 7: 
                    {
                        if (AutomataKeyGen.GetKey(ref span) != 34184316576952131uL)
                        {
                            goto default;
                        }
                        
                        result.Country = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                        continue;
                    }
                    case 9: 
                    {
                        // This key is compared byte for byte against the stored span, with
                        // Slice(1) dropping its header byte.
                        if (!(span.SequenceEqual(GetSpan_CountryId().Slice(1))))
                        {
                            goto default;
                        }
                        
                        result.CountryId = reader.ReadInt32();
                        continue;
                    }
                    default: 
                    {
                        // Skip consumes the whole value, including nested structures, so the
                        // reader stays aligned on the next key.
                        reader.Skip();
                        continue;
                    }
                }
            }

            reader.Depth--;
            return result;
        }
        #endregion CachedMethods?Deserialize
    }
}
