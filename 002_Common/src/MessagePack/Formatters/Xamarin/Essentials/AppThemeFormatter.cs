/*
 * Writes an AppTheme as its underlying int and reads it back with a plain cast. Any int, including
 * values that are not named members, therefore round-trips unchanged, and there is no nil case.
 */
using System.Runtime.Serialization;
using MessagePack;
using Xamarin.Essentials;

namespace MessagePack.Formatters.Xamarin.Essentials {
    /// <summary>
    /// Formatter for the theme of the application.
    /// </summary>
    public sealed class AppThemeFormatter
        : IMessagePackFormatter<global::Xamarin.Essentials.AppTheme>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Xamarin.Essentials.AppTheme value, global::MessagePack.MessagePackSerializerOptions options)
        {
            writer.Write((int)value);
        }

        public global::Xamarin.Essentials.AppTheme Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            // ReadInt32 throws if the next token is not an integer.
            return (global::Xamarin.Essentials.AppTheme) (int) reader.ReadInt32();
        }
    }
}
