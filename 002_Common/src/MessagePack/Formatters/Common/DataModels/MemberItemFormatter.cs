/*
 * Converts a MemberItem to and from a MessagePack map keyed by member name, with one entry per
 * member. Serialize writes a fixed map header, then for each member a pre-encoded key taken from
 * its GetSpan helper and written raw, followed by the value. Primitive values go straight to the
 * writer; strings, nullable ints, collections and other model types go through formatters looked
 * up from the options' resolver. Deserialize reads the map in any key order, matches each key
 * against the same helper arrays through IsKey, assigns the matching member and skips unknown
 * keys. The helper arrays are the contract between the two directions: what Serialize writes must
 * match, byte for byte, what Deserialize compares.
 */
namespace MessagePack.Formatters.Common.DataModels
{
    using global::System;
    using global::System.Buffers;
    using global::System.Collections.Generic;
    using global::MessagePack;

    /// <summary>
    /// Holds no fields. All per-call state lives in the writer or reader passed by ref, plus the
    /// options, so one instance can be handed out by a resolver and reused for every MemberItem it
    /// meets.
    /// </summary>
    public sealed class MemberItemFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Common.DataModels.MemberItem>
    {
    
        /// <summary>
        /// Writes either a single nil or a map of exactly 84 key/value pairs, always in the order
        /// below. Deserialize matches by key rather than position, so reordering the pairs changes
        /// the bytes produced but not what is read back.
        /// </summary>
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Common.DataModels.MemberItem value, global::MessagePack.MessagePackSerializerOptions options)
        {
            // A null item becomes one nil token and no map header is written. Deserialize's
            // TryReadNil turns that token back into null, so null round-trips as null rather than
            // as an empty MemberItem.
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            // The resolver is read once and reused for every formatter lookup. Each nested
            // Serialize call also gets the same options, so nested formatters see the same
            // resolver and security settings.
            IFormatterResolver formatterResolver = options.Resolver;
            // This count must equal the number of key/value pairs written below: 84, from
            // Relationship through IsPhotoVerified. A reader trusts it, so adding or removing a
            // member without updating it misaligns the stream. With too high a count the reader
            // takes whatever follows the map as further keys; with too low a count it stops early
            // and leaves the remaining pairs to be read as the next value.
            writer.WriteMapHeader(84);
            // WriteRaw copies the whole helper array, header byte included, so the key goes out
            // already encoded as a MessagePack string and no string is encoded at run time. The
            // value must be written immediately after its key so that every pair stays adjacent.
            writer.WriteRaw(GetSpan_Relationship());
            // Strings go through the resolver's string formatter rather than a direct writer call.
            // That formatter writes nil for a null string, so a null member reads back as null,
            // not as an empty string.
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Relationship, options);
            writer.WriteRaw(GetSpan_Kids());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Kids, options);
            writer.WriteRaw(GetSpan_Height());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Height, options);
            writer.WriteRaw(GetSpan_BodyType());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.BodyType, options);
            writer.WriteRaw(GetSpan_Eyes());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Eyes, options);
            writer.WriteRaw(GetSpan_Hair());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Hair, options);
            writer.WriteRaw(GetSpan_Zodiac());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Zodiac, options);
            writer.WriteRaw(GetSpan_Smoking());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Smoking, options);
            writer.WriteRaw(GetSpan_Drinking());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Drinking, options);
            writer.WriteRaw(GetSpan_Education());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Education, options);
            writer.WriteRaw(GetSpan_Occupation());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Occupation, options);
            writer.WriteRaw(GetSpan_Income());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Income, options);
            writer.WriteRaw(GetSpan_AboutMe());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.AboutMe, options);
            writer.WriteRaw(GetSpan_Music());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Music, options);
            writer.WriteRaw(GetSpan_BookMovie());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.BookMovie, options);
            writer.WriteRaw(GetSpan_Sport());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Sport, options);
            writer.WriteRaw(GetSpan_Hobby());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Hobby, options);
            writer.WriteRaw(GetSpan_Character());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Character, options);
            writer.WriteRaw(GetSpan_Photos());
            // A null dictionary is written as nil. Otherwise the result is a nested map whose int
            // keys and string values are written by the formatters the resolver supplies for those
            // types.
            formatterResolver.GetFormatterWithVerify<Dictionary<int, string>>().Serialize(ref writer, value.Photos, options);
            writer.WriteRaw(GetSpan_GalleryPhotos());
            // Each AlbumListItem in the list is written by whatever formatter the resolver maps
            // that type to. Nesting here adds levels that the reader's depth check counts during
            // Deserialize.
            formatterResolver.GetFormatterWithVerify<List<global::Common.DataModels.AlbumListItem>>().Serialize(ref writer, value.GalleryPhotos, options);
            writer.WriteRaw(GetSpan_GalleryAlbums());
            formatterResolver.GetFormatterWithVerify<List<global::Common.DataModels.AlbumListItem>>().Serialize(ref writer, value.GalleryAlbums, options);
            writer.WriteRaw(GetSpan_Gifts());
            // Same pattern as the gallery lists: a null list becomes nil and each element goes
            // through the resolver's formatter for MemberGiftsItem.
            formatterResolver.GetFormatterWithVerify<List<global::Common.DataModels.MemberGiftsItem>>().Serialize(ref writer, value.Gifts, options);
            writer.WriteRaw(GetSpan_Angel());
            // Value-type members skip the resolver and use the writer overload for their declared
            // type. The writer picks the smallest integer encoding that fits, so Angel = 5 takes
            // one byte even though Deserialize reads it back with ReadInt64; the member type and
            // the read call must stay in step.
            writer.Write(value.Angel);
            writer.WriteRaw(GetSpan_Devil());
            writer.Write(value.Devil);
            writer.WriteRaw(GetSpan_AngelVoted());
            // A bool is written as a single true or false token. Deserialize reads it with
            // ReadBoolean, which rejects any other token.
            writer.Write(value.AngelVoted);
            writer.WriteRaw(GetSpan_DevilVoted());
            writer.Write(value.DevilVoted);
            writer.WriteRaw(GetSpan_EnabledVotes());
            writer.Write(value.EnabledVotes);
            writer.WriteRaw(GetSpan_HideVotes());
            writer.Write(value.HideVotes);
            writer.WriteRaw(GetSpan_HasLockedAlbums());
            writer.Write(value.HasLockedAlbums);
            writer.WriteRaw(GetSpan_HasNeedToPayAlbums());
            writer.Write(value.HasNeedToPayAlbums);
            writer.WriteRaw(GetSpan_HasQuiz());
            writer.Write(value.HasQuiz);
            writer.WriteRaw(GetSpan_QuizScore());
            // Read back with ReadInt32. A value written here always fits, but a payload from
            // elsewhere holding a larger integer under this key fails on read.
            writer.Write(value.QuizScore);
            writer.WriteRaw(GetSpan_Id());
            // Paired with ReadInt64 on the read side, the same as Angel and Devil; the other
            // integer members in this map are read as 32-bit.
            writer.Write(value.Id);
            writer.WriteRaw(GetSpan_Name());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Name, options);
            writer.WriteRaw(GetSpan_RealName());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.RealName, options);
            writer.WriteRaw(GetSpan_Nickname());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Nickname, options);
            writer.WriteRaw(GetSpan_Age());
            // Plain int, so it can never be absent in the output. An item whose Age was never set
            // is written as whatever default the model holds.
            writer.Write(value.Age);
            writer.WriteRaw(GetSpan_LocationCityId());
            // Nullable ints go through the resolver so that a null becomes nil. On read the same
            // nullable formatter turns nil back into null, where a direct ReadInt32 would throw.
            formatterResolver.GetFormatterWithVerify<int?>().Serialize(ref writer, value.LocationCityId, options);
            writer.WriteRaw(GetSpan_LocationRegionId());
            formatterResolver.GetFormatterWithVerify<int?>().Serialize(ref writer, value.LocationRegionId, options);
            writer.WriteRaw(GetSpan_LocationCountryId());
            formatterResolver.GetFormatterWithVerify<int?>().Serialize(ref writer, value.LocationCountryId, options);
            writer.WriteRaw(GetSpan_LocationCity());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.LocationCity, options);
            writer.WriteRaw(GetSpan_LocationRegion());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.LocationRegion, options);
            writer.WriteRaw(GetSpan_LocationCountry());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.LocationCountry, options);
            writer.WriteRaw(GetSpan_Photo());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Photo, options);
            writer.WriteRaw(GetSpan_Sex());
            // Written as an integer, not text. The descriptive InterestedIn that follows is a
            // separate string member.
            writer.Write(value.Sex);
            writer.WriteRaw(GetSpan_InterestedIn());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.InterestedIn, options);
            writer.WriteRaw(GetSpan_Tags());
            // A null tag list becomes nil. Otherwise each MemberTagListItem is written by the
            // resolver's formatter for that type.
            formatterResolver.GetFormatterWithVerify<List<global::Common.DataModels.MemberTagListItem>>().Serialize(ref writer, value.Tags, options);
            writer.WriteRaw(GetSpan_Status());
            // Status is an int, and the StatusText pair right after it carries a separate string.
            // Deserialize distinguishes the two only by their keys.
            writer.Write(value.Status);
            writer.WriteRaw(GetSpan_StatusText());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.StatusText, options);
            writer.WriteRaw(GetSpan_Birthday());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Birthday, options);
            writer.WriteRaw(GetSpan_Popularity());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Popularity, options);
            writer.WriteRaw(GetSpan_Responsibility());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Responsibility, options);
            writer.WriteRaw(GetSpan_ViewsCount());
            // ViewsCount may be null and is written as nil in that case. ViewsCountText is an
            // independent string member, not derived from it here.
            formatterResolver.GetFormatterWithVerify<int?>().Serialize(ref writer, value.ViewsCount, options);
            writer.WriteRaw(GetSpan_ViewsCountText());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.ViewsCountText, options);
            writer.WriteRaw(GetSpan_Connection());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Connection, options);
            writer.WriteRaw(GetSpan_LastAction());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.LastAction, options);
            writer.WriteRaw(GetSpan_Registered());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Registered, options);
            writer.WriteRaw(GetSpan_Updated());
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Updated, options);
            writer.WriteRaw(GetSpan_TotalFriends());
            // The Total* counters are plain ints written directly. Each one is read back with
            // ReadInt32.
            writer.Write(value.TotalFriends);
            writer.WriteRaw(GetSpan_TotalNewsfeed());
            writer.Write(value.TotalNewsfeed);
            writer.WriteRaw(GetSpan_TotalPhotos());
            writer.Write(value.TotalPhotos);
            writer.WriteRaw(GetSpan_TotalClosedAlbums());
            writer.Write(value.TotalClosedAlbums);
            writer.WriteRaw(GetSpan_TotalAlbums());
            writer.Write(value.TotalAlbums);
            writer.WriteRaw(GetSpan_TotalPublicAlbums());
            writer.Write(value.TotalPublicAlbums);
            writer.WriteRaw(GetSpan_IsQuestionGameVoted());
            // A run of flags written as single-byte boolean tokens through to
            // IsChristmasTreeButtonVisible; each has a matching ReadBoolean branch in Deserialize.
            writer.Write(value.IsQuestionGameVoted);
            writer.WriteRaw(GetSpan_IsQuestionGameVotedForMe());
            writer.Write(value.IsQuestionGameVotedForMe);
            writer.WriteRaw(GetSpan_IsFriend());
            writer.Write(value.IsFriend);
            writer.WriteRaw(GetSpan_IsFollowed());
            writer.Write(value.IsFollowed);
            writer.WriteRaw(GetSpan_IsBlocked());
            writer.Write(value.IsBlocked);
            writer.WriteRaw(GetSpan_IsInvited());
            writer.Write(value.IsInvited);
            writer.WriteRaw(GetSpan_IsVipDiamond());
            writer.Write(value.IsVipDiamond);
            writer.WriteRaw(GetSpan_IsVipGold());
            writer.Write(value.IsVipGold);
            writer.WriteRaw(GetSpan_IsVipSilver());
            writer.Write(value.IsVipSilver);
            writer.WriteRaw(GetSpan_IsCheckingPhoto());
            writer.Write(value.IsCheckingPhoto);
            writer.WriteRaw(GetSpan_IsDeleted());
            writer.Write(value.IsDeleted);
            writer.WriteRaw(GetSpan_IsAdmin());
            writer.Write(value.IsAdmin);
            writer.WriteRaw(GetSpan_IsChristmasTreeButtonVisible());
            writer.Write(value.IsChristmasTreeButtonVisible);
            writer.WriteRaw(GetSpan_DistanceToCurrentUser());
            // A string, not a number, so any formatting of the distance is carried as text and
            // goes through the string formatter, null included.
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.DistanceToCurrentUser, options);
            writer.WriteRaw(GetSpan_Epithet());
            // Written directly as an integer and read back with ReadInt32.
            writer.Write(value.Epithet);
            writer.WriteRaw(GetSpan_HasCommunicatedBefore());
            writer.Write(value.HasCommunicatedBefore);
            writer.WriteRaw(GetSpan_HasEverAnswered());
            writer.Write(value.HasEverAnswered);
            writer.WriteRaw(GetSpan_ProfileCompletionStatus());
            // The encoding of this member is whatever the resolver's formatter for that type
            // produces. GetFormatterWithVerify throws when the resolver has none, and since that
            // happens mid-map, the writer is left holding a partial map.
            formatterResolver.GetFormatterWithVerify<global::Common.Models.ProfileCompletionStatus>().Serialize(ref writer, value.ProfileCompletionStatus, options);
            writer.WriteRaw(GetSpan_RateConversationButton());
            // Same resolver-driven path as ProfileCompletionStatus; a missing formatter throws
            // before this pair's value is written.
            formatterResolver.GetFormatterWithVerify<global::Common.RateConversationButton>().Serialize(ref writer, value.RateConversationButton, options);
            writer.WriteRaw(GetSpan_IsPhotoVerified());
            // This is the 84th pair, which closes the map announced by the header. Any member
            // added after it must also raise the header count.
            writer.Write(value.IsPhotoVerified);
        }
        
        /// <summary>
        /// Builds a fresh MemberItem and fills only the members whose keys appear in the payload.
        /// Keys that are absent leave whatever the parameterless constructor set, so a partial map
        /// gives a partially populated object rather than an error.
        /// </summary>
        public global::Common.DataModels.MemberItem Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            // A nil token is consumed and yields null, mirroring the null branch in Serialize.
            if (reader.TryReadNil())
            {
                return null;
            }

            // DepthStep raises reader.Depth and throws once it passes the limit set in
            // options.Security; this bounds how deeply nested payloads can recurse through the
            // nested formatters below. It is paired with the decrement before the return.
            options.Security.DepthStep(ref reader);
            IFormatterResolver formatterResolver = options.Resolver;
            // Throws if the next token is not a map, for example an array-shaped payload. The
            // returned count is the number of key/value pairs, not the number of tokens.
            var length = reader.ReadMapHeader();
            // The object is created before the loop, so an empty map (length 0) yields an item
            // with constructor defaults, not null.
            var result = new global::Common.DataModels.MemberItem();
            
            // Each iteration must consume exactly one key and one value, whether the value is
            // assigned or skipped. For a 3-pair map with keys for Id, Name and an unknown key, the
            // loop runs three times: it sets Id through ReadInt64, sets Name through the string
            // formatter, and skips the third value. The other 82 members keep their defaults.
            for (int i = 0; i < length; i++)
            {
                // Returns only the key's UTF-8 payload bytes, without its MessagePack header. That
                // is why IsKey drops the first element of each stored array before comparing.
                var stringKey = global::MessagePack.Internal.CodeGenHelpers.ReadStringSpan(ref reader);

                // Keys are tested in the same order Serialize writes them, one comparison per
                // branch. A key matching a late branch such as IsPhotoVerified is compared against
                // every earlier entry first, up to 84 comparisons per key; most of those fail at
                // once on a length mismatch.
                if (IsKey(stringKey, GetSpan_Relationship()))
                {
                    // If a key appears twice, each match simply overwrites the member, so the last
                    // occurrence in the map wins.
                    result.Relationship = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                }
                else if (IsKey(stringKey, GetSpan_Kids()))
                {
                    // String branches delegate to the resolver's string formatter, which accepts
                    // nil and returns null. A non-string token under this key makes the formatter
                    // throw.
                    result.Kids = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                }
                else if (IsKey(stringKey, GetSpan_Height()))
                {
                    result.Height = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                }
                else if (IsKey(stringKey, GetSpan_BodyType()))
                {
                    result.BodyType = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                }
                else if (IsKey(stringKey, GetSpan_Eyes()))
                {
                    result.Eyes = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                }
                else if (IsKey(stringKey, GetSpan_Hair()))
                {
                    result.Hair = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                }
                else if (IsKey(stringKey, GetSpan_Zodiac()))
                {
                    result.Zodiac = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                }
                else if (IsKey(stringKey, GetSpan_Smoking()))
                {
                    result.Smoking = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                }
                else if (IsKey(stringKey, GetSpan_Drinking()))
                {
                    result.Drinking = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                }
                else if (IsKey(stringKey, GetSpan_Education()))
                {
                    result.Education = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                }
                else if (IsKey(stringKey, GetSpan_Occupation()))
                {
                    result.Occupation = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                }
                else if (IsKey(stringKey, GetSpan_Income()))
                {
                    result.Income = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                }
                else if (IsKey(stringKey, GetSpan_AboutMe()))
                {
                    result.AboutMe = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                }
                else if (IsKey(stringKey, GetSpan_Music()))
                {
                    result.Music = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                }
                else if (IsKey(stringKey, GetSpan_BookMovie()))
                {
                    result.BookMovie = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                }
                else if (IsKey(stringKey, GetSpan_Sport()))
                {
                    result.Sport = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                }
                else if (IsKey(stringKey, GetSpan_Hobby()))
                {
                    result.Hobby = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                }
                else if (IsKey(stringKey, GetSpan_Character()))
                {
                    result.Character = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                }
                else if (IsKey(stringKey, GetSpan_Photos()))
                {
                    // Accepts nil, which gives a null dictionary, or a map with int keys. A map
                    // whose keys are not integers fails inside the dictionary formatter.
                    result.Photos = formatterResolver.GetFormatterWithVerify<Dictionary<int, string>>().Deserialize(ref reader, options);
                }
                else if (IsKey(stringKey, GetSpan_GalleryPhotos()))
                {
                    // The list formatter reads an array and calls the AlbumListItem formatter for
                    // each element; those nested reads go through their own depth checks.
                    result.GalleryPhotos = formatterResolver.GetFormatterWithVerify<List<global::Common.DataModels.AlbumListItem>>().Deserialize(ref reader, options);
                }
                else if (IsKey(stringKey, GetSpan_GalleryAlbums()))
                {
                    result.GalleryAlbums = formatterResolver.GetFormatterWithVerify<List<global::Common.DataModels.AlbumListItem>>().Deserialize(ref reader, options);
                }
                else if (IsKey(stringKey, GetSpan_Gifts()))
                {
                    // A nil token gives a null list rather than an empty one.
                    result.Gifts = formatterResolver.GetFormatterWithVerify<List<global::Common.DataModels.MemberGiftsItem>>().Deserialize(ref reader, options);
                }
                else if (IsKey(stringKey, GetSpan_Angel()))
                {
                    // ReadInt64 accepts any integer encoding that fits in a long. A nil or string
                    // token throws, which aborts the whole Deserialize call.
                    result.Angel = reader.ReadInt64();
                }
                else if (IsKey(stringKey, GetSpan_Devil()))
                {
                    result.Devil = reader.ReadInt64();
                }
                else if (IsKey(stringKey, GetSpan_AngelVoted()))
                {
                    // ReadBoolean accepts only true or false tokens; 0 or 1 integers under this
                    // key throw.
                    result.AngelVoted = reader.ReadBoolean();
                }
                else if (IsKey(stringKey, GetSpan_DevilVoted()))
                {
                    result.DevilVoted = reader.ReadBoolean();
                }
                else if (IsKey(stringKey, GetSpan_EnabledVotes()))
                {
                    result.EnabledVotes = reader.ReadBoolean();
                }
                else if (IsKey(stringKey, GetSpan_HideVotes()))
                {
                    result.HideVotes = reader.ReadBoolean();
                }
                else if (IsKey(stringKey, GetSpan_HasLockedAlbums()))
                {
                    result.HasLockedAlbums = reader.ReadBoolean();
                }
                else if (IsKey(stringKey, GetSpan_HasNeedToPayAlbums()))
                {
                    result.HasNeedToPayAlbums = reader.ReadBoolean();
                }
                else if (IsKey(stringKey, GetSpan_HasQuiz()))
                {
                    result.HasQuiz = reader.ReadBoolean();
                }
                else if (IsKey(stringKey, GetSpan_QuizScore()))
                {
                    // ReadInt32 throws an OverflowException when the stored integer is outside the
                    // int range, for example 3000000000, even though Serialize itself never writes
                    // such a value here.
                    result.QuizScore = reader.ReadInt32();
                }
                else if (IsKey(stringKey, GetSpan_Id()))
                {
                    // Id uses the 64-bit read, matching the long-sized value Serialize writes for
                    // it.
                    result.Id = reader.ReadInt64();
                }
                else if (IsKey(stringKey, GetSpan_Name()))
                {
                    result.Name = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                }
                else if (IsKey(stringKey, GetSpan_RealName()))
                {
                    result.RealName = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                }
                else if (IsKey(stringKey, GetSpan_Nickname()))
                {
                    result.Nickname = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                }
                else if (IsKey(stringKey, GetSpan_Age()))
                {
                    // A negative value is accepted as-is; this branch does no range check beyond
                    // fitting in an int.
                    result.Age = reader.ReadInt32();
                }
                else if (IsKey(stringKey, GetSpan_LocationCityId()))
                {
                    // Through the nullable formatter, nil yields null and an integer yields a
                    // value, so an absent location id can be stored without a sentinel number.
                    result.LocationCityId = formatterResolver.GetFormatterWithVerify<int?>().Deserialize(ref reader, options);
                }
                else if (IsKey(stringKey, GetSpan_LocationRegionId()))
                {
                    result.LocationRegionId = formatterResolver.GetFormatterWithVerify<int?>().Deserialize(ref reader, options);
                }
                else if (IsKey(stringKey, GetSpan_LocationCountryId()))
                {
                    result.LocationCountryId = formatterResolver.GetFormatterWithVerify<int?>().Deserialize(ref reader, options);
                }
                else if (IsKey(stringKey, GetSpan_LocationCity()))
                {
                    result.LocationCity = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                }
                else if (IsKey(stringKey, GetSpan_LocationRegion()))
                {
                    result.LocationRegion = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                }
                else if (IsKey(stringKey, GetSpan_LocationCountry()))
                {
                    result.LocationCountry = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                }
                else if (IsKey(stringKey, GetSpan_Photo()))
                {
                    result.Photo = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                }
                else if (IsKey(stringKey, GetSpan_Sex()))
                {
                    // Any int is accepted; no mapping to named values happens in this formatter.
                    result.Sex = reader.ReadInt32();
                }
                else if (IsKey(stringKey, GetSpan_InterestedIn()))
                {
                    result.InterestedIn = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                }
                else if (IsKey(stringKey, GetSpan_Tags()))
                {
                    // A nil token gives a null tag list, and an array is read element by element
                    // through the MemberTagListItem formatter.
                    result.Tags = formatterResolver.GetFormatterWithVerify<List<global::Common.DataModels.MemberTagListItem>>().Deserialize(ref reader, options);
                }
                else if (IsKey(stringKey, GetSpan_Status()))
                {
                    // Read as an int, while the string StatusText below has its own branch and
                    // key.
                    result.Status = reader.ReadInt32();
                }
                else if (IsKey(stringKey, GetSpan_StatusText()))
                {
                    result.StatusText = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                }
                else if (IsKey(stringKey, GetSpan_Birthday()))
                {
                    result.Birthday = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                }
                else if (IsKey(stringKey, GetSpan_Popularity()))
                {
                    result.Popularity = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                }
                else if (IsKey(stringKey, GetSpan_Responsibility()))
                {
                    result.Responsibility = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                }
                else if (IsKey(stringKey, GetSpan_ViewsCount()))
                {
                    // Nil gives null, so a missing count stays distinguishable from zero.
                    result.ViewsCount = formatterResolver.GetFormatterWithVerify<int?>().Deserialize(ref reader, options);
                }
                else if (IsKey(stringKey, GetSpan_ViewsCountText()))
                {
                    result.ViewsCountText = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                }
                else if (IsKey(stringKey, GetSpan_Connection()))
                {
                    result.Connection = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                }
                else if (IsKey(stringKey, GetSpan_LastAction()))
                {
                    result.LastAction = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                }
                else if (IsKey(stringKey, GetSpan_Registered()))
                {
                    result.Registered = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                }
                else if (IsKey(stringKey, GetSpan_Updated()))
                {
                    result.Updated = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                }
                else if (IsKey(stringKey, GetSpan_TotalFriends()))
                {
                    // The Total* counters are all read with ReadInt32 and share its overflow rule.
                    result.TotalFriends = reader.ReadInt32();
                }
                else if (IsKey(stringKey, GetSpan_TotalNewsfeed()))
                {
                    result.TotalNewsfeed = reader.ReadInt32();
                }
                else if (IsKey(stringKey, GetSpan_TotalPhotos()))
                {
                    result.TotalPhotos = reader.ReadInt32();
                }
                else if (IsKey(stringKey, GetSpan_TotalClosedAlbums()))
                {
                    result.TotalClosedAlbums = reader.ReadInt32();
                }
                else if (IsKey(stringKey, GetSpan_TotalAlbums()))
                {
                    result.TotalAlbums = reader.ReadInt32();
                }
                else if (IsKey(stringKey, GetSpan_TotalPublicAlbums()))
                {
                    result.TotalPublicAlbums = reader.ReadInt32();
                }
                else if (IsKey(stringKey, GetSpan_IsQuestionGameVoted()))
                {
                    // The boolean branches from here to IsChristmasTreeButtonVisible follow the
                    // same pattern: only true or false tokens are accepted.
                    result.IsQuestionGameVoted = reader.ReadBoolean();
                }
                else if (IsKey(stringKey, GetSpan_IsQuestionGameVotedForMe()))
                {
                    result.IsQuestionGameVotedForMe = reader.ReadBoolean();
                }
                else if (IsKey(stringKey, GetSpan_IsFriend()))
                {
                    result.IsFriend = reader.ReadBoolean();
                }
                else if (IsKey(stringKey, GetSpan_IsFollowed()))
                {
                    result.IsFollowed = reader.ReadBoolean();
                }
                else if (IsKey(stringKey, GetSpan_IsBlocked()))
                {
                    result.IsBlocked = reader.ReadBoolean();
                }
                else if (IsKey(stringKey, GetSpan_IsInvited()))
                {
                    result.IsInvited = reader.ReadBoolean();
                }
                else if (IsKey(stringKey, GetSpan_IsVipDiamond()))
                {
                    result.IsVipDiamond = reader.ReadBoolean();
                }
                else if (IsKey(stringKey, GetSpan_IsVipGold()))
                {
                    result.IsVipGold = reader.ReadBoolean();
                }
                else if (IsKey(stringKey, GetSpan_IsVipSilver()))
                {
                    result.IsVipSilver = reader.ReadBoolean();
                }
                else if (IsKey(stringKey, GetSpan_IsCheckingPhoto()))
                {
                    result.IsCheckingPhoto = reader.ReadBoolean();
                }
                else if (IsKey(stringKey, GetSpan_IsDeleted()))
                {
                    result.IsDeleted = reader.ReadBoolean();
                }
                else if (IsKey(stringKey, GetSpan_IsAdmin()))
                {
                    result.IsAdmin = reader.ReadBoolean();
                }
                else if (IsKey(stringKey, GetSpan_IsChristmasTreeButtonVisible()))
                {
                    result.IsChristmasTreeButtonVisible = reader.ReadBoolean();
                }
                else if (IsKey(stringKey, GetSpan_DistanceToCurrentUser()))
                {
                    // Kept as a string on both sides. No numeric parsing happens in this
                    // formatter.
                    result.DistanceToCurrentUser = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                }
                else if (IsKey(stringKey, GetSpan_Epithet()))
                {
                    // A plain int with no mapping or validation in this formatter.
                    result.Epithet = reader.ReadInt32();
                }
                else if (IsKey(stringKey, GetSpan_HasCommunicatedBefore()))
                {
                    result.HasCommunicatedBefore = reader.ReadBoolean();
                }
                else if (IsKey(stringKey, GetSpan_HasEverAnswered()))
                {
                    result.HasEverAnswered = reader.ReadBoolean();
                }
                else if (IsKey(stringKey, GetSpan_ProfileCompletionStatus()))
                {
                    // Decoded by whatever formatter the resolver maps this type to;
                    // GetFormatterWithVerify throws if there is none.
                    result.ProfileCompletionStatus = formatterResolver.GetFormatterWithVerify<global::Common.Models.ProfileCompletionStatus>().Deserialize(ref reader, options);
                }
                else if (IsKey(stringKey, GetSpan_RateConversationButton()))
                {
                    // Same as above: the resolver's formatter decides what token shapes are
                    // accepted here.
                    result.RateConversationButton = formatterResolver.GetFormatterWithVerify<global::Common.RateConversationButton>().Deserialize(ref reader, options);
                }
                else if (IsKey(stringKey, GetSpan_IsPhotoVerified()))
                {
                    // Last known key. Any key not matched by the chain reaches the Skip branch
                    // below.
                    result.IsPhotoVerified = reader.ReadBoolean();
                }
                else
                {
                    // Skip consumes the entire value of an unknown key, including any nested maps
                    // or arrays, so the next iteration starts at the next key. Without it, the
                    // unread value would be taken as the next key and every later pair would be
                    // misread.
                    reader.Skip();
                }
            }

            // Undoes the DepthStep increment before returning, so sibling objects read later at
            // the same level are not counted one level deeper than they are.
            reader.Depth--;
            // An item is returned even if none of its keys matched, provided the map itself was
            // read without error.
            return result;
        }

        /// <summary>
        /// encodedKey is one of the GetSpan arrays, and Slice(1) drops its leading header byte so
        /// only the key bytes are compared with the payload ReadStringSpan returned. SequenceEqual
        /// returns false on any length difference, so an array of n+1 elements can only match a key
        /// of exactly n bytes. For example, GetSpan_Id's array has 3 elements, so only a 2-byte key
        /// can match it. The comparison is byte-exact, so a key differing only in letter case falls
        /// through to Skip.
        /// </summary>
        private static bool IsKey(ReadOnlySpan<byte> stringKey, ReadOnlySpan<byte> encodedKey)
        {
            return global::System.MemoryExtensions.SequenceEqual(stringKey, encodedKey.Slice(1));
        }

        /// <summary>
        /// Each helper returns one member's key already encoded: one header byte followed by the
        /// key bytes. Serialize writes the whole array and IsKey compares all but the first
        /// element. Editing an array changes both the key written and the key accepted, so payloads
        /// carrying the old key would have that member skipped on read. The order of these helpers
        /// has no effect.
        /// </summary>
        private static ReadOnlySpan<byte> GetSpan_AboutMe() { return new byte[] { 167, 65, 98, 111, 117, 116, 77, 101 }; }

        /// <summary>
        /// Four elements, so after IsKey drops the header, only a 3-byte key can match.
        /// </summary>
        private static ReadOnlySpan<byte> GetSpan_Age() { return new byte[] { 163, 65, 103, 101 }; }

        private static ReadOnlySpan<byte> GetSpan_Angel() { return new byte[] { 165, 65, 110, 103, 101, 108 }; }

        /// <summary>
        /// Eleven elements against GetSpan_Angel's six, so the two keys can never be confused even
        /// though Angel is tested first in the chain.
        /// </summary>
        private static ReadOnlySpan<byte> GetSpan_AngelVoted() { return new byte[] { 170, 65, 110, 103, 101, 108, 86, 111, 116, 101, 100 }; }

        /// <summary>
        /// Dropping exactly one byte in IsKey relies on every key fitting MessagePack's single-byte
        /// string header, which allows up to 31 bytes; every array here has at most 29 elements.
        /// </summary>
        private static ReadOnlySpan<byte> GetSpan_BodyType() { return new byte[] { 168, 66, 111, 100, 121, 84, 121, 112, 101 }; }

        private static ReadOnlySpan<byte> GetSpan_BookMovie() { return new byte[] { 169, 66, 111, 111, 107, 77, 111, 118, 105, 101 }; }

        private static ReadOnlySpan<byte> GetSpan_Birthday() { return new byte[] { 168, 66, 105, 114, 116, 104, 100, 97, 121 }; }

        private static ReadOnlySpan<byte> GetSpan_Character() { return new byte[] { 169, 67, 104, 97, 114, 97, 99, 116, 101, 114 }; }

        private static ReadOnlySpan<byte> GetSpan_Connection() { return new byte[] { 170, 67, 111, 110, 110, 101, 99, 116, 105, 111, 110 }; }

        private static ReadOnlySpan<byte> GetSpan_Devil() { return new byte[] { 165, 68, 101, 118, 105, 108 }; }

        /// <summary>
        /// Eleven elements against GetSpan_Devil's six, so IsKey separates these two by length
        /// alone.
        /// </summary>
        private static ReadOnlySpan<byte> GetSpan_DevilVoted() { return new byte[] { 170, 68, 101, 118, 105, 108, 86, 111, 116, 101, 100 }; }

        /// <summary>
        /// Shares its 22-element length with GetSpan_HasCommunicatedBefore, so for these two the
        /// comparison runs past the length check to the bytes themselves.
        /// </summary>
        private static ReadOnlySpan<byte> GetSpan_DistanceToCurrentUser() { return new byte[] { 181, 68, 105, 115, 116, 97, 110, 99, 101, 84, 111, 67, 117, 114, 114, 101, 110, 116, 85, 115, 101, 114 }; }

        private static ReadOnlySpan<byte> GetSpan_Drinking() { return new byte[] { 168, 68, 114, 105, 110, 107, 105, 110, 103 }; }

        private static ReadOnlySpan<byte> GetSpan_Education() { return new byte[] { 169, 69, 100, 117, 99, 97, 116, 105, 111, 110 }; }

        private static ReadOnlySpan<byte> GetSpan_EnabledVotes() { return new byte[] { 172, 69, 110, 97, 98, 108, 101, 100, 86, 111, 116, 101, 115 }; }

        private static ReadOnlySpan<byte> GetSpan_Epithet() { return new byte[] { 167, 69, 112, 105, 116, 104, 101, 116 }; }

        private static ReadOnlySpan<byte> GetSpan_Eyes() { return new byte[] { 164, 69, 121, 101, 115 }; }

        private static ReadOnlySpan<byte> GetSpan_Gifts() { return new byte[] { 165, 71, 105, 102, 116, 115 }; }

        /// <summary>
        /// Same 14-element length as GetSpan_GalleryPhotos, so IsKey separates the two gallery keys
        /// only by comparing their bytes.
        /// </summary>
        private static ReadOnlySpan<byte> GetSpan_GalleryAlbums() { return new byte[] { 173, 71, 97, 108, 108, 101, 114, 121, 65, 108, 98, 117, 109, 115 }; }

        /// <summary>
        /// Matching this array routes the value to the AlbumListItem list formatter, the same one
        /// used for GalleryAlbums.
        /// </summary>
        private static ReadOnlySpan<byte> GetSpan_GalleryPhotos() { return new byte[] { 173, 71, 97, 108, 108, 101, 114, 121, 80, 104, 111, 116, 111, 115 }; }

        private static ReadOnlySpan<byte> GetSpan_Hair() { return new byte[] { 164, 72, 97, 105, 114 }; }

        /// <summary>
        /// Twenty-two elements, the same as GetSpan_DistanceToCurrentUser. That key is tested
        /// earlier in the chain and fails on the byte comparison, not on the length check.
        /// </summary>
        private static ReadOnlySpan<byte> GetSpan_HasCommunicatedBefore() { return new byte[] { 181, 72, 97, 115, 67, 111, 109, 109, 117, 110, 105, 99, 97, 116, 101, 100, 66, 101, 102, 111, 114, 101 }; }

        private static ReadOnlySpan<byte> GetSpan_HasEverAnswered() { return new byte[] { 175, 72, 97, 115, 69, 118, 101, 114, 65, 110, 115, 119, 101, 114, 101, 100 }; }

        private static ReadOnlySpan<byte> GetSpan_HasLockedAlbums() { return new byte[] { 175, 72, 97, 115, 76, 111, 99, 107, 101, 100, 65, 108, 98, 117, 109, 115 }; }

        private static ReadOnlySpan<byte> GetSpan_HasNeedToPayAlbums() { return new byte[] { 178, 72, 97, 115, 78, 101, 101, 100, 84, 111, 80, 97, 121, 65, 108, 98, 117, 109, 115 }; }

        private static ReadOnlySpan<byte> GetSpan_HasQuiz() { return new byte[] { 167, 72, 97, 115, 81, 117, 105, 122 }; }

        private static ReadOnlySpan<byte> GetSpan_Height() { return new byte[] { 166, 72, 101, 105, 103, 104, 116 }; }

        private static ReadOnlySpan<byte> GetSpan_HideVotes() { return new byte[] { 169, 72, 105, 100, 101, 86, 111, 116, 101, 115 }; }

        private static ReadOnlySpan<byte> GetSpan_Hobby() { return new byte[] { 165, 72, 111, 98, 98, 121 }; }

        /// <summary>
        /// The shortest array at three elements, leaving a 2-byte key after the header is dropped.
        /// </summary>
        private static ReadOnlySpan<byte> GetSpan_Id() { return new byte[] { 162, 73, 100 }; }

        private static ReadOnlySpan<byte> GetSpan_Income() { return new byte[] { 166, 73, 110, 99, 111, 109, 101 }; }

        private static ReadOnlySpan<byte> GetSpan_InterestedIn() { return new byte[] { 172, 73, 110, 116, 101, 114, 101, 115, 116, 101, 100, 73, 110 }; }

        private static ReadOnlySpan<byte> GetSpan_IsAdmin() { return new byte[] { 167, 73, 115, 65, 100, 109, 105, 110 }; }

        private static ReadOnlySpan<byte> GetSpan_IsBlocked() { return new byte[] { 169, 73, 115, 66, 108, 111, 99, 107, 101, 100 }; }

        /// <summary>
        /// The longest array at 29 elements, so its key is 28 bytes. It still fits the single-byte
        /// header that IsKey's Slice(1) assumes.
        /// </summary>
        private static ReadOnlySpan<byte> GetSpan_IsChristmasTreeButtonVisible() { return new byte[] { 188, 73, 115, 67, 104, 114, 105, 115, 116, 109, 97, 115, 84, 114, 101, 101, 66, 117, 116, 116, 111, 110, 86, 105, 115, 105, 98, 108, 101 }; }

        private static ReadOnlySpan<byte> GetSpan_IsCheckingPhoto() { return new byte[] { 175, 73, 115, 67, 104, 101, 99, 107, 105, 110, 103, 80, 104, 111, 116, 111 }; }

        private static ReadOnlySpan<byte> GetSpan_IsDeleted() { return new byte[] { 169, 73, 115, 68, 101, 108, 101, 116, 101, 100 }; }

        private static ReadOnlySpan<byte> GetSpan_IsFollowed() { return new byte[] { 170, 73, 115, 70, 111, 108, 108, 111, 119, 101, 100 }; }

        private static ReadOnlySpan<byte> GetSpan_IsFriend() { return new byte[] { 168, 73, 115, 70, 114, 105, 101, 110, 100 }; }

        private static ReadOnlySpan<byte> GetSpan_IsInvited() { return new byte[] { 169, 73, 115, 73, 110, 118, 105, 116, 101, 100 }; }

        private static ReadOnlySpan<byte> GetSpan_IsPhotoVerified() { return new byte[] { 175, 73, 115, 80, 104, 111, 116, 111, 86, 101, 114, 105, 102, 105, 101, 100 }; }

        /// <summary>
        /// Twenty elements against 25 for GetSpan_IsQuestionGameVotedForMe, so the two related
        /// flags never match each other's keys.
        /// </summary>
        private static ReadOnlySpan<byte> GetSpan_IsQuestionGameVoted() { return new byte[] { 179, 73, 115, 81, 117, 101, 115, 116, 105, 111, 110, 71, 97, 109, 101, 86, 111, 116, 101, 100 }; }

        /// <summary>
        /// Tested after IsQuestionGameVoted in the chain; because their lengths differ, the order
        /// of the two branches does not affect which one matches.
        /// </summary>
        private static ReadOnlySpan<byte> GetSpan_IsQuestionGameVotedForMe() { return new byte[] { 184, 73, 115, 81, 117, 101, 115, 116, 105, 111, 110, 71, 97, 109, 101, 86, 111, 116, 101, 100, 70, 111, 114, 77, 101 }; }

        private static ReadOnlySpan<byte> GetSpan_IsVipDiamond() { return new byte[] { 172, 73, 115, 86, 105, 112, 68, 105, 97, 109, 111, 110, 100 }; }

        private static ReadOnlySpan<byte> GetSpan_IsVipGold() { return new byte[] { 169, 73, 115, 86, 105, 112, 71, 111, 108, 100 }; }

        private static ReadOnlySpan<byte> GetSpan_IsVipSilver() { return new byte[] { 171, 73, 115, 86, 105, 112, 83, 105, 108, 118, 101, 114 }; }

        private static ReadOnlySpan<byte> GetSpan_Kids() { return new byte[] { 164, 75, 105, 100, 115 }; }

        private static ReadOnlySpan<byte> GetSpan_LastAction() { return new byte[] { 170, 76, 97, 115, 116, 65, 99, 116, 105, 111, 110 }; }

        /// <summary>
        /// Thirteen elements against 15 for GetSpan_LocationCityId. The string member and the
        /// nullable-int member therefore cannot match each other's keys, which would otherwise hand
        /// an integer to the string formatter.
        /// </summary>
        private static ReadOnlySpan<byte> GetSpan_LocationCity() { return new byte[] { 172, 76, 111, 99, 97, 116, 105, 111, 110, 67, 105, 116, 121 }; }

        /// <summary>
        /// Fifteen elements; the region and country id helpers are 17 and 18 elements, so each
        /// location id key differs from the others in length.
        /// </summary>
        private static ReadOnlySpan<byte> GetSpan_LocationCityId() { return new byte[] { 174, 76, 111, 99, 97, 116, 105, 111, 110, 67, 105, 116, 121, 73, 100 }; }

        private static ReadOnlySpan<byte> GetSpan_LocationCountry() { return new byte[] { 175, 76, 111, 99, 97, 116, 105, 111, 110, 67, 111, 117, 110, 116, 114, 121 }; }

        private static ReadOnlySpan<byte> GetSpan_LocationCountryId() { return new byte[] { 177, 76, 111, 99, 97, 116, 105, 111, 110, 67, 111, 117, 110, 116, 114, 121, 73, 100 }; }

        private static ReadOnlySpan<byte> GetSpan_LocationRegion() { return new byte[] { 174, 76, 111, 99, 97, 116, 105, 111, 110, 82, 101, 103, 105, 111, 110 }; }

        private static ReadOnlySpan<byte> GetSpan_LocationRegionId() { return new byte[] { 176, 76, 111, 99, 97, 116, 105, 111, 110, 82, 101, 103, 105, 111, 110, 73, 100 }; }

        private static ReadOnlySpan<byte> GetSpan_Music() { return new byte[] { 165, 77, 117, 115, 105, 99 }; }

        private static ReadOnlySpan<byte> GetSpan_Name() { return new byte[] { 164, 78, 97, 109, 101 }; }

        private static ReadOnlySpan<byte> GetSpan_Nickname() { return new byte[] { 168, 78, 105, 99, 107, 110, 97, 109, 101 }; }

        private static ReadOnlySpan<byte> GetSpan_Occupation() { return new byte[] { 170, 79, 99, 99, 117, 112, 97, 116, 105, 111, 110 }; }

        /// <summary>
        /// Six elements against seven for GetSpan_Photos. The string member and the dictionary
        /// member are told apart by length, so a dictionary payload is never fed to the string
        /// formatter.
        /// </summary>
        private static ReadOnlySpan<byte> GetSpan_Photo() { return new byte[] { 165, 80, 104, 111, 116, 111 }; }

        /// <summary>
        /// Matching this array sends the value to the Dictionary&lt;int, string&gt; formatter, not
        /// to the string formatter used by Photo.
        /// </summary>
        private static ReadOnlySpan<byte> GetSpan_Photos() { return new byte[] { 166, 80, 104, 111, 116, 111, 115 }; }

        private static ReadOnlySpan<byte> GetSpan_Popularity() { return new byte[] { 170, 80, 111, 112, 117, 108, 97, 114, 105, 116, 121 }; }

        /// <summary>
        /// Twenty-four elements; the value under this key is handed to the resolver's
        /// ProfileCompletionStatus formatter.
        /// </summary>
        private static ReadOnlySpan<byte> GetSpan_ProfileCompletionStatus() { return new byte[] { 183, 80, 114, 111, 102, 105, 108, 101, 67, 111, 109, 112, 108, 101, 116, 105, 111, 110, 83, 116, 97, 116, 117, 115 }; }

        private static ReadOnlySpan<byte> GetSpan_QuizScore() { return new byte[] { 169, 81, 117, 105, 122, 83, 99, 111, 114, 101 }; }

        /// <summary>
        /// Twenty-three elements; the value under this key is handed to the resolver's
        /// RateConversationButton formatter.
        /// </summary>
        private static ReadOnlySpan<byte> GetSpan_RateConversationButton() { return new byte[] { 182, 82, 97, 116, 101, 67, 111, 110, 118, 101, 114, 115, 97, 116, 105, 111, 110, 66, 117, 116, 116, 111, 110 }; }

        private static ReadOnlySpan<byte> GetSpan_RealName() { return new byte[] { 168, 82, 101, 97, 108, 78, 97, 109, 101 }; }

        private static ReadOnlySpan<byte> GetSpan_Registered() { return new byte[] { 170, 82, 101, 103, 105, 115, 116, 101, 114, 101, 100 }; }

        private static ReadOnlySpan<byte> GetSpan_Relationship() { return new byte[] { 172, 82, 101, 108, 97, 116, 105, 111, 110, 115, 104, 105, 112 }; }

        private static ReadOnlySpan<byte> GetSpan_Responsibility() { return new byte[] { 174, 82, 101, 115, 112, 111, 110, 115, 105, 98, 105, 108, 105, 116, 121 }; }

        private static ReadOnlySpan<byte> GetSpan_Sex() { return new byte[] { 163, 83, 101, 120 }; }

        private static ReadOnlySpan<byte> GetSpan_Smoking() { return new byte[] { 167, 83, 109, 111, 107, 105, 110, 103 }; }

        private static ReadOnlySpan<byte> GetSpan_Sport() { return new byte[] { 165, 83, 112, 111, 114, 116 }; }

        /// <summary>
        /// Seven elements against 11 for GetSpan_StatusText, so the int Status and the string
        /// StatusText are routed to their own reads.
        /// </summary>
        private static ReadOnlySpan<byte> GetSpan_Status() { return new byte[] { 166, 83, 116, 97, 116, 117, 115 }; }

        private static ReadOnlySpan<byte> GetSpan_StatusText() { return new byte[] { 170, 83, 116, 97, 116, 117, 115, 84, 101, 120, 116 }; }

        private static ReadOnlySpan<byte> GetSpan_Tags() { return new byte[] { 164, 84, 97, 103, 115 }; }

        private static ReadOnlySpan<byte> GetSpan_TotalAlbums() { return new byte[] { 171, 84, 111, 116, 97, 108, 65, 108, 98, 117, 109, 115 }; }

        private static ReadOnlySpan<byte> GetSpan_TotalClosedAlbums() { return new byte[] { 177, 84, 111, 116, 97, 108, 67, 108, 111, 115, 101, 100, 65, 108, 98, 117, 109, 115 }; }

        private static ReadOnlySpan<byte> GetSpan_TotalFriends() { return new byte[] { 172, 84, 111, 116, 97, 108, 70, 114, 105, 101, 110, 100, 115 }; }

        private static ReadOnlySpan<byte> GetSpan_TotalNewsfeed() { return new byte[] { 173, 84, 111, 116, 97, 108, 78, 101, 119, 115, 102, 101, 101, 100 }; }

        private static ReadOnlySpan<byte> GetSpan_TotalPhotos() { return new byte[] { 171, 84, 111, 116, 97, 108, 80, 104, 111, 116, 111, 115 }; }

        private static ReadOnlySpan<byte> GetSpan_TotalPublicAlbums() { return new byte[] { 177, 84, 111, 116, 97, 108, 80, 117, 98, 108, 105, 99, 65, 108, 98, 117, 109, 115 }; }

        private static ReadOnlySpan<byte> GetSpan_Updated() { return new byte[] { 167, 85, 112, 100, 97, 116, 101, 100 }; }

        /// <summary>
        /// Eleven elements against 15 for GetSpan_ViewsCountText, so the nullable count and its
        /// text member keep separate branches.
        /// </summary>
        private static ReadOnlySpan<byte> GetSpan_ViewsCount() { return new byte[] { 170, 86, 105, 101, 119, 115, 67, 111, 117, 110, 116 }; }

        private static ReadOnlySpan<byte> GetSpan_ViewsCountText() { return new byte[] { 174, 86, 105, 101, 119, 115, 67, 111, 117, 110, 116, 84, 101, 120, 116 }; }

        /// <summary>
        /// Like every helper, it is called twice per round trip: once in Serialize to write the key
        /// and once per comparison in Deserialize while walking the chain.
        /// </summary>
        private static ReadOnlySpan<byte> GetSpan_Zodiac() { return new byte[] { 166, 90, 111, 100, 105, 97, 99 }; }
    }

}
