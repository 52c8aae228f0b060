/*
 * Holds the signed-in user's profile and account state: identity, location, VIP tiers, ad
 * settings, credits, restrictions, popup flags and theme. MessagePack writes it with the integer
 * keys 0 to 39, and two computed members are kept out of that data.
 */
using Common.Helpers;
using Common.Models;
using MessagePack;
using Newtonsoft.Json;
using System;
using Xamarin.Essentials;

namespace Common.DataModels
{
    /// <summary>
    /// With integer keys MessagePack writes the object as an array indexed by key, so changing or
    /// reusing a number breaks data written before the change; a new member takes the next free
    /// number, 40.
    /// </summary>
    [MessagePackObject(false)]
    public class NavigationUserItem
    {
        [Key(0)]
        public int Id { get; set; }
        [Key(1)]
        public int Sex { get; set; }
        [Key(2)]
        public int Age { get; set; }
        [Key(3)]
        public int CityId { get; set; }
        [Key(4)]
        public Location Location { get; set; }
        [Key(5)]
        public string Name { get; set; }
        [Key(6)]
        public string Photo { get; set; }
        [Key(7)]
        public bool HasPhotoWithFace { get; set; }
        [Key(8)]
        public bool IsEroClubMember { get; set; }
        [Key(9)]
        public bool IsVipShare { get; set; }
        [Key(10)]
        public bool IsBillingEnabled { get; set; }
        [Key(11)]
        public bool IsProfileComplete { get; set; }
        [Key(12)]
        public bool IsVipDiamond { get; set; }
        [Key(13)]
        public bool IsVipGold { get; set; }
        [Key(14)]
        public bool IsVipSilver { get; set; }
        [Key(15)]
        public bool IsAdsEnabled { get; set; }
        [Key(16)]
        public int AdsIndex { get; set; }
        [Key(17)]
        public bool IsAdnetAdsEnabled { get; set; }
        [Key(18)]
        public bool IsInterstitialAdsEnabled { get; set; }
        [Key(19)]
        public RestrictedArea Restrictions { get; set; }
        [Key(20)]
        public int Credits { get; set; }
        [Key(21)]
        public CreditsShareType CreditsShare { get; set; }
        [Key(22)]
        public string Ident { get; set; }
        [Key(23)]
        public string CookieToken { get; set; }
        [Key(24)]
        public UserState State { get; set; }
        [Key(25)]
        public bool IsForeigner { get; set; }
        [Key(26)]
        public bool ShowRateAppRequest { get; set; }
        [Key(27)]
        public bool ShowWatchersPopup { get; set; }
        [Key(28)]
        public int WatchersCount { get; set; }
        [Key(29)]
        public bool ShowVipSilver3Popup { get; set; }
        [Key(30)]
        public int BannersUpdated { get; set; }
        [Key(31)]
        public AppTheme AppTheme { get; set; }
        [Key(32)]
        public DateTime Registered { get; set; }
        [Key(33)]
        public bool IsImportFacebookPhotosEnabled { get; set; }
        [Key(34)]
        public bool IsWebViewAdsEnabled { get; set; }
        [Key(35)]
        public bool IsAppExpired { get; set; }
        [Key(36)]
        public AdsVisibility AdsVisibility { get; set; }
        [Key(37)]
        public MembershipPricing MembershipPricing { get; set; }
        [Key(38)]
        public bool IsMessageSummaryEnabled { get; set; }
        [Key(39)]
        public bool IsGalleryEmpty { get; set; }

        /// <summary>
        /// Computed and excluded from both JSON and MessagePack. With Name null and Age 0 it gives
        /// ", 0", since string.Format writes null as empty.
        /// </summary>
        [JsonIgnore]
        [IgnoreMember]
        public string Title => string.Format("{0}, {1}", Name, Age);
        /// <summary>
        /// True when any one of the three VIP tier flags is set. Only MessagePack skips it;
        /// Newtonsoft still writes this read-only property into JSON.
        /// </summary>
        [IgnoreMember]
        public bool IsVip => IsVipDiamond || IsVipGold || IsVipSilver;
    }
}
