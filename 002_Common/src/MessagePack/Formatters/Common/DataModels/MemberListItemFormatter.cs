/*
 * Converts MemberListItem to and from a 32-slot MessagePack array, one slot per property, in a
 * fixed order shared by Serialize and Deserialize. Plain integers and booleans are written and
 * read directly on the writer and reader. Strings, nullable numbers, the nullable date, the photo
 * list and the badge value are handed to formatters from the options' resolver. Deserialize
 * assigns slots by index onto a new item, so a shorter array leaves later properties at their
 * defaults and extra slots are skipped.
 */
#nullable enable
using System;
using System.Buffers;
using MessagePack;
using MessagePack.Formatters;
using System.Collections.Generic;
using Common.DataModels;

namespace MessagePack.Formatters.Common.DataModels
{
    public sealed class MemberListItemFormatter : IMessagePackFormatter<global::Common.DataModels.MemberListItem>
    {
        public void Serialize(ref MessagePackWriter writer, global::Common.DataModels.MemberListItem? value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            IFormatterResolver __options__ = options.Resolver;

            // 32 is the count of values written below. Adding or removing a property means
            // changing this number, the writes and the case labels together; otherwise every later
            // slot is read under the wrong index.
            writer.WriteArrayHeader(32);
            // Id is written straight to the writer and read back with ReadInt64 in case 0, so it
            // has no nil form. SubId and SubType, which follow, are nullable longs instead.
            writer.Write(value.Id);
            // Nullable<long> goes through the resolver, so a missing value is written as nil and
            // read back as null rather than zero.
            __options__.GetFormatterWithVerify<global::System.Nullable<long>>().Serialize(ref writer, value.SubId, options);
            __options__.GetFormatterWithVerify<global::System.Nullable<long>>().Serialize(ref writer, value.SubType, options);
            __options__.GetFormatterWithVerify<string>().Serialize(ref writer, value.Name, options);
            writer.Write(value.Age);
            writer.Write(value.Sex);
            __options__.GetFormatterWithVerify<string>().Serialize(ref writer, value.Subtitle, options);
            __options__.GetFormatterWithVerify<string>().Serialize(ref writer, value.Location, options);
            __options__.GetFormatterWithVerify<string>().Serialize(ref writer, value.Photo, options);
            // Photos is serialized by the resolver's list formatter, so AlbumListItem must have a
            // registered formatter. A null list is passed to that formatter rather than being
            // handled here.
            __options__.GetFormatterWithVerify<global::System.Collections.Generic.List<global::Common.DataModels.AlbumListItem>>().Serialize(ref writer, value.Photos, options);
            writer.Write(value.Status);
            __options__.GetFormatterWithVerify<string>().Serialize(ref writer, value.StatusText, options);
            // Slots 12 through 23 are twelve booleans in a row. Because they share a type, a
            // misordered write here would not fail on read; it would quietly move flags, for
            // example swapping IsVipGold and IsVipSilver.
            writer.Write(value.IsNew);
            writer.Write(value.IsDeleted);
            writer.Write(value.IsAdmin);
            writer.Write(value.IsFriend);
            writer.Write(value.IsFollowed);
            writer.Write(value.IsVipDiamond);
            writer.Write(value.IsVipGold);
            writer.Write(value.IsVipSilver);
            writer.Write(value.IsBlocked);
            writer.Write(value.IsLocked);
            writer.Write(value.IsAnsweredAtLeastOnce);
            writer.Write(value.IsResponseRated);
            // These two ids are nullable ints, unlike Age, Sex and Status, which are plain ints
            // written directly.
            __options__.GetFormatterWithVerify<global::System.Nullable<int>>().Serialize(ref writer, value.DontWantToCommunicateId, options);
            __options__.GetFormatterWithVerify<global::System.Nullable<int>>().Serialize(ref writer, value.DontWantToCommunicateMessageId, options);
            // Date is carried as a string at slot 26 and DateTime as a nullable DateTime at slot
            // 27. They are separate slots, and neither is derived from the other here.
            __options__.GetFormatterWithVerify<string>().Serialize(ref writer, value.Date, options);
            __options__.GetFormatterWithVerify<global::System.Nullable<global::System.DateTime>>().Serialize(ref writer, value.DateTime, options);
            writer.Write(value.IsProfileVisible);
            writer.Write(value.HasPhotoWithFace);
            // Badges goes through the resolver's formatter for MemberBadge at slot 30, between
            // HasPhotoWithFace and IsPhotoVerified, so its encoding depends on that formatter.
            __options__.GetFormatterWithVerify<global::Common.Models.MemberBadge>().Serialize(ref writer, value.Badges, options);
            writer.Write(value.IsPhotoVerified);
        }

        public global::Common.DataModels.MemberListItem? Deserialize(ref MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            // DepthStep runs only after the nil check, so a nil item costs no depth. The reader's
            // depth goes back down just before the return.
            options.Security.DepthStep(ref reader);
            IFormatterResolver __options__ = options.Resolver;
            var length = reader.ReadArrayHeader();
            var ____result = new global::Common.DataModels.MemberListItem();

            // Example: a 30-element array fills cases 0 to 29 and leaves Badges and
            // IsPhotoVerified as the constructor left them. A 34-element array fills all 32
            // properties and hands indexes 32 and 33 to Skip.
            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        // ReadInt64 and the other direct reads below expect a value of their own
                        // MessagePack type at that slot; a nil there is not turned into a default.
                        ____result.Id = reader.ReadInt64();
                        break;
                    case 1:
                        ____result.SubId = __options__.GetFormatterWithVerify<global::System.Nullable<long>>().Deserialize(ref reader, options);
                        break;
                    case 2:
                        ____result.SubType = __options__.GetFormatterWithVerify<global::System.Nullable<long>>().Deserialize(ref reader, options);
                        break;
                    case 3:
                        ____result.Name = __options__.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                        break;
                    case 4:
                        ____result.Age = reader.ReadInt32();
                        break;
                    case 5:
                        ____result.Sex = reader.ReadInt32();
                        break;
                    case 6:
                        ____result.Subtitle = __options__.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                        break;
                    case 7:
                        ____result.Location = __options__.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                        break;
                    case 8:
                        ____result.Photo = __options__.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                        break;
                    case 9:
                        ____result.Photos = __options__.GetFormatterWithVerify<global::System.Collections.Generic.List<global::Common.DataModels.AlbumListItem>>().Deserialize(ref reader, options);
                        break;
                    case 10:
                        ____result.Status = reader.ReadInt32();
                        break;
                    case 11:
                        ____result.StatusText = __options__.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                        break;
                    case 12:
                        ____result.IsNew = reader.ReadBoolean();
                        break;
                    case 13:
                        ____result.IsDeleted = reader.ReadBoolean();
                        break;
                    case 14:
                        ____result.IsAdmin = reader.ReadBoolean();
                        break;
                    case 15:
                        ____result.IsFriend = reader.ReadBoolean();
                        break;
                    case 16:
                        ____result.IsFollowed = reader.ReadBoolean();
                        break;
                    case 17:
                        ____result.IsVipDiamond = reader.ReadBoolean();
                        break;
                    case 18:
                        ____result.IsVipGold = reader.ReadBoolean();
                        break;
                    case 19:
                        ____result.IsVipSilver = reader.ReadBoolean();
                        break;
                    case 20:
                        ____result.IsBlocked = reader.ReadBoolean();
                        break;
                    case 21:
                        ____result.IsLocked = reader.ReadBoolean();
                        break;
                    case 22:
                        ____result.IsAnsweredAtLeastOnce = reader.ReadBoolean();
                        break;
                    case 23:
                        ____result.IsResponseRated = reader.ReadBoolean();
                        break;
                    case 24:
                        ____result.DontWantToCommunicateId = __options__.GetFormatterWithVerify<global::System.Nullable<int>>().Deserialize(ref reader, options);
                        break;
                    case 25:
                        ____result.DontWantToCommunicateMessageId = __options__.GetFormatterWithVerify<global::System.Nullable<int>>().Deserialize(ref reader, options);
                        break;
                    case 26:
                        ____result.Date = __options__.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                        break;
                    case 27:
                        ____result.DateTime = __options__.GetFormatterWithVerify<global::System.Nullable<global::System.DateTime>>().Deserialize(ref reader, options);
                        break;
                    case 28:
                        ____result.IsProfileVisible = reader.ReadBoolean();
                        break;
                    case 29:
                        ____result.HasPhotoWithFace = reader.ReadBoolean();
                        break;
                    case 30:
                        ____result.Badges = __options__.GetFormatterWithVerify<global::Common.Models.MemberBadge>().Deserialize(ref reader, options);
                        break;
                    case 31:
                        ____result.IsPhotoVerified = reader.ReadBoolean();
                        break;
                    default:
                        // Skip consumes one whole value, including any nested array or map, so the
                        // loop stays aligned on the next slot.
                        reader.Skip();
                        break;
                }
            }

            reader.Depth--;

            return ____result;
        }
    }
}
