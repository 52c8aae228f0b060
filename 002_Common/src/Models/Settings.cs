using Common.Helpers;
using Common.Models.Locale;
using Common.Services;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace Common.Models
{
    public static class SafeSettings
    {
        public static Version AndroidVersion { get; } = new Version(2, 229, 0, 0);

        public const string Domain = "valdetec.example";
        public const string AppName = "valdetec";
        public const string HostLocaleDefault = "//mx.valdetec.example";
    }

    public static class Settings
    {
        public static bool IsRunningDebugMode { get; } =
#if DEBUG
            true;
#else
            false;
#endif
        public static readonly bool IsTabletOrDesktop = Device.Idiom == TargetIdiom.Tablet || Device.Idiom == TargetIdiom.Desktop;

        public const string Domain = "valdetec.example";
        public const string Email = "android@valdetec.example";
        public const string ContactEmail = "contact@valdetec.example";
        public const string ContactPhone = "+00000000000";
        public const bool Debug = false;
        public const string HostLocaleDefault = "//mx.valdetec.example";
        public const string HostLocaleFormat = "//mx-{0}.valdetec.example";
        public const string AuthHost = "//mano.valdetec.example";
        public const string FullVersionHost = "//ax.valdetec.example";
        public const string InAppBillHost = "//inappbill.valdetec.example";
        public const string AdHost = "//rkl.valdetec.example";
        public const string SchemaHttp = "http";
        public const string SchemaHttps = "https";
        public const int BlurMaxRadius = 10;
        public const int BlurMaxSigma = 20;
        public const double PlaceholderImageWidth = 30;
        public const double PlaceholderLargeImageWidth = 75;
        public const string AppName = "valdetec";
        public const string AppSchema = "dr";

        public const string OsApple = "apple";
        public const string OsAndroid = "android";
        public const string OsHuawei = "huawei";
        public const string OsUwp = "uwp";

        // Auth urls
        public const string SocialAuthUrl = AuthHost + "/externalapplogin/";
        public const string WebsyncUrl = "//websync.valdetec.example/websync.ashx";

        // Images
        public const string HostStaticPath = "/images/app";
        public const string HostStatic = "//img.valdetec.example";
        public const string HostGiphy = "//i.giphy.com";
        public const string GoogleCdnServer = "https://img-valdetec-example.cdn.ampproject.org/i/img.valdetec.example/";
        public const string MediaDirectory = "Valdetec.lt";

        public const string WebSyncChannelFormat = "/app{0}";
        public const int HttpTimeoutSeconds = 30;
        public const int HttpTimeoutStreamSeconds = 300;
        public const double ProfileImageWidth = 500;
        public const double ProfileImageHeight = 750;

        public const int MessageTextLength = 1500;

        public const string StickerPrefix = "[";
        public const string StickerPostfix = "]";
        public static readonly string RegexSticker =
            "^" + Regex.Escape(StickerPrefix) + @"((?<pack>\d+)-(?<name>\d+))" + Regex.Escape(StickerPostfix) + "$";

        public const int RestServiceResiliencyNumberOfTries = 3;
        public const int RestServiceResiliencyDelayBetweenTries = 3000;

        public static Version AppVersion
        {
            get
            {
                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        return new Version(2, 222, 0, 0);
                    case Device.Android:
                        return SafeSettings.AndroidVersion;
                    default:
                        return new Version(2, 11, 0, 0);
                }
            }
        }

        public static string MarketPlaceUrl
        {
            get
            {
                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        return "itms://itunes.apple.com/lt/app/valdetec/id0000000000?mt=8";
                    case Device.Android:
                        return "market://details?id=com.example.app";
                    default:
                        return null;
                }
            }
        }

        public static readonly bool IsDbCacheEnabled =
            Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android;

        public static readonly bool IsNotificationsEnabled =
            Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android;

        public static readonly bool IsGeolocationEnabled =
            Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android ||
            Device.RuntimePlatform == Device.UWP;

        public static readonly bool IsDebugLogEnabled = Debug;

        public static readonly int PerPage = 12;

        public static string DefaultTitle
        {
            get { return ""; }
        }

        public static readonly List<long> ExternalTestersIds = new List<long>
        {
            3381250,
            2945250,
        };

        public static readonly List<long> ValdetecMainAdminIds = new List<long>
        {
            555555,
            999999
        };

        public static string Host
        {
            get
            {
                return string.IsNullOrEmpty(Translation.Locale)
                    ? StringHelpers.FixSchema(HostLocaleDefault, SchemaHttps)
                    : string.Format(StringHelpers.FixSchema(HostLocaleFormat, SchemaHttps), Translation.Locale);
            }
        }

        public static string HostNoSchema
        {
            get
            {
                return string.IsNullOrEmpty(Translation.Locale)
                    ? HostLocaleDefault
                    : string.Format(HostLocaleFormat, Translation.Locale);
            }
        }

        public static string Os
        {
            get { return DependencyService.Get<IDeviceInfo>().Os; }
        }

        public static bool IsHuaweiRuntimeSubPlatform => Os == OsHuawei;

        public static readonly TimeSpan ImageCacheValidity = TimeSpan.FromDays(30);

        public static readonly Dictionary<AdBannerSizeType, Size> AdBannerDimensions =
            new Dictionary<AdBannerSizeType, Size>
            {
                { AdBannerSizeType.Size300X280, new Size(320, 280) }
            };

        public const long ValdetecSupportAdminId = 4551753;
        public const int QuickieSuggestionVisibleFrom = 8;
        public const int MinimumDelayBetweenEvents = 10000000;
        public const int ThreadSummaryMessageLimit = 31;
    }
}
