/*
 * Defines the app's named colors. Each is a pair of a background color and the text color to draw
 * on it, parsed from hex strings once when the type is initialized. Within each ramp the lighter
 * shades pair with near-black #212122 text and the darker shades with white; for example, Grey300
 * uses dark text while Grey400 switches to white. Unsuffixed names such as Black, Grey, Red and
 * Green are aliases that point at the same instance as one of the shades.
 */
using Xamarin.Forms;

namespace Common.Models
{
    public static class ColorPalette
    {
        public static readonly ColorPaletteColor White = new ColorPaletteColor("#ffffff", "#212122");
        public static readonly ColorPaletteColor Black800 = new ColorPaletteColor("#424242", "#ffffff");
        public static readonly ColorPaletteColor Black900 = new ColorPaletteColor("#212122", "#ffffff");
        /// <summary>
        /// Shares the Black900 instance, so both names give identical values. Because
        /// ColorPaletteColor has public setters, changing a property through one alias also changes
        /// it for the other.
        /// </summary>
        public static readonly ColorPaletteColor Black = Black900;

        public static readonly ColorPaletteColor Grey50 = new ColorPaletteColor("#fafafa", "#212122");
        public static readonly ColorPaletteColor Grey100 = new ColorPaletteColor("#f5f5f5", "#212122");
        public static readonly ColorPaletteColor Grey200 = new ColorPaletteColor("#eeeeee", "#212122");
        public static readonly ColorPaletteColor Grey300 = new ColorPaletteColor("#e0e0e0", "#212122");
        public static readonly ColorPaletteColor Grey400 = new ColorPaletteColor("#bdbdbd", "#ffffff");
        public static readonly ColorPaletteColor Grey450 = new ColorPaletteColor("#cccccc", "#ffffff");
        public static readonly ColorPaletteColor Grey500 = new ColorPaletteColor("#9e9e9e", "#ffffff");
        public static readonly ColorPaletteColor Grey600 = new ColorPaletteColor("#757575", "#ffffff");
        public static readonly ColorPaletteColor Grey700 = new ColorPaletteColor("#616161", "#ffffff");
        /// <summary>
        /// Grey800 holds the same values as Black800 but is a separate instance, so setting one
        /// does not affect the other.
        /// </summary>
        public static readonly ColorPaletteColor Grey800 = new ColorPaletteColor("#424242", "#ffffff");
        public static readonly ColorPaletteColor Grey900 = new ColorPaletteColor("#212121", "#ffffff");
        public static readonly ColorPaletteColor Grey = Grey500;

        /// <summary>
        /// Red shades 50 to 200 carry dark text, and 300 upward carry white.
        /// </summary>
        public static readonly ColorPaletteColor Red50 = new ColorPaletteColor("#fde7f0", "#212122");
        public static readonly ColorPaletteColor Red100 = new ColorPaletteColor("#fbd0e2", "#212122");
        public static readonly ColorPaletteColor Red200 = new ColorPaletteColor("#f9b8d3", "#212122");
        public static readonly ColorPaletteColor Red300 = new ColorPaletteColor("#f589b6", "#ffffff");
        public static readonly ColorPaletteColor Red400 = new ColorPaletteColor("#f25a99", "#ffffff");
        public static readonly ColorPaletteColor Red500 = new ColorPaletteColor("#ee2a7b", "#ffffff");
        public static readonly ColorPaletteColor Red600 = new ColorPaletteColor("#bd0f58", "#ffffff");
        public static readonly ColorPaletteColor Red = Red500;

        public static readonly ColorPaletteColor Yellow = new ColorPaletteColor("#fff176", "#212122");
        public static readonly ColorPaletteColor Orange = new ColorPaletteColor("#fde019", "#212122");


        /// <summary>
        /// Green shades 50 to 300 carry dark text, and 400 upward carry white.
        /// </summary>
        public static readonly ColorPaletteColor Green50 = new ColorPaletteColor("#ccffdd", "#212122");
        public static readonly ColorPaletteColor Green100 = new ColorPaletteColor("#80ffaa", "#212122");
        public static readonly ColorPaletteColor Green200 = new ColorPaletteColor("#33ff77", "#212122");
        public static readonly ColorPaletteColor Green300 = new ColorPaletteColor("#00ff55", "#212122");
        public static readonly ColorPaletteColor Green400 = new ColorPaletteColor("#00cc44", "#ffffff");
        public static readonly ColorPaletteColor Green500 = new ColorPaletteColor("#00ae3a", "#ffffff");
        public static readonly ColorPaletteColor Green600 = new ColorPaletteColor("#00802b", "#ffffff");
        public static readonly ColorPaletteColor Green = Green500;

        public static readonly ColorPaletteColor LightBlue =
            new ColorPaletteColor("#bbdefb", "#212122");

        public static readonly ColorPaletteColor Blue = new ColorPaletteColor("#00aeef", "#ffffff");

        public static readonly ColorPaletteColor Facebook =
            new ColorPaletteColor("#4267b2", "#ffffff");

        public static readonly ColorPaletteColor Google = new ColorPaletteColor("#e0e0e0", "#212122");

        public static readonly ColorPaletteColor BackgroundLight =
            new ColorPaletteColor("#00aeef", "#ffffff");

        /// <summary>
        /// The only entry whose text color is pure black #000000 rather than #212122.
        /// </summary>
        public static readonly ColorPaletteColor
            BackgroundLightAlt = new ColorPaletteColor("#ffffff", "#000000");

        public static readonly ColorPaletteColor BackgroundDark =
            new ColorPaletteColor("#424242", "#ffffff");

        public static readonly ColorPaletteColor BackgroundDarkAlt =
            new ColorPaletteColor("#757575", "#ffffff");
    }

    /// <summary>
    /// Pairs a background color with the foreground text color meant for it. Both properties are
    /// publicly settable, so setting one on an instance shared through a palette field changes it
    /// for every reader of that field.
    /// </summary>
    public class ColorPaletteColor
    {
        /// <summary>
        /// Leaves both properties at their default value, for callers that assign them afterwards.
        /// </summary>
        public ColorPaletteColor()
        {
        }

        /// <summary>
        /// Both arguments go through Color.FromHex, so they must be hex color strings such as
        /// "#ffffff".
        /// </summary>
        public ColorPaletteColor(string background, string text)
        {
            Background = Color.FromHex(background);
            Text = Color.FromHex(text);
        }

        public Color Background { get; set; }
        public Color Text { get; set; }
    }
}
