/*
 * Builds image, audio and GIF URLs on a shared media host and unescapes text. Stored names are
 * spread over directories taken from their leading characters. Sized variants insert an action
 * segment and a WxH segment ahead of the path, with the sizes passed through _Value, which doubles
 * them by default. Missing or default images fall back to DefaultImg or DefaultGalleryImg, which
 * build bundled app image URLs through Static. Dark-mode and gender choices read global
 * PropertyStorage state at call time.
 */
using Common.Models;
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Common.Helpers
{
    public static class Media
    {
        /// <summary>
        /// Matches a backslash, u or U, and exactly four hex digits; group 1 holds the digits, so
        /// each match fits in one UTF-16 char.
        /// </summary>
        public const string RegexPattern = @"\\[Uu]([0-9A-Fa-f]{4})";
        /// <summary>
        /// Numeric HTML character references: group 1 holds hex digits after &amp;#x and group 2
        /// holds decimal digits; exactly one of them is non-empty per match.
        /// </summary>
        public const string HtmlEntityPattern = @"&#(?:x([0-9A-Fa-f]+)|([0-9]+));";

        public const int GenderFemale = 1;
        public const int GenderMale = 2;

        public const string ActionCrop = "crop";
        public const string ActionProfile = "profile";
        public const string ActionBlur = "blur";
        public const string ActionPreview = "preview";

        private const string TypeDefaultImgInactive = "inactive";

        /// <summary>
        /// Written by _Value in place of a missing dimension, e.g. width 100 with no height gives
        /// 200x-.
        /// </summary>
        private const string Empty = "-";
        private const string Ext = "";

        /// <summary>
        /// Multiplier applied to pixel sizes by _Value when scaling is on, and by DefaultImg.
        /// </summary>
        private const double Scale = 2;

        /// <summary>
        /// Recomputed on each access by passing the host through FixSchema with http as the schema.
        /// </summary>
        private static string Server => "//img.media.example".FixSchema("http");

        public static string Message(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return string.Empty;
            }

            try
            {
                var first = Regex.Replace(input.Trim(), RegexPattern, m => char.ToString((char)ushort.Parse(m.Groups[1].Value, NumberStyles.AllowHexSpecifier)));

                try
                {
                    return Regex.Replace(first, HtmlEntityPattern, m =>
                    {
                        var hex = m.Groups[1].Value;
                        var dec = m.Groups[2].Value;

                        // ConvertFromUtf32 turns code points above U+FFFF into a surrogate pair.
                        // It throws for surrogate values or values beyond U+10FFFF, as
                        // Convert.ToInt32 does for digits too large for an int, and either failure
                        // lands in the catch below.
                        return char.ConvertFromUtf32(!string.IsNullOrEmpty(hex)
                            ? Convert.ToInt32(hex, 16)
                            : Convert.ToInt32(dec, 10));
                    });
                }
                catch
                {
                    return first;
                }
            }
            catch (Exception e)
            {
                Reports.Exception(e);

                return input;
            }
        }

        /// <summary>
        /// True for any string starting with http in any letter case, which also covers https; null
        /// or empty gives false.
        /// </summary>
        public static bool IsAbsolute(this string url)
        {
            return !string.IsNullOrEmpty(url) && 
                   (url.ToLower().StartsWith("http", StringComparison.Ordinal) || url.ToLower().StartsWith("https", StringComparison.Ordinal));
        }

        /// <summary>
        /// Any PropertyStorage.Sex other than GenderMale maps to female; e.g. a male user with pose
        /// 3 gets verify_pose_male_3.jpg.
        /// </summary>
        public static string VerifyPose(int pose)
        {
            var sex = PropertyStorage.Sex == GenderMale ? "male" : "female";

            return $"verify_pose_{sex}_{pose}.jpg";
        }

        /// <summary>
        /// The width becomes the file name, so 200 yields /media/{name}/200.gif on the https host.
        /// </summary>
        public static string Giphy(this string name, int width = 200)
        {
            return "//i.giphy.com".FixSchema("https") + "/media/" + name + $"/{width}.gif";
        }

        public static string Smile(long pack, long name)
        {
            return Server + "/images/ikoneles/pack/" + pack.ToString() + "/" + name.ToString() + ".gif";
        }

        /// <summary>
        /// Shards by the first three characters: name abcdef gives /audio/a/b/c/abcdef. Null or
        /// empty returns null; a non-empty name shorter than three characters makes Substring
        /// throw.
        /// </summary>
        public static string Audio(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            var one = name.Substring(0, 1);
            var two = name.Substring(1, 1);
            var tre = name.Substring(2, 1);

            return Server + "/audio/" + one + "/" + two + "/" + tre + "/" + name;
        }

        /// <summary>
        /// Same as Gallery with the fhd_ file prefix.
        /// </summary>
        public static string GalleryLarge(string name, double? width = null, double? height = null, string action = ActionProfile) =>
            Gallery(name, width, height, action, "fhd_");

        /// <summary>
        /// Keeps the source aspect ratio at a small width. A 600x400 image with placeholderWidth 30
        /// gives height round(30*0.667)=20, which Gallery doubles to 60x40 in the preview URL.
        /// </summary>
        public static string GalleryPlaceholder(string name, double width, double height, double placeholderWidth = 30, string prefix = "")
        {
            var ratio = height / width;
            
            return Gallery(name, placeholderWidth, Math.Round(placeholderWidth * ratio), ActionPreview, prefix);
        }

        /// <summary>
        /// An empty name falls back to DefaultGalleryImg. Otherwise the file sits under /galerija/
        /// plus one directory per leading character, e.g. abc1.jpg gives /galerija/a/b/c/abc1.jpg.
        /// With no size the plain path is returned and action and blur are ignored. With any size,
        /// _Value doubles it, and a blur segment replaces the action only when both radius and
        /// sigma are given.
        /// </summary>
        public static string Gallery(this string name, double? width = null, double? height = null, string action = ActionProfile, string prefix = "", int? blurRadius = null, int? blurSigma = null)
        {
            if (string.IsNullOrEmpty(name))
            {
                return DefaultGalleryImg(width, height, action);
            }

            var one = name.Substring(0, 1);
            var two = name.Substring(1, 1);
            var tre = name.Substring(2, 1);

            string data;
            if (width == null && height == null)
            {
                data = Server + "/galerija/" + one + "/" + two + "/" + tre + "/" + prefix + name;

                return data;
            }
            
            if (blurRadius != null && blurSigma != null)
            {
                data = Server + "/blur/" + blurRadius + "/" + blurSigma + "/" + _Value(width) + "x" + _Value(height) + "/galerija/" + one + "/" + two + "/" + tre + "/" + prefix + name;
            }
            else
            {
                data = Server + "/" + action + "/" + _Value(width) + "x" + _Value(height) + "/galerija/" + one + "/" + two + "/" + tre + "/" + prefix + name;
            }

            return data;
        }

        /// <summary>
        /// Appends Ext unless the input already ends with it; while Ext is empty the input is
        /// returned unchanged.
        /// </summary>
        private static string ApplyExtension(string input)
        {
            if (!string.IsNullOrEmpty(Ext) && !input.EndsWith(Ext))
            {
                input = input + Ext;
            }

            return input;
        }

        /// <summary>
        /// As in GalleryPlaceholder, width and height only set the ratio and placeholderWidth sets
        /// the requested size; scale is passed on to Profile.
        /// </summary>
        public static string ProfilePlaceholder(string image, long gender, double width, double height, double placeholderWidth = 30, bool scale = true)
        {
            var ratio = height / width;
            
            return Profile(image, gender, placeholderWidth, Math.Round(placeholderWidth * ratio), ActionPreview, scale);
        }

        /// <summary>
        /// Null, empty or any one-character value counts as having no real photo.
        /// </summary>
        public static bool IsDefault(string image)
        {
            return string.IsNullOrEmpty(image) || image == "1" || image == "2" || image.Length.Equals(1);
        }

        /// <summary>
        /// Default images are chosen by gender, and full http or https URLs are returned as given.
        /// Otherwise the first two characters name the directory: ab12.jpg gives
        /// /nuotraukos/dideles/ab/ab12.jpg. A trailing ?hd=true is stripped and switches to the
        /// dideles2 directory. Sizes go through _Value with the scale flag, so width 100 becomes
        /// 200 unless scale is false.
        /// </summary>
        public static string Profile(string image, long gender, double? width = null, double? height = null, string action = ActionProfile, bool scale = true, int? blurRadius = null, int? blurSigma = null)
        {
            // Computed before the default check but used only in the sized branches below.
            var w = _Value(width, scale);
            var h = _Value(height, scale);
            
            if (IsDefault(image))
            {
                return DefaultImg(gender, width, height);
            }

            if (image.StartsWith("http://", StringComparison.Ordinal) || image.StartsWith("https://", StringComparison.Ordinal))
            {
                image = ApplyExtension(image);

                return image;
            }

            string data;
            string dir = "/nuotraukos/dideles/";
            
            if (image.EndsWith("?hd=true"))
            {
                image = image.Replace("?hd=true", string.Empty);
                dir = "/nuotraukos/dideles2/";
            }

            // Needs at least two characters, which holds here because IsDefault has already sent
            // empty and one-character values to DefaultImg.
            var one = image.Substring(0, 2);
            
            if (width == null && height == null)
            {
                data = Server + dir + one + "/" + image;
                data = ApplyExtension(data);

                return data;
            }
            
            if (blurRadius != null && blurSigma != null)
            {
                data = Server + "/blur/" + blurRadius + "/" + blurSigma + "/" + w + "x" + h + dir + one + "/" + image;
            }
            else
            {
                data = Server + "/" + action + "/" + w + "x" + h + dir + one + "/" + image;
            }
            
            data = ApplyExtension(data);

            return data;
        }

        public static string DefaultGalleryImg(double? width = null, double? height = null, string action = ActionProfile) =>
            Static("/album.png", width, height, action);
        
        public static string DefaultGalleryGrayImg(double? width = null, double? height = null, string action = ActionProfile) =>
            Static("/album.gray.png", width, height, action);

        /// <summary>
        /// A non-null sex is put into the file name, e.g. 1 gives /1.album.locked.png.
        /// </summary>
        public static string AlbumLockedImg(int? sex, double? width = null, double? height = null, string action = ActionProfile) =>
            Static(sex != null ? $"/{sex}.album.locked.png" : "/album.locked.png", width, height, action);

        public static string AlbumLockedPayImg(int? sex, double? width = null, double? height = null, string action = ActionProfile) =>
            Static(sex != null ? $"/{sex}.album.locked.pay.png" : "/album.locked.pay.png", width, height, action);

        /// <summary>
        /// Returns a bare icon file name, not a URL; the three request states share the lock icon
        /// and unlisted types give an empty string.
        /// </summary>
        public static string GalleryPrivacyImg(AlbumPermissionType permissionType) =>
            permissionType == AlbumPermissionType.NeedPermission ||
            permissionType == AlbumPermissionType.RequestSent ||
            permissionType == AlbumPermissionType.RequestDenied ? "ico_lock_white.png" :
            permissionType == AlbumPermissionType.NeedToPay ? "ico_credits_white.png" :
            permissionType == AlbumPermissionType.FriendsOnly ? "ico_contacts_white.png" :
            permissionType == AlbumPermissionType.OnlyMe ? "ico_visibility_off_white.png" : string.Empty;

        public static string DefaultImgInactive(long gender, double? width = null, double? height = null, string action = ActionProfile) =>
            DefaultImg(gender, width, height, TypeDefaultImgInactive);

        /// <summary>
        /// A type yields /{gender}.{type}.png and drops index; without a type, index is appended as
        /// a query. The image is sized only when both sizes are given. They are doubled here and
        /// Static, which does not scale by default, keeps them, so 50x50 becomes crop/100x100. The
        /// action is always crop.
        /// </summary>
        public static string DefaultImg(long gender, double? width = null, double? height = null, string type = null, string index = null)
        {
            var url = type != null ? $"/{gender}.{type}.png" : $"/{gender}.png{(index != null ? $"?index={index}" : string.Empty)}";
            
            if (width != null && height != null)
            {
                return Static(url, width * Scale, height * Scale, ActionCrop);
            }

            return Static(url, null, null, ActionCrop);
        }
        
        /// <summary>
        /// The dark variant is used when either global dark mode or the dark argument is on; large
        /// picks the larger file.
        /// </summary>
        public static string PlaceholderImg(double? width = null, double? height = null, string action = ActionCrop, bool large = false, bool dark = false) =>
            Static(Models.PropertyStorage.IsDarkModeEnabled || dark ? (large ? "/placeholder.large.dark.png" : "/placeholder.dark.png") : (large ? "/placeholder.large.png" : "/placeholder.png"), width, height, action);

        public static string PlaceholderImg404(double? width = null, double? height = null, string action = ActionCrop) =>
            Static(Models.PropertyStorage.IsDarkModeEnabled ? "/placeholder.404.dark.png" : "/placeholder.404.png", width, height, action);

        /// <summary>
        /// Returns the unsized app image when both sizes are null or either is negative. A null
        /// compared with 0 is false, so one null size still produces a sized URL such as
        /// profile/-x40. Unlike the other builders, scale defaults to false.
        /// </summary>
        public static string Static(string path, double? width = null, double? height = null, string action = ActionProfile, bool scale = false)
        {
            if (width == null && height == null || width < 0 || height < 0)
            {
                return Server + "/images/app" + path;
            }

            var w = _Value(width, scale);
            var h = _Value(height, scale);
            
            return Server + "/" + action + "/" + w + "x" + h + "/images/app" + path;
        }

        /// <summary>
        /// Null becomes the dash. Otherwise the value, doubled when scale is on, is rounded by
        /// Convert.ToInt32 to the nearest integer with ties to even, so 12.25 scaled gives 24 and
        /// 12.5 unscaled gives 12.
        /// </summary>
        private static string _Value(double? data, bool scale = true) =>
            data == null ? Empty : Convert.ToInt32(data.Value * (scale ? Scale : 1)).ToString();
    }
}
