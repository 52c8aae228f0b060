/*
 * Converts SubscriptionItem to and from a two-entry MessagePack map whose values are a nested form
 * object and a list of list items. Both values are passed to formatters taken from
 * options.Resolver, so their encoding follows how the resolver is configured. Deserialize reads
 * the keys in any order, skips unknown ones and returns null for nil.
 */
using System;
using System.Buffers;
using MessagePack;
using MessagePack.Formatters;
using Common.DataModels;




namespace MessagePack.Formatters.Common.DataModels
{
    public sealed class SubscriptionItemFormatter : IMessagePackFormatter<global::Common.DataModels.SubscriptionItem>
    {
        private static global::System.ReadOnlySpan<byte> GetSpan_Form()
        {
            return new byte[]{164, 70, 111, 114, 109};
        }

        private static global::System.ReadOnlySpan<byte> GetSpan_List()
        {
            return new byte[]{164, 76, 105, 115, 116};
        }

        public void Serialize(ref MessagePackWriter writer, global::Common.DataModels.SubscriptionItem value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            var formatterResolver = options.Resolver;
            // Two pairs follow, and this count must stay in step with the WriteRaw/Serialize pairs
            // written below it.
            writer.WriteMapHeader(2);
            writer.WriteRaw(GetSpan_Form());
            formatterResolver.GetFormatterWithVerify<global::Common.DataModels.SubscriptionFormItem>().Serialize(ref writer, value.Form, options);
            writer.WriteRaw(GetSpan_List());
            // A null List is handed to the list formatter, which writes nil for it rather than an
            // empty array.
            formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<global::Common.DataModels.SubscriptionListItem>>().Serialize(ref writer, value.List, options);
        }

        public global::Common.DataModels.SubscriptionItem Deserialize(ref MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            // DepthStep here and the decrement at the end bracket the nested Form and List reads,
            // so this object counts as one level toward the security depth limit.
            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            var length = reader.ReadMapHeader();
            var ____result = new global::Common.DataModels.SubscriptionItem();

            for (int i = 0; i < length; i++)
            {
                var stringKey = global::MessagePack.Internal.CodeGenHelpers.ReadStringSpan(ref reader);
                switch (stringKey.Length)
                {
                    default:
                        reader.Skip();
                        continue;
                    // Both known keys are four bytes long, so one GetKey call packs the whole key
                    // and its value alone tells them apart. Any other length or value has its
                    // entry skipped.
                    case 4:
                        switch (global::MessagePack.Internal.AutomataKeyGen.GetKey(ref stringKey))
                        {
                            default:
                                reader.Skip();
                                continue;
                            case 1836216134ul: 
                                ____result.Form = formatterResolver.GetFormatterWithVerify<global::Common.DataModels.SubscriptionFormItem>().Deserialize(ref reader, options);
                                break;
                            case 1953720652ul: 
                                ____result.List = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<global::Common.DataModels.SubscriptionListItem>>().Deserialize(ref reader, options);
                                break;
                        }
                        
                        continue;
                }
            }

            reader.Depth--;
            return ____result;
        }
    }

}
