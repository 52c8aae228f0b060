/*
 * Converts a NavigationUserItem to and from a 40-element MessagePack array in which each
 * property's position is its key. The writer writes ints and booleans directly. Location, the
 * strings, RestrictedArea, CreditsShareType, UserState, AppTheme, DateTime, AdsVisibility and
 * MembershipPricing go through formatters from the options' resolver. Unlike the paginator
 * formatters, this layout leaves no index empty: indices 0 to 39 each map to a property. Serialize
 * and Deserialize list the properties in the same order, and that order is what a reader of the
 * data relies on.
 */
using System;
using MessagePack;
using MessagePack.Formatters;
using Common.DataModels;
using Common.Models;
using Common.Models;
using Xamarin.Essentials;

namespace MessagePack.Formatters.Common.DataModels {
public sealed class NavigationUserItemFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Common.DataModels.NavigationUserItem>
{

    /// <summary>
    /// Null becomes nil. Otherwise exactly 40 elements follow the header. Adding a property
    /// therefore means raising the header count, writing the new value at the end, and adding a
    /// matching case in Deserialize.
    /// </summary>
    public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::Common.DataModels.NavigationUserItem value, global::MessagePack.MessagePackSerializerOptions options)
    {
        if (value == null)
        {
            writer.WriteNil();
            return;
        }

        var formatterResolver = options.Resolver;
        
        writer.WriteArrayHeader(40);
        // Write(int) picks the shortest MessagePack integer form for the value. For example, an
        // Age of 25 takes a single byte, while a large Id takes up to five.
        writer.Write(value.Id);
        writer.Write(value.Sex);
        writer.Write(value.Age);
        writer.Write(value.CityId);
        // Location is a nested object. If the resolver has no Location formatter,
        // GetFormatterWithVerify throws here, after the header and the first four elements have
        // already been written.
        formatterResolver.GetFormatterWithVerify<global::Common.DataModels.Location>().Serialize(ref writer, value.Location, options);
        formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Name, options);
        formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Photo, options);
        writer.Write(value.HasPhotoWithFace);
        writer.Write(value.IsEroClubMember);
        writer.Write(value.IsVipShare);
        writer.Write(value.IsBillingEnabled);
        writer.Write(value.IsProfileComplete);
        writer.Write(value.IsVipDiamond);
        writer.Write(value.IsVipGold);
        writer.Write(value.IsVipSilver);
        writer.Write(value.IsAdsEnabled);
        writer.Write(value.AdsIndex);
        writer.Write(value.IsAdnetAdsEnabled);
        writer.Write(value.IsInterstitialAdsEnabled);
        // RestrictedArea, CreditsShareType and UserState are encoded by whatever formatters the
        // resolver supplies for them, so their wire form is decided there, not in this method.
        formatterResolver.GetFormatterWithVerify<global::Common.Models.RestrictedArea>().Serialize(ref writer, value.Restrictions, options);
        writer.Write(value.Credits);
        formatterResolver.GetFormatterWithVerify<global::Common.Models.CreditsShareType>().Serialize(ref writer, value.CreditsShare, options);
        formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Ident, options);
        formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.CookieToken, options);
        formatterResolver.GetFormatterWithVerify<global::Common.Models.UserState>().Serialize(ref writer, value.State, options);
        writer.Write(value.IsForeigner);
        writer.Write(value.ShowRateAppRequest);
        writer.Write(value.ShowWatchersPopup);
        writer.Write(value.WatchersCount);
        writer.Write(value.ShowVipSilver3Popup);
        writer.Write(value.BannersUpdated);
        // AppTheme is a Xamarin.Essentials type, so the resolver must also be able to supply a
        // formatter for this library type.
        formatterResolver.GetFormatterWithVerify<global::Xamarin.Essentials.AppTheme>().Serialize(ref writer, value.AppTheme, options);
        // Registered is encoded by the resolver's DateTime formatter, and Deserialize must use the
        // same resolver to read it back.
        formatterResolver.GetFormatterWithVerify<global::System.DateTime>().Serialize(ref writer, value.Registered, options);
        writer.Write(value.IsImportFacebookPhotosEnabled);
        writer.Write(value.IsWebViewAdsEnabled);
        writer.Write(value.IsAppExpired);
        // If the resolver maps AdsVisibility to AdsVisibilityFormatter, this element is a plain
        // integer.
        formatterResolver.GetFormatterWithVerify<global::Common.Models.AdsVisibility>().Serialize(ref writer, value.AdsVisibility, options);
        formatterResolver.GetFormatterWithVerify<global::Common.Models.MembershipPricing>().Serialize(ref writer, value.MembershipPricing, options);
        writer.Write(value.IsMessageSummaryEnabled);
        writer.Write(value.IsGalleryEmpty);
    }

    /// <summary>
    /// Rebuilds a NavigationUserItem from the array. A nil token gives null.
    /// </summary>
    public global::Common.DataModels.NavigationUserItem Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
    {
        if (reader.TryReadNil())
        {
            return null;
        }

        // Raises the reader's depth for this array and throws once the limit in options.Security
        // is passed. This bounds nesting through Location, MembershipPricing and the other
        // resolver-handled values.
        options.Security.DepthStep(ref reader);
        var formatterResolver = options.Resolver;
        // The count comes from the data. A 36-element array leaves AdsVisibility,
        // MembershipPricing, IsMessageSummaryEnabled and IsGalleryEmpty at their constructor
        // values, and elements after index 39 are skipped.
        var length = reader.ReadArrayHeader();
        var result = new global::Common.DataModels.NavigationUserItem();

        // Each case reads exactly one element, so index i and the reader's position stay aligned.
        for (int i = 0; i < length; i++)
        {
            switch (i)
            {
                case 0:
                    // ReadInt32 accepts any MessagePack integer form, but it throws if the token
                    // is not an integer or if its value does not fit an int.
                    result.Id = reader.ReadInt32();
                    break;
                case 1:
                    result.Sex = reader.ReadInt32();
                    break;
                case 2:
                    result.Age = reader.ReadInt32();
                    break;
                case 3:
                    result.CityId = reader.ReadInt32();
                    break;
                case 4:
                    result.Location = formatterResolver.GetFormatterWithVerify<global::Common.DataModels.Location>().Deserialize(ref reader, options);
                    break;
                case 5:
                    result.Name = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                    break;
                case 6:
                    result.Photo = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                    break;
                case 7:
                    // ReadBoolean expects a true or false token, so a nil or a number at a boolean
                    // index throws rather than being coerced.
                    result.HasPhotoWithFace = reader.ReadBoolean();
                    break;
                case 8:
                    result.IsEroClubMember = reader.ReadBoolean();
                    break;
                case 9:
                    result.IsVipShare = reader.ReadBoolean();
                    break;
                case 10:
                    result.IsBillingEnabled = reader.ReadBoolean();
                    break;
                case 11:
                    result.IsProfileComplete = reader.ReadBoolean();
                    break;
                case 12:
                    result.IsVipDiamond = reader.ReadBoolean();
                    break;
                case 13:
                    result.IsVipGold = reader.ReadBoolean();
                    break;
                case 14:
                    result.IsVipSilver = reader.ReadBoolean();
                    break;
                case 15:
                    result.IsAdsEnabled = reader.ReadBoolean();
                    break;
                case 16:
                    result.AdsIndex = reader.ReadInt32();
                    break;
                case 17:
                    result.IsAdnetAdsEnabled = reader.ReadBoolean();
                    break;
                case 18:
                    result.IsInterstitialAdsEnabled = reader.ReadBoolean();
                    break;
                case 19:
                    result.Restrictions = formatterResolver.GetFormatterWithVerify<global::Common.Models.RestrictedArea>().Deserialize(ref reader, options);
                    break;
                case 20:
                    result.Credits = reader.ReadInt32();
                    break;
                case 21:
                    result.CreditsShare = formatterResolver.GetFormatterWithVerify<global::Common.Models.CreditsShareType>().Deserialize(ref reader, options);
                    break;
                case 22:
                    result.Ident = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                    break;
                case 23:
                    result.CookieToken = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                    break;
                case 24:
                    result.State = formatterResolver.GetFormatterWithVerify<global::Common.Models.UserState>().Deserialize(ref reader, options);
                    break;
                case 25:
                    result.IsForeigner = reader.ReadBoolean();
                    break;
                case 26:
                    result.ShowRateAppRequest = reader.ReadBoolean();
                    break;
                case 27:
                    result.ShowWatchersPopup = reader.ReadBoolean();
                    break;
                case 28:
                    result.WatchersCount = reader.ReadInt32();
                    break;
                case 29:
                    result.ShowVipSilver3Popup = reader.ReadBoolean();
                    break;
                case 30:
                    result.BannersUpdated = reader.ReadInt32();
                    break;
                case 31:
                    // AppTheme is read with the resolver's formatter for the library type, which
                    // must match the one used when writing.
                    result.AppTheme = formatterResolver.GetFormatterWithVerify<global::Xamarin.Essentials.AppTheme>().Deserialize(ref reader, options);
                    break;
                case 32:
                    result.Registered = formatterResolver.GetFormatterWithVerify<global::System.DateTime>().Deserialize(ref reader, options);
                    break;
                case 33:
                    result.IsImportFacebookPhotosEnabled = reader.ReadBoolean();
                    break;
                case 34:
                    result.IsWebViewAdsEnabled = reader.ReadBoolean();
                    break;
                case 35:
                    result.IsAppExpired = reader.ReadBoolean();
                    break;
                case 36:
                    result.AdsVisibility = formatterResolver.GetFormatterWithVerify<global::Common.Models.AdsVisibility>().Deserialize(ref reader, options);
                    break;
                case 37:
                    result.MembershipPricing = formatterResolver.GetFormatterWithVerify<global::Common.Models.MembershipPricing>().Deserialize(ref reader, options);
                    break;
                case 38:
                    result.IsMessageSummaryEnabled = reader.ReadBoolean();
                    break;
                case 39:
                    result.IsGalleryEmpty = reader.ReadBoolean();
                    break;
                // Only indices of 40 and above reach this branch, since indices 0 to 39 all have
                // cases.
                default:
                    reader.Skip();
                    break;
            }
        }

        // Restores the depth raised by DepthStep so the caller continues at its own level.
        reader.Depth--;
        return result;
    }
}

}
