/*
 * Persists app and account settings through Xamarin.Essentials Preferences, and also holds two
 * in-memory stores: a temporary object cache and a set of page type names flagged for reload. Each
 * persisted property reads and writes a key named after itself inside a preferences container
 * named by its Prefix-built Key constant. When nothing is stored, it returns a typed default. The
 * Remove methods reset a value through its setter, and Truncate calls several of them and empties
 * the temporary cache. Access to the reload set is wrapped in a lock; the temporary cache is used
 * directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Essentials;

namespace Common.Models
{
    /// <remarks>Data with the built in storage</remarks>
    public static class PropertyStorage
    {
        /// <summary>
        /// Prepended to every container name below. Changing it points every property at new
        /// containers, so all values stored under the old names would read as their defaults.
        /// </summary>
        private const string Prefix = "v8";

        /// <summary>
        /// Each constant is passed as the sharedName argument of Preferences, so every property
        /// lives in its own container. The key inside that container is the property name taken
        /// from nameof.
        /// </summary>
        private const string KeyId = Prefix + "Id";
        private const string KeyIdent = Prefix + "Ident";
        private const string KeyIsVip = Prefix + "Vip";
        private const string KeyIsVipDiamond = Prefix + "VipDiamond";
        private const string KeyIsVipGold = Prefix + "VipGold";
        private const string KeyIsVipSilver = Prefix + "VipSilver";
        private const string KeyIsVipShare = Prefix + "VipShare";
        private const string KeyIsDebug = Prefix + "Debug";
        private const string KeyIsWebTracking = Prefix + "WebTracking";
        /// <summary>
        /// Also used as the container for AdsId. The two values stay apart because each uses its
        /// own property name as the key.
        /// </summary>
        private const string KeyToken = Prefix + "Token";
        private const string KeyLocale = Prefix + "Locale";
        private const string KeyAuthEmail = Prefix + "AuthEmail";
        private const string KeyLastThreadId = Prefix + "LastThreadId";
        private const string KeyLastAlbumId = Prefix + "LastAlbumId";
        private const string KeyLastAlbumName = Prefix + "LastAlbumName";
        private const string KeyAge = Prefix + "Age";
        private const string KeyCityId = Prefix + "CityId";
        private const string KeyBillingEnabled = Prefix + "BillingEnabled";
        private const string KeyHasPhotoWithFace = Prefix + "HasPhotoWithFace";
        private const string KeyEroClubMember = Prefix + "EroClubMember";
        private const string KeyGeolocationLat = Prefix + "GeolocationLat";
        private const string KeyGeolocationLng = Prefix + "GeolocationLng";
        private const string KeyIsAppSleeping = Prefix + "Appsleeping";
        private const string KeyIsDarkModeEnabled = Prefix + "DarkModeEnabled";
        private const string KeyIsNotificationsSoundDisabled = Prefix + "IsNotificationsSoundDisabled";
        private const string KeyCredits = Prefix + "Credits";
        private const string KeyCreditsShare = Prefix + "CreditsShare";
        private const string KeyHasNewMessages = Prefix + "BadgeMessages";
        private const string KeyHasNewMessagesUpdatedAt = Prefix + "BadgeMessagesUpdatedAt";
        private const string KeyMessageSummaryLastUpdatedAt = Prefix + "MessageSummaryLastUpdatedAt";
        private const string KeyDontWantToCommunicateInfoPopupLastShownAt = Prefix + "DontWantToCommunicateInfoPopupLastShownAt";
        private const string KeyHelloInfoPopupLastShownAt = Prefix + "HelloInfoPopupLastShownAt";
        private const string KeyHasQuestionGameNewCardsUpdatedAt = Prefix + "HasQuestionGameNewCardsUpdatedAt";
        /// <summary>
        /// Unlike most constants here, the stored text repeats "Key" after the prefix. Renaming the
        /// string would change the container and make existing values unreachable; the same holds
        /// for the next two constants.
        /// </summary>
        private const string KeyIsInterestedInDatingUpdatedAt = Prefix + "KeyIsInterestedInDatingUpdatedAt";
        private const string KeyShowWatchersPopupUpdatedAt = Prefix + "KeyShowWatchersPopupUpdatedAt";
        private const string KeyQuestionGameUploadPhotoPopupUpdatedAt = Prefix + "KeyQuestionGameUploadPhotoPopupUpdatedAt";
        private const string KeyCustomSuggestionSuspendedUntil = Prefix + "CustomSuggestionSuspendedUntil";
        private const string KeyNotificationAlertSuspendedUntil = Prefix + "NotificationAlertSuspendedUntil";
        private const string KeyHasImportantNewsfeedEntries = Prefix + "BadgeNewsfeed";
        private const string KeyForeigner = Prefix + "Foreigner";
        private const string KeyTagName = Prefix + "TagName";
        private const string KeyTagSearch = Prefix + "TagSearch";
        private const string KeyIsLockedOnAppearing = Prefix + "IsLockedOnAppearing";
        /// <summary>
        /// Also used as the container for Pricing, which stores under its own key "Pricing" so it
        /// does not overwrite Sex.
        /// </summary>
        private const string KeySex = Prefix + "Sex";
        /// <summary>
        /// The stored text spells "Occurence". Correcting it would change the container name and
        /// lose values already saved by installed copies.
        /// </summary>
        private const string KeyRateAppRequestNextOccurrence = Prefix + "RateAppRequestNextOccurence";
        private const string KeyRestrictions = Prefix + "Restrictions";
        private const string KeyIsChristmasSeasonOn = Prefix + "IsChristmasSeasonOn";
        private const string KeyIsMessageSummaryEnabled = Prefix + "IsMessageSummaryEnabled";
        private const string KeyIsProfileComplete = Prefix + "IsProfileComplete";
        private const string KeyAppTheme = Prefix + "AppTheme";
        private const string KeyAdsVisibility = Prefix + "AdsVisibility";
        private const string KeyQuestionGameVersion = Prefix + "QuestionGameVersion";

        /// <summary>
        /// Process-lifetime cache that is never written to Preferences, so its contents are lost
        /// when the app restarts. SetTmp, TmpExists and Tmp are its accessors here, and Truncate
        /// empties it.
        /// </summary>
        private static readonly Dictionary<string, object> TmpData = new Dictionary<string, object>();

        /// <summary>
        /// Resets session-related state: Id, Ident, IsVip, LastThreadId and AppTheme return to
        /// their defaults and the temporary cache is emptied. Other values, such as Token, Credits,
        /// Locale or the VIP tier flags, keep what is stored, and the reload-page set is not
        /// touched.
        /// </summary>
        public static void Truncate()
        {
            RemoveId();
            RemoveIdent();
            RemoveIsVip();
            RemoveLastThreadId();
            RemoveAppTheme();

            // The Any check only skips calling Clear on an already empty dictionary; Clear alone
            // would leave the same result.
            if (TmpData.Any())
            {
                TmpData.Clear();
            }
        }

        /// <summary>
        /// Full type names of pages flagged for reload. SetShouldReloadPage keeps it free of
        /// duplicates, and it is read and changed only while holding ShouldReloadPageDataLock.
        /// </summary>
        private static readonly List<string> ShouldReloadPageData = new List<string>();

        /// <summary>
        /// Private lock object for the reload list, so no outside code can take the same lock and
        /// interfere.
        /// </summary>
        private static readonly object ShouldReloadPageDataLock = new object();

        /// <summary>
        /// Persisted flag that reads false until first set.
        /// </summary>
        public static bool IsLockedOnAppearing
        {
            get => Preferences.Get(nameof(IsLockedOnAppearing), default(bool), KeyIsLockedOnAppearing);
            set => Preferences.Set(nameof(IsLockedOnAppearing), value, KeyIsLockedOnAppearing);
        }

        /// <summary>
        /// Stores, replaces or deletes a cache entry. A non-null input overwrites any earlier value
        /// for the key, a null input deletes the entry, and a null or empty key is ignored. So
        /// SetTmp("k") with no input acts as a removal.
        /// </summary>
        public static void SetTmp(string key, object? input = null)
        {
            if (string.IsNullOrEmpty(key))
            {
                return;
            }

            // Null values are never stored, which lets Tmp use a null return to mean "absent".
            if (input != null)
            {
                // The existing entry must go first because Dictionary.Add throws when the key is
                // already present.
                if (TmpData.ContainsKey(key))
                {
                    TmpData.Remove(key);
                }

                TmpData.Add(key, input);
            }
            else
            {
                // Deleting a key that is not present is simply skipped.
                if (TmpData.ContainsKey(key))
                {
                    TmpData.Remove(key);
                }
            }
        }

        /// <summary>
        /// Returns false for a null or empty key without touching the dictionary. Because null
        /// inputs are never stored, true here means Tmp will return a non-null object.
        /// </summary>
        public static bool TmpExists(string key)
        {
            return !string.IsNullOrEmpty(key) && TmpData.ContainsKey(key);
        }

        /// <summary>
        /// Returns null both for a missing key and for a null or empty key, so callers cannot tell
        /// those cases apart. The object comes back untyped, so callers cast it to the type they
        /// stored.
        /// </summary>
        public static object? Tmp(string key)
        {
            if (string.IsNullOrEmpty(key) || !TmpData.TryGetValue(key, out var value))
            {
                return null;
            }

            return value;
        }

        /// <summary>
        /// Reports whether the page type was flagged by SetShouldReloadPage and not cleared since.
        /// Matching uses Type.FullName, so two types share a flag only when their full names are
        /// equal. Reading the flag does not clear it; RemoveShouldReloadPage does.
        /// </summary>
        public static bool ShouldReloadPage(Type type, [CallerMemberName] string methodName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int line = 0)
        {
            var fullName = type.FullName;

            bool contains;

            // The lock keeps this read from overlapping a concurrent Add or Remove on the List,
            // which is not safe for simultaneous use.
            lock (ShouldReloadPageDataLock)
            {
                contains = ShouldReloadPageData.Contains(fullName);
            }

            return contains;
        }

        /// <summary>
        /// Flags a page type for reload. The Contains check keeps at most one entry per name, so
        /// repeated calls change nothing and a single RemoveShouldReloadPage clears the flag.
        /// </summary>
        public static void SetShouldReloadPage(Type type, [CallerMemberName] string methodName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int line = 0)
        {
            var fullName = type.FullName;

            lock (ShouldReloadPageDataLock)
            {
                if (!ShouldReloadPageData.Contains(fullName))
                {
                    ShouldReloadPageData.Add(fullName);
                }
            }
        }

        /// <summary>
        /// Clears the reload flag for the type, and does nothing if the type was never flagged.
        /// </summary>
        public static void RemoveShouldReloadPage(Type type)
        {
            var fullName = type.FullName;

            lock (ShouldReloadPageDataLock)
            {
                if (ShouldReloadPageData.Contains(fullName))
                {
                    ShouldReloadPageData.Remove(fullName);
                }
            }
        }

        /// <summary>
        /// Resets Id through its setter, so later reads return the empty-string default. Every
        /// Remove method below follows the same two steps: write the default through the setter,
        /// then call Preferences.Remove with the property name.
        /// </summary>
        public static void RemoveId()
        {
            Id = string.Empty;
            Preferences.Remove(nameof(Id));
        }

        /// <summary>
        /// Stored in the container named v8Id under the key "Id". It reads as an empty string until
        /// a value is written.
        /// </summary>
        public static string Id
        {
            get => Preferences.Get(nameof(Id), string.Empty, KeyId);
            set => Preferences.Set(nameof(Id), value, KeyId);
        }

        public static void RemoveIdent()
        {
            Ident = string.Empty;
            Preferences.Remove(nameof(Ident));
        }

        public static string Ident
        {
            get => Preferences.Get(nameof(Ident), string.Empty, KeyIdent);
            set => Preferences.Set(nameof(Ident), value, KeyIdent);
        }


        /// <summary>
        /// Coordinates are kept as text rather than numbers. An empty string means nothing is
        /// stored, and converting the text to a number is left to callers.
        /// </summary>
        public static string GeolocationLat
        {
            get => Preferences.Get(nameof(GeolocationLat), string.Empty, KeyGeolocationLat);
            set => Preferences.Set(nameof(GeolocationLat), value, KeyGeolocationLat);
        }

        public static string GeolocationLng
        {
            get => Preferences.Get(nameof(GeolocationLng), string.Empty, KeyGeolocationLng);
            set => Preferences.Set(nameof(GeolocationLng), value, KeyGeolocationLng);
        }

        public static void RemoveGeolocationLat()
        {
            GeolocationLat = string.Empty;
            Preferences.Remove(nameof(GeolocationLat));
        }

        public static void RemoveGeolocationLng()
        {
            GeolocationLng = string.Empty;
            Preferences.Remove(nameof(GeolocationLng));
        }

        /// <summary>
        /// Reads 0 until first set. Changes are not checked against any range here.
        /// </summary>
        public static int Credits
        {
            get => Preferences.Get(nameof(Credits), default(int), KeyCredits);
            set => Preferences.Set(nameof(Credits), value, KeyCredits);
        }

        public static int CreditsShare
        {
            get => Preferences.Get(nameof(CreditsShare), default(int), KeyCreditsShare);
            set => Preferences.Set(nameof(CreditsShare), value, KeyCreditsShare);
        }



        public static bool IsNotificationsSoundDisabled
        {
            get => Preferences.Get(nameof(IsNotificationsSoundDisabled), default(bool), KeyIsNotificationsSoundDisabled);
            set => Preferences.Set(nameof(IsNotificationsSoundDisabled), value, KeyIsNotificationsSoundDisabled);
        }

        public static bool IsDebug
        {
            get => Preferences.Get(nameof(IsDebug), default(bool), KeyIsDebug);
            set => Preferences.Set(nameof(IsDebug), value, KeyIsDebug);
        }

        public static bool IsWebTracking
        {
            get => Preferences.Get(nameof(IsWebTracking), default(bool), KeyIsWebTracking);
            set => Preferences.Set(nameof(IsWebTracking), value, KeyIsWebTracking);
        }

        public static bool HasPhotoWithFace
        {
            get => Preferences.Get(nameof(HasPhotoWithFace), default(bool), KeyHasPhotoWithFace);
            set => Preferences.Set(nameof(HasPhotoWithFace), value, KeyHasPhotoWithFace);
        }

        public static bool IsBillingEnabled
        {
            get => Preferences.Get(nameof(IsBillingEnabled), default(bool), KeyBillingEnabled);
            set => Preferences.Set(nameof(IsBillingEnabled), value, KeyBillingEnabled);
        }

        public static bool IsEroClubMember
        {
            get => Preferences.Get(nameof(IsEroClubMember), default(bool), KeyEroClubMember);
            set => Preferences.Set(nameof(IsEroClubMember), value, KeyEroClubMember);
        }

        public static bool IsForeigner
        {
            get => Preferences.Get(nameof(IsForeigner), default(bool), KeyForeigner);
            set => Preferences.Set(nameof(IsForeigner), value, KeyForeigner);
        }

        /// <summary>
        /// Persisted flag that stays set until something writes false. Its companion timestamp is
        /// stored separately in HasNewMessagesUpdatedAt.
        /// </summary>
        public static bool HasNewMessages
        {
            get => Preferences.Get(nameof(HasNewMessages), default(bool), KeyHasNewMessages);
            set => Preferences.Set(nameof(HasNewMessages), value, KeyHasNewMessages);
        }

        /// <summary>
        /// An unset value reads as one year before the current UTC time, computed again on every
        /// read. For example, an "older than 7 days" check treats a missing timestamp as expired.
        /// The other DateTime properties in this class use the same default.
        /// </summary>
        public static DateTime HasNewMessagesUpdatedAt
        {
            get => Preferences.Get(nameof(HasNewMessagesUpdatedAt), DateTime.UtcNow.AddYears(-1), KeyHasNewMessagesUpdatedAt);
            set => Preferences.Set(nameof(HasNewMessagesUpdatedAt), value, KeyHasNewMessagesUpdatedAt);
        }

        public static DateTime MessageSummaryLastUpdatedAt
        {
            get => Preferences.Get(nameof(MessageSummaryLastUpdatedAt), DateTime.UtcNow.AddYears(-1), KeyMessageSummaryLastUpdatedAt);
            set => Preferences.Set(nameof(MessageSummaryLastUpdatedAt), value, KeyMessageSummaryLastUpdatedAt);
        }

        public static DateTime DontWantToCommunicateInfoPopupLastShownAt
        {
            get => Preferences.Get(nameof(DontWantToCommunicateInfoPopupLastShownAt), DateTime.UtcNow.AddYears(-1), KeyDontWantToCommunicateInfoPopupLastShownAt);
            set => Preferences.Set(nameof(DontWantToCommunicateInfoPopupLastShownAt), value, KeyDontWantToCommunicateInfoPopupLastShownAt);
        }

        public static DateTime HelloInfoPopupLastShownAt
        {
            get => Preferences.Get(nameof(HelloInfoPopupLastShownAt), DateTime.UtcNow.AddYears(-1), KeyHelloInfoPopupLastShownAt);
            set => Preferences.Set(nameof(HelloInfoPopupLastShownAt), value, KeyHelloInfoPopupLastShownAt);
        }

        public static DateTime HasQuestionGameNewCardsUpdatedAt
        {
            get => Preferences.Get(nameof(HasQuestionGameNewCardsUpdatedAt), DateTime.UtcNow.AddYears(-1), KeyHasQuestionGameNewCardsUpdatedAt);
            set => Preferences.Set(nameof(HasQuestionGameNewCardsUpdatedAt), value, KeyHasQuestionGameNewCardsUpdatedAt);
        }

        public static DateTime IsInterestedInDatingUpdatedAt
        {
            get => Preferences.Get(nameof(IsInterestedInDatingUpdatedAt), DateTime.UtcNow.AddYears(-1), KeyIsInterestedInDatingUpdatedAt);
            set => Preferences.Set(nameof(IsInterestedInDatingUpdatedAt), value, KeyIsInterestedInDatingUpdatedAt);
        }

        public static DateTime ShowWatchersPopupUpdatedAt
        {
            get => Preferences.Get(nameof(ShowWatchersPopupUpdatedAt), DateTime.UtcNow.AddYears(-1), KeyShowWatchersPopupUpdatedAt);
            set => Preferences.Set(nameof(ShowWatchersPopupUpdatedAt), value, KeyShowWatchersPopupUpdatedAt);
        }

        public static DateTime QuestionGameUploadPhotoPopupUpdatedAt
        {
            get => Preferences.Get(nameof(QuestionGameUploadPhotoPopupUpdatedAt), DateTime.UtcNow.AddYears(-1), KeyQuestionGameUploadPhotoPopupUpdatedAt);
            set => Preferences.Set(nameof(QuestionGameUploadPhotoPopupUpdatedAt), value, KeyQuestionGameUploadPhotoPopupUpdatedAt);
        }

        /// <summary>
        /// When unset, this reads as a past moment, so a test like "suspended until later than now"
        /// finds no active suspension.
        /// </summary>
        public static DateTime NotificationAlertSuspendedUntil
        {
            get => Preferences.Get(nameof(NotificationAlertSuspendedUntil), DateTime.UtcNow.AddYears(-1), KeyNotificationAlertSuspendedUntil);
            set => Preferences.Set(nameof(NotificationAlertSuspendedUntil), value, KeyNotificationAlertSuspendedUntil);
        }

        public static bool HasImportantNewsfeedEntries
        {
            get => Preferences.Get(nameof(HasImportantNewsfeedEntries), default(bool), KeyHasImportantNewsfeedEntries);
            set => Preferences.Set(nameof(HasImportantNewsfeedEntries), value, KeyHasImportantNewsfeedEntries);
        }

        /// <summary>
        /// Resets only the base VIP flag. IsVipDiamond, IsVipGold, IsVipSilver and IsVipShare keep
        /// their stored values, both here and in Truncate.
        /// </summary>
        public static void RemoveIsVip()
        {
            IsVip = false;
            Preferences.Remove(nameof(IsVip));
        }

        public static bool IsVip
        {
            get => Preferences.Get(nameof(IsVip), default(bool), KeyIsVip);
            set => Preferences.Set(nameof(IsVip), value, KeyIsVip);
        }

        public static bool IsVipDiamond
        {
            get => Preferences.Get(nameof(IsVipDiamond), default(bool), KeyIsVipDiamond);
            set => Preferences.Set(nameof(IsVipDiamond), value, KeyIsVipDiamond);
        }

        public static bool IsVipGold
        {
            get => Preferences.Get(nameof(IsVipGold), default(bool), KeyIsVipGold);
            set => Preferences.Set(nameof(IsVipGold), value, KeyIsVipGold);

        }

        public static bool IsVipSilver
        {
            get => Preferences.Get(nameof(IsVipSilver), default(bool), KeyIsVipSilver);
            set => Preferences.Set(nameof(IsVipSilver), value, KeyIsVipSilver);
        }

        public static bool IsVipShare
        {
            get => Preferences.Get(nameof(IsVipShare), default(bool), KeyIsVipShare);
            set => Preferences.Set(nameof(IsVipShare), value, KeyIsVipShare);
        }

        public static string Token
        {
            get => Preferences.Get(nameof(Token), string.Empty, KeyToken);
            set => Preferences.Set(nameof(Token), value, KeyToken);
        }

        /// <summary>
        /// Stored independently of AppTheme; nothing in this class keeps the two in step.
        /// </summary>
        public static bool IsDarkModeEnabled
        {
            get => Preferences.Get(nameof(IsDarkModeEnabled), false, KeyIsDarkModeEnabled);
            set => Preferences.Set(nameof(IsDarkModeEnabled), value, KeyIsDarkModeEnabled);
        }

        /// <summary>
        /// Shares the Token container but uses the key "AdsId", so writing one of these two
        /// properties leaves the other unchanged.
        /// </summary>
        public static string AdsId
        {
            get => Preferences.Get(nameof(AdsId), string.Empty, KeyToken);
            set => Preferences.Set(nameof(AdsId), value, KeyToken);
        }

        public static void RemoveLocale()
        {
            Locale = string.Empty;
            Preferences.Remove(nameof(Locale));
        }

        public static string Locale
        {
            get => Preferences.Get(nameof(Locale), string.Empty, KeyLocale);
            set => Preferences.Set(nameof(Locale), value, KeyLocale);
        }

        public static string AuthEmail
        {
            get => Preferences.Get(nameof(AuthEmail), string.Empty, KeyAuthEmail);
            set => Preferences.Set(nameof(AuthEmail), value, KeyAuthEmail);
        }

        public static int Sex
        {
            get => Preferences.Get(nameof(Sex), default(int), KeySex);
            set => Preferences.Set(nameof(Sex), value, KeySex);
        }

        /// <summary>
        /// Shares the Sex container under its own key "Pricing", and reads 0 until set.
        /// </summary>
        public static int Pricing
        {
            get => Preferences.Get(nameof(Pricing), 0, KeySex);
            set => Preferences.Set(nameof(Pricing), value, KeySex);
        }

        /// <summary>
        /// Derived from Sex rather than stored. For example, Sex 1 gives 2, Sex 2 gives 1, and an
        /// unset Sex of 0 (or any other value) gives 1.
        /// </summary>
        public static int OppositeSex => Sex == 1 ? 2 : 1;

        public static int Age
        {
            get => Preferences.Get(nameof(Age), default(int), KeyAge);
            set => Preferences.Set(nameof(Age), value, KeyAge);
        }

        /// <summary>
        /// True only for ages 18 through 70 inclusive. For example, 17 gives false, 18 and 70 give
        /// true, 71 gives false, and an unset age of 0 gives false.
        /// </summary>
        public static bool Adult => Age >= 18 && !(Age > 70);

        public static int CityId
        {
            get => Preferences.Get(nameof(CityId), default(int), KeyCityId);
            set => Preferences.Set(nameof(CityId), value, KeyCityId);
        }

        public static void RemoveTagName()
        {
            TagName = string.Empty;
            Preferences.Remove(nameof(TagName));
        }

        public static void RemoveTagSearch()
        {
            TagSearch = string.Empty;
            Preferences.Remove(nameof(TagSearch));
        }

        public static string TagName
        {
            get => Preferences.Get(nameof(TagName), string.Empty, KeyTagName);
            set => Preferences.Set(nameof(TagName), value, KeyTagName);
        }

        public static string TagSearch
        {
            get => Preferences.Get(nameof(TagSearch), string.Empty, KeyTagSearch);
            set => Preferences.Set(nameof(TagSearch), value, KeyTagSearch);
        }

        public static void RemoveLastThreadId()
        {
            LastThreadId = string.Empty;
            Preferences.Remove(nameof(LastThreadId));
        }

        public static string LastThreadId
        {
            get => Preferences.Get(nameof(LastThreadId), string.Empty, KeyLastThreadId);
            set => Preferences.Set(nameof(LastThreadId), value, KeyLastThreadId);
        }

        public static void RemoveLastAlbumId()
        {
            LastAlbumId = string.Empty;
            Preferences.Remove(nameof(LastAlbumId));
        }

        public static string LastAlbumId
        {
            get => Preferences.Get(nameof(LastAlbumId), string.Empty, KeyLastAlbumId);
            set => Preferences.Set(nameof(LastAlbumId), value, KeyLastAlbumId);
        }

        public static void RemoveLastAlbumName()
        {
            LastAlbumName = string.Empty;
            Preferences.Remove(nameof(LastAlbumName));
        }

        public static string LastAlbumName
        {
            get => Preferences.Get(nameof(LastAlbumName), string.Empty, KeyLastAlbumName);
            set => Preferences.Set(nameof(LastAlbumName), value, KeyLastAlbumName);
        }

        public static void RemoveIsAppSleeping()
        {
            IsAppSleeping = false;
            Preferences.Remove(nameof(IsAppSleeping));
        }

        public static bool IsAppSleeping
        {
            get => Preferences.Get(nameof(IsAppSleeping), default(bool), KeyIsAppSleeping);
            set => Preferences.Set(nameof(IsAppSleeping), value, KeyIsAppSleeping);
        }

        /// <summary>
        /// When unset, this reads as a past moment, so a check of whether the next request is due
        /// treats it as already due.
        /// </summary>
        public static DateTime RateAppRequestNextOccurrence
        {
            get => Preferences.Get(nameof(RateAppRequestNextOccurrence), DateTime.UtcNow.AddYears(-1), KeyRateAppRequestNextOccurrence);
            set => Preferences.Set(nameof(RateAppRequestNextOccurrence), value, KeyRateAppRequestNextOccurrence);
        }

        /// <summary>
        /// Stored as the enum's name text, produced by ToString, and turned back into the enum with
        /// Enum.Parse. When nothing is stored, the default text is the name of None, which parses
        /// back to None.
        /// </summary>
        public static RestrictedArea Restrictions
        {
            get
            {
                try
                {
                    return (RestrictedArea)Enum.Parse(typeof(RestrictedArea), Preferences.Get(nameof(Restrictions), RestrictedArea.None.ToString(), KeyRestrictions));
                }
                catch
                {
                    // Any parse failure falls back to None instead of throwing. Examples are a
                    // name that no longer exists in the enum or text written by other code.
                    return RestrictedArea.None;
                }
            }
            // Saves the ToString text, so renaming an enum member changes what later reads can
            // parse.
            set => Preferences.Set(nameof(Restrictions), value.ToString(), KeyRestrictions);
        }

        public static bool IsChristmasSeasonOn
        {
            get => Preferences.Get(nameof(IsChristmasSeasonOn), default(bool), KeyIsChristmasSeasonOn);
            set => Preferences.Set(nameof(IsChristmasSeasonOn), value, KeyIsChristmasSeasonOn);
        }

        public static bool IsMessageSummaryEnabled
        {
            get => Preferences.Get(nameof(IsMessageSummaryEnabled), default(bool), KeyIsMessageSummaryEnabled);
            set => Preferences.Set(nameof(IsMessageSummaryEnabled), value, KeyIsMessageSummaryEnabled);
        }

        public static bool IsProfileComplete
        {
            get => Preferences.Get(nameof(IsProfileComplete), default(bool), KeyIsProfileComplete);
            set => Preferences.Set(nameof(IsProfileComplete), value, KeyIsProfileComplete);
        }

        /// <summary>
        /// Stored as its underlying int and read back with a cast. An unset value gives the member
        /// equal to 0, and an int with no named member is returned as is, without an error.
        /// </summary>
        public static AdsVisibility AdsVisibility
        {
            get => (AdsVisibility)Preferences.Get(nameof(AdsVisibility), default(int), KeyAdsVisibility);
            set => Preferences.Set(nameof(AdsVisibility), (int)value, KeyAdsVisibility);
        }

        /// <summary>
        /// Uses the same int storage as AdsVisibility. RemoveAppTheme, and therefore Truncate,
        /// resets it to the enum's zero value.
        /// </summary>
        public static AppTheme AppTheme
        {
            get => (AppTheme)Preferences.Get(nameof(AppTheme), default(int), KeyAppTheme);
            set => Preferences.Set(nameof(AppTheme), (int)value, KeyAppTheme);
        }

        public static void RemoveAppTheme()
        {
            AppTheme = default(AppTheme);
            Preferences.Remove(nameof(AppTheme));
        }

        /// <summary>
        /// Reads 2 when unset rather than 0, so a device that never stored a version is treated as
        /// version 2.
        /// </summary>
        public static int QuestionGameVersion
        {
            get => Preferences.Get(nameof(QuestionGameVersion), 2, KeyQuestionGameVersion);
            set => Preferences.Set(nameof(QuestionGameVersion), value, KeyQuestionGameVersion);
        }
    }


}
