#pragma warning disable 618
#pragma warning disable 612
#pragma warning disable 414
#pragma warning disable 168

namespace MessagePack.Formatters.Common.Models
{
    using MessagePack;

    /// <summary>
    /// Stores an AlbumPermissionStatus as its number alone; a member with value 2 goes out as the
    /// single byte 0x02, because MessagePack packs 0 to 127 as a positive fixint.
    /// </summary>
    public sealed class AlbumPermissionStatusFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Common.Models.AlbumPermissionStatus>
    {
        public void Serialize(ref MessagePackWriter writer, global::Common.Models.AlbumPermissionStatus value, MessagePackSerializerOptions options)
        {
            // The writer picks the shortest integer encoding, so small values cost one byte and
            // negative values down to -32 also fit in one byte as a negative fixint.
            writer.Write((int)value);
        }
        
        public global::Common.Models.AlbumPermissionStatus Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            // No range check is made, so a number with no named member, say 99, still comes back
            // as an AlbumPermissionStatus holding 99; ReadInt32 throws if the next token is not an
            // integer or does not fit in 32 bits.
            return (global::Common.Models.AlbumPermissionStatus)reader.ReadInt32();
        }
    }

    /// <summary>
    /// AlbumPermissionType uses the same integer scheme, so reordering or renumbering its members
    /// changes what previously stored numbers decode to.
    /// </summary>
    public sealed class AlbumPermissionTypeFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Common.Models.AlbumPermissionType>
    {
        public void Serialize(ref MessagePackWriter writer, global::Common.Models.AlbumPermissionType value, MessagePackSerializerOptions options)
        {
            writer.Write((int)value);
        }
        
        public global::Common.Models.AlbumPermissionType Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            return (global::Common.Models.AlbumPermissionType)reader.ReadInt32();
        }
    }

    /// <summary>
    /// AlbumType is written without its member name, so renaming a member keeps stored data
    /// readable while changing its value does not.
    /// </summary>
    public sealed class AlbumTypeFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Common.Models.AlbumType>
    {
        public void Serialize(ref MessagePackWriter writer, global::Common.Models.AlbumType value, MessagePackSerializerOptions options)
        {
            writer.Write((int)value);
        }
        
        public global::Common.Models.AlbumType Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            return (global::Common.Models.AlbumType)reader.ReadInt32();
        }
    }

    /// <summary>
    /// BadgeType round-trips exactly: reading back what Serialize wrote gives the same value for
    /// any number that fits in an int, whether or not it is a named member.
    /// </summary>
    public sealed class BadgeTypeFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Common.Models.BadgeType>
    {
        public void Serialize(ref MessagePackWriter writer, global::Common.Models.BadgeType value, MessagePackSerializerOptions options)
        {
            writer.Write((int)value);
        }
        
        public global::Common.Models.BadgeType Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            return (global::Common.Models.BadgeType)reader.ReadInt32();
        }
    }

    /// <summary>
    /// CreditsShareType holds no fields, so one instance can serve any number of calls; the options
    /// argument is unused in both directions.
    /// </summary>
    public sealed class CreditsShareTypeFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Common.Models.CreditsShareType>
    {
        public void Serialize(ref MessagePackWriter writer, global::Common.Models.CreditsShareType value, MessagePackSerializerOptions options)
        {
            writer.Write((int)value);
        }
        
        public global::Common.Models.CreditsShareType Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            return (global::Common.Models.CreditsShareType)reader.ReadInt32();
        }
    }

    /// <summary>
    /// A MemberBadge value of 300 is above 255 and is written as uint16, the three bytes 0xcd 0x01
    /// 0x2c, then read back as 300.
    /// </summary>
    public sealed class MemberBadgeFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Common.Models.MemberBadge>
    {
        public void Serialize(ref MessagePackWriter writer, global::Common.Models.MemberBadge value, MessagePackSerializerOptions options)
        {
            writer.Write((int)value);
        }
        
        public global::Common.Models.MemberBadge Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            return (global::Common.Models.MemberBadge)reader.ReadInt32();
        }
    }

    /// <summary>
    /// Only the enum number of a MembershipPricing is stored: one MessagePack integer per value,
    /// with no header or length.
    /// </summary>
    public sealed class MembershipPricingFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Common.Models.MembershipPricing>
    {
        public void Serialize(ref MessagePackWriter writer, global::Common.Models.MembershipPricing value, MessagePackSerializerOptions options)
        {
            writer.Write((int)value);
        }
        
        public global::Common.Models.MembershipPricing Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            return (global::Common.Models.MembershipPricing)reader.ReadInt32();
        }
    }

    /// <summary>
    /// Reading consumes exactly one MessagePack token and leaves the reader at whatever follows, so
    /// a containing formatter can go straight on to its next field.
    /// </summary>
    public sealed class MessageListTypeFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Common.Models.MessageListType>
    {
        public void Serialize(ref MessagePackWriter writer, global::Common.Models.MessageListType value, MessagePackSerializerOptions options)
        {
            writer.Write((int)value);
        }
        
        public global::Common.Models.MessageListType Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            return (global::Common.Models.MessageListType)reader.ReadInt32();
        }
    }

    /// <summary>
    /// A MessageStatus with the number -5 is written as the one byte 0xfb and restored as -5.
    /// </summary>
    public sealed class MessageStatusFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Common.Models.MessageStatus>
    {
        public void Serialize(ref MessagePackWriter writer, global::Common.Models.MessageStatus value, MessagePackSerializerOptions options)
        {
            writer.Write((int)value);
        }
        
        public global::Common.Models.MessageStatus Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            return (global::Common.Models.MessageStatus)reader.ReadInt32();
        }
    }

    /// <summary>
    /// Each MessagesVipBanner value maps one-to-one to an int on the wire, so the reading side must
    /// use the same numbering as the writing side.
    /// </summary>
    public sealed class MessagesVipBannerFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Common.Models.MessagesVipBanner>
    {
        public void Serialize(ref MessagePackWriter writer, global::Common.Models.MessagesVipBanner value, MessagePackSerializerOptions options)
        {
            writer.Write((int)value);
        }
        
        public global::Common.Models.MessagesVipBanner Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            return (global::Common.Models.MessagesVipBanner)reader.ReadInt32();
        }
    }

    /// <summary>
    /// If the data holds a string or nil where a NotificationType belongs, ReadInt32 throws instead
    /// of falling back to a default member.
    /// </summary>
    public sealed class NotificationTypeFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Common.Models.NotificationType>
    {
        public void Serialize(ref MessagePackWriter writer, global::Common.Models.NotificationType value, MessagePackSerializerOptions options)
        {
            writer.Write((int)value);
        }
        
        public global::Common.Models.NotificationType Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            return (global::Common.Models.NotificationType)reader.ReadInt32();
        }
    }

    /// <summary>
    /// PreWriteCheckupResult is decoded by a bare cast, so a switch over the result can meet
    /// numbers outside its named members and land in its default branch.
    /// </summary>
    public sealed class PreWriteCheckupResultFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Common.Models.PreWriteCheckupResult>
    {
        public void Serialize(ref MessagePackWriter writer, global::Common.Models.PreWriteCheckupResult value, MessagePackSerializerOptions options)
        {
            writer.Write((int)value);
        }
        
        public global::Common.Models.PreWriteCheckupResult Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            return (global::Common.Models.PreWriteCheckupResult)reader.ReadInt32();
        }
    }

    /// <summary>
    /// Value 0, the default of any enum, is written as the byte 0x00 and read back as 0.
    /// </summary>
    public sealed class ProfileCompletionStatusFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Common.Models.ProfileCompletionStatus>
    {
        public void Serialize(ref MessagePackWriter writer, global::Common.Models.ProfileCompletionStatus value, MessagePackSerializerOptions options)
        {
            writer.Write((int)value);
        }
        
        public global::Common.Models.ProfileCompletionStatus Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            return (global::Common.Models.ProfileCompletionStatus)reader.ReadInt32();
        }
    }

    /// <summary>
    /// A RestrictedArea number of 128 is past the fixint range and takes two bytes, 0xcc 0x80, yet
    /// reads back unchanged as 128.
    /// </summary>
    public sealed class RestrictedAreaFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Common.Models.RestrictedArea>
    {
        public void Serialize(ref MessagePackWriter writer, global::Common.Models.RestrictedArea value, MessagePackSerializerOptions options)
        {
            writer.Write((int)value);
        }
        
        public global::Common.Models.RestrictedArea Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            return (global::Common.Models.RestrictedArea)reader.ReadInt32();
        }
    }

    /// <summary>
    /// Writing and reading are mirror-image casts, so changing one method without the other would
    /// corrupt every UserSettingsGroupType round trip.
    /// </summary>
    public sealed class UserSettingsGroupTypeFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Common.Models.UserSettingsGroupType>
    {
        public void Serialize(ref MessagePackWriter writer, global::Common.Models.UserSettingsGroupType value, MessagePackSerializerOptions options)
        {
            writer.Write((int)value);
        }
        
        public global::Common.Models.UserSettingsGroupType Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            return (global::Common.Models.UserSettingsGroupType)reader.ReadInt32();
        }
    }

    /// <summary>
    /// The enum's type is not recorded, so reading a UserState where some other enum was written
    /// succeeds silently and yields that other enum's number.
    /// </summary>
    public sealed class UserStateFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Common.Models.UserState>
    {
        public void Serialize(ref MessagePackWriter writer, global::Common.Models.UserState value, MessagePackSerializerOptions options)
        {
            writer.Write((int)value);
        }
        
        public global::Common.Models.UserState Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            return (global::Common.Models.UserState)reader.ReadInt32();
        }
    }

    /// <summary>
    /// A value of 70000 needs more than 16 bits and is written as uint32, the five bytes 0xce 0x00
    /// 0x01 0x11 0x70.
    /// </summary>
    public sealed class VipSettingsGroupTypeFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Common.Models.VipSettingsGroupType>
    {
        public void Serialize(ref MessagePackWriter writer, global::Common.Models.VipSettingsGroupType value, MessagePackSerializerOptions options)
        {
            writer.Write((int)value);
        }
        
        public global::Common.Models.VipSettingsGroupType Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            return (global::Common.Models.VipSettingsGroupType)reader.ReadInt32();
        }
    }

    /// <summary>
    /// VipSettingsType has the same int encoding as VipSettingsGroupType, so a VipSettingsType and
    /// a VipSettingsGroupType with equal numbers produce identical bytes, and only their place in
    /// the surrounding data tells them apart.
    /// </summary>
    public sealed class VipSettingsTypeFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Common.Models.VipSettingsType>
    {
        public void Serialize(ref MessagePackWriter writer, global::Common.Models.VipSettingsType value, MessagePackSerializerOptions options)
        {
            writer.Write((int)value);
        }
        
        public global::Common.Models.VipSettingsType Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            // The cast is the last step, so an unexpected number from damaged data is not caught
            // here; it shows up only where the value is later used.
            return (global::Common.Models.VipSettingsType)reader.ReadInt32();
        }
    }
}
