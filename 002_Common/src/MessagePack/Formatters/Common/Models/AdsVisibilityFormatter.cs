/*
 * Writes an AdsVisibility as its int value and reads it back by casting the int, so an integer
 * with no named member still produces a value rather than an error.
 */
using MessagePack;
using MessagePack.Formatters;
using Common.Models;

namespace MessagePack.Formatters.Common.Models {
public sealed class AdsVisibilityFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Common.Models.AdsVisibility>
{

    public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Common.Models.AdsVisibility value, global::MessagePack.MessagePackSerializerOptions options)
    {
        writer.Write((int)value);
    }

    public global::Common.Models.AdsVisibility Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
    {
        return (global::Common.Models.AdsVisibility)reader.ReadInt32();
    }
}

}
