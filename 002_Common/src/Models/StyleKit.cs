/*
 * Supplies the app's theme values: colors, sizes and ready-made Xamarin.Forms styles. Most colors
 * are getters that check PropertyStorage.IsDarkModeEnabled on every read and pick one of two
 * ColorPalette entries, usually taking the background and the text color from the same entry. The
 * Style factories build a new Style on each call from those getters, so a style keeps the mode
 * that was current when it was built. Sizes are constants or static readonly values. Several
 * colors are plain static fields, set once when the type's static fields are initialized.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Common.Models
{
    /// <summary>
    /// Each ColorPalette entry used here carries a Background and a Text color. Most getter pairs
    /// below read both halves of one entry, so text stays matched to its background. The exceptions
    /// are noted where they occur.
    /// </summary>
    public static class StyleKit
    {
        /// <summary>
        /// Returns Grey800 in dark mode and Grey200 in light mode. RowHeaderBackgroundColor copies
        /// this value only once, at static initialization.
        /// </summary>
        public static Color SecondaryBackgroundColor
        {
            get
            {
                if (PropertyStorage.IsDarkModeEnabled)
                    return ColorPalette.Grey800.Background;
                else
                    return ColorPalette.Grey200.Background;
            }
        }
        /// <summary>
        /// In light mode this reads the same Grey200 entry as SecondaryBackgroundColor. In dark
        /// mode it reads Grey600's text rather than Grey800's, so the dark pair spans two palette
        /// entries.
        /// </summary>
        public static Color SecondaryTextColor
        {
            get
            {
                if (PropertyStorage.IsDarkModeEnabled)
                    return ColorPalette.Grey600.Text;
                else
                    return ColorPalette.Grey200.Text;
            }
        }
        /// <summary>
        /// Reads the BackgroundDark or BackgroundLight entry, and its text sibling just below reads
        /// the same entry in each mode.
        /// </summary>
        public static Color PrimaryThreadBackgroundColor
        {
            get
            {
                if (PropertyStorage.IsDarkModeEnabled)
                    return ColorPalette.BackgroundDark.Background;
                else
                    return ColorPalette.BackgroundLight.Background;
            }
        }
        public static Color PrimaryThreadTextColor
        {
            get
            {
                if (PropertyStorage.IsDarkModeEnabled)
                    return ColorPalette.BackgroundDark.Text;
                else
                    return ColorPalette.BackgroundLight.Text;
            }
        }
        /// <summary>
        /// Reads the Alt variants of the two thread palettes, giving a second background/text pair
        /// beside the primary thread pair.
        /// </summary>
        public static Color SecondaryThreadBackgroundColor
        {
            get
            {
                if (PropertyStorage.IsDarkModeEnabled)
                    return ColorPalette.BackgroundDarkAlt.Background;
                else
                    return ColorPalette.BackgroundLightAlt.Background;
            }
        }
        public static Color SecondaryThreadTextColor
        {
            get
            {
                if (PropertyStorage.IsDarkModeEnabled)
                    return ColorPalette.BackgroundDarkAlt.Text;
                else
                    return ColorPalette.BackgroundLightAlt.Text;
            }
        }
        /// <summary>
        /// Follows the mode only through ContentTextColor, so changing that getter changes this one
        /// too.
        /// </summary>
        public static Color ThreadTextOverBackgroundColor
        {
            get
            {
                return ContentTextColor;
            }
        }
        /// <summary>
        /// Has no mode check, so it returns Grey600's background color as a text color in both
        /// modes.
        /// </summary>
        public static Color ThreadLightTextOverBackgroundColor
        {
            get
            {
                return ColorPalette.Grey600.Background;
            }
        }
        /// <summary>
        /// Dark mode returns BackgroundDark. Light mode falls through to ContentBackgroundColor,
        /// which then yields White.Background. The early return is what makes an else branch
        /// unneeded.
        /// </summary>
        public static Color ThreadFormBackgroundColor
        {
            get
            {
                if (PropertyStorage.IsDarkModeEnabled)
                    return ColorPalette.BackgroundDark.Background;
                return ContentBackgroundColor;
            }
        }
        /// <summary>
        /// Shares Black with ContentBackgroundColor in dark mode, but uses Grey200 instead of White
        /// in light mode.
        /// </summary>
        public static Color ThreadBackgroundColor
        {
            get
            {
                if (PropertyStorage.IsDarkModeEnabled)
                    return ColorPalette.Black.Background;
                else
                    return ColorPalette.Grey200.Background;
            }
        }
        /// <summary>
        /// Read on every access by ThreadFormBackgroundColor in light mode. Read only once, at
        /// static initialization, by RowBackgroundColor.
        /// </summary>
        public static Color ContentBackgroundColor
        {
            get
            {
                if (PropertyStorage.IsDarkModeEnabled)
                    return ColorPalette.Black.Background;
                else
                    return ColorPalette.White.Background;
            }
        }
        /// <summary>
        /// The base text color for this class. It is used by ThreadTextOverBackgroundColor, by
        /// every Style factory below, and once by RowTextColor.
        /// </summary>
        public static Color ContentTextColor
        {
            get
            {
                if (PropertyStorage.IsDarkModeEnabled)
                    return ColorPalette.Black.Text;
                else
                    return ColorPalette.White.Text;
            }
        }

        /// <summary>
        /// These are const, so their values are compiled into each assembly that uses them.
        /// Changing one takes effect there only after that assembly is rebuilt.
        /// </summary>
        public const int OnlineStatusSize = 10;
        /// <summary>
        /// The heading scale steps down by 4 to H3 (27, 23, 19), then by 2 (17, 15, 13, 11). H3_5
        /// fills the step between H3 and H4.
        /// </summary>
        public const double FontSizeH1 = 27;
        public const double FontSizeH2 = 23;
        public const double FontSizeH3 = 19;
        public const double FontSizeH3_5 = 17;
        public const double FontSizeH4 = 15;
        public const double FontSizeH5 = 13;
        public const double FontSizeH6 = 11;
        /// <summary>
        /// Set to 16, one point above ContentFontSize, which resolves to 15.
        /// </summary>
        public const double MessageContentFontSize = 16;
        /// <summary>
        /// An alias of FontSizeH4 (15). Changing FontSizeH4 also changes ContentLabelStyle and
        /// SearchBarStyle.
        /// </summary>
        public const double ContentFontSize = FontSizeH4;
        public const int AcceptDeclineButtonSize = 60;
        public const int RowPadding = 5;
        public const int RowHeight = 100;
        public const int RowImageHeight = 85;
        public const int RowImageWidth = 125;

        /// <summary>
        /// Navigation icons are square at 22 by 22, and horizontal navigation images are 60 by 60.
        /// </summary>
        public const int NavigationIconWidth = 22;
        public const int NavigationIconHeight = 22;
        public const int NavigationHorizontalImageWidth = 60;
        public const int NavigationHorizontalImageHeight = 60;
        public const int NavigationRowHeight = 34;

        /// <summary>
        /// All slide-show sizes are 100, but they are separate constants, so each one can change on
        /// its own.
        /// </summary>
        public const int SlideShowImageWidth = 100;
        public const int SlideShowImageHeight = 100;
        public const int SlideShowViewHeight = 100;
        public const int SlideShowBlockWidth = 100;
        public const int SlideShowBlockHeight = 100;

        /// <summary>
        /// ButtonCornerRadius and ThreadItemCornerRadius alias this value (6), so changing it moves
        /// both. Badge and photo radii are independent of it.
        /// </summary>
        public const int BaseCornerRadius = 6;
        public const int ButtonCornerRadius = BaseCornerRadius;
        public const int ThreadItemCornerRadius = BaseCornerRadius;
        public const int BadgeCornerRadius = 10;
        public const int BadgePadding = 3;
        public const int BigPhotoCornerRadius = 18;
        public const int BigPhotoLabelCornerRadius = 12;


        /// <summary>
        /// Builds a new Style on each call. On iOS it adds a fixed HeightRequest of 35. Other
        /// platforms get only the text and background colors, so entry height is left to the
        /// platform.
        /// </summary>
        public static Style ContentEntryStyle()
        {
            if (Device.RuntimePlatform == Device.iOS)
                return new Style(typeof(Entry))
                {
                    Setters =
                    {
                        new Setter
                        {
                            // ContentTextColor and the dark-mode ternary are evaluated while the
                            // Style is built. A style that was already applied does not follow a
                            // later mode switch; a fresh call is needed.
                            Property = Entry.TextColorProperty,
                            Value = ContentTextColor
                        },
                        new Setter
                        {
                            Property = Entry.BackgroundColorProperty,
                            Value = PropertyStorage.IsDarkModeEnabled ? ColorPalette.Grey600.Background : ColorPalette.Grey100.Background
                        },
                        new Setter
                        {
                            Property = Entry.HeightRequestProperty,
                            Value = 35
                        },
                    }
                };
            else
                return new Style(typeof(Entry))
                {
                    Setters =
                    {
                        new Setter
                        {
                            Property = Entry.TextColorProperty,
                            Value = ContentTextColor
                        },
                        new Setter
                        {
                            Property = Entry.BackgroundColorProperty,
                            Value = PropertyStorage.IsDarkModeEnabled ? ColorPalette.Grey600.Background : ColorPalette.Grey100.Background
                        },
                    }
                };
        }
        /// <summary>
        /// Uses the same two setters as the non-iOS entry style: the content text color, and
        /// Grey600 or Grey100 as the background depending on the mode.
        /// </summary>
        public static Style ContentEditorStyle()
        {
            return new Style(typeof(Editor))
            {
                Setters =
                {
                    new Setter
                    {
                        Property = Editor.TextColorProperty,
                        Value = ContentTextColor
                    },
                    new Setter
                    {
                        Property = Editor.BackgroundColorProperty,
                        Value = PropertyStorage.IsDarkModeEnabled ? ColorPalette.Grey600.Background : ColorPalette.Grey100.Background
                    },
                }
            };
        }
        /// <summary>
        /// Uses the same color pair as the editor style, applied to Picker's properties.
        /// </summary>
        public static Style ContentPickerStyle()
        {
            return new Style(typeof(Picker))
            {
                Setters =
                    {
                        new Setter
                        {
                            Property = Picker.TextColorProperty,
                            Value = ContentTextColor
                        },
                        new Setter
                        {
                            Property = Picker.BackgroundColorProperty,
                            Value = PropertyStorage.IsDarkModeEnabled ? ColorPalette.Grey600.Background : ColorPalette.Grey100.Background
                        },
                    }
            };
        }
        /// <summary>
        /// The six heading label styles differ only in the FontSizeHn constant they set. H1 here is
        /// 27.
        /// </summary>
        public static Style ContentLabelStyleH1()
        {
            return new Style(typeof(Label))
            {
                Setters =
                    {
                        new Setter
                        {
                            Property = Label.TextColorProperty,
                            Value = ContentTextColor
                        },
                        new Setter
                        {
                            Property = Label.FontSizeProperty,
                            Value = FontSizeH1
                        },
                    }
            };
        }
        public static Style ContentLabelStyleH2()
        {
            return new Style(typeof(Label))
            {
                Setters =
                    {
                        new Setter
                        {
                            Property = Label.TextColorProperty,
                            Value = ContentTextColor
                        },
                        new Setter
                        {
                            Property = Label.FontSizeProperty,
                            Value = FontSizeH2
                        },
                    }
            };
        }
        public static Style ContentLabelStyleH3()
        {
            return new Style(typeof(Label))
            {
                Setters =
                    {
                        new Setter
                        {
                            Property = Label.TextColorProperty,
                            Value = ContentTextColor
                        },
                        new Setter
                        {
                            Property = Label.FontSizeProperty,
                            Value = FontSizeH3
                        },
                    }
            };
        }
        public static Style ContentLabelStyleH4()
        {
            return new Style(typeof(Label))
            {
                Setters =
                    {
                        new Setter
                        {
                            Property = Label.TextColorProperty,
                            Value = ContentTextColor
                        },
                        new Setter
                        {
                            Property = Label.FontSizeProperty,
                            Value = FontSizeH4
                        },
                    }
            };
        }
        public static Style ContentLabelStyleH5()
        {
            return new Style(typeof(Label))
            {
                Setters =
                    {
                        new Setter
                        {
                            Property = Label.TextColorProperty,
                            Value = ContentTextColor
                        },
                        new Setter
                        {
                            Property = Label.FontSizeProperty,
                            Value = FontSizeH5
                        },
                    }
            };
        }
        public static Style ContentLabelStyleH6()
        {
            return new Style(typeof(Label))
            {
                Setters =
                    {
                        new Setter
                        {
                            Property = Label.TextColorProperty,
                            Value = ContentTextColor
                        },
                        new Setter
                        {
                            Property = Label.FontSizeProperty,
                            Value = FontSizeH6
                        },
                    }
            };
        }
        /// <summary>
        /// Adds start-aligned text to the content color and ContentFontSize (15).
        /// </summary>
        public static Style ContentLabelStyle()
        {
            return new Style(typeof(Label))
            {
                Setters =
                    {
                        new Setter
                        {
                            Property = Label.TextColorProperty,
                            Value = ContentTextColor
                        },
                        new Setter
                        {
                            Property = Label.FontSizeProperty,
                            Value = StyleKit.ContentFontSize
                        },
                        new Setter
                        {
                            Property = Label.HorizontalTextAlignmentProperty,
                            Value = TextAlignment.Start
                        }
                    }
            };
        }

        /// <summary>
        /// Targets Label, not a search bar type, and carries the same three setters as
        /// ContentLabelStyle.
        /// </summary>
        public static Style SearchBarStyle()
        {
            return new Style(typeof(Label))
            {
                Setters =
                    {
                        new Setter
                        {
                            Property = Label.TextColorProperty,
                            Value = ContentTextColor
                        },
                        new Setter
                        {
                            Property = Label.FontSizeProperty,
                            Value = StyleKit.ContentFontSize
                        },
                        new Setter
                        {
                            Property = Label.HorizontalTextAlignmentProperty,
                            Value = TextAlignment.Start
                        }
                    }
            };
        }

        /// <summary>
        /// Dark mode uses Grey700. Light mode reads the PrimaryBackgroundColor field on each get,
        /// so reassigning that field changes light-mode primary buttons.
        /// </summary>
        public static Color ButtonPrimaryBackgroundColor
        {
            get
            {
                if (PropertyStorage.IsDarkModeEnabled)
                    return ColorPalette.Grey700.Background;
                else
                    return PrimaryBackgroundColor;
            }
        }
        /// <summary>
        /// The text counterpart: Grey700's text in dark mode, and the PrimaryTextColor field in
        /// light mode.
        /// </summary>
        public static Color ButtonPrimaryTextColor
        {
            get
            {
                if (PropertyStorage.IsDarkModeEnabled)
                    return ColorPalette.Grey700.Text;
                else
                    return PrimaryTextColor;
            }
        }

        /// <summary>
        /// There are three default button levels. Light mode uses Grey500 for default, Grey600 for
        /// darker and Grey300 for lighter. Dark mode uses Grey800 for both default and darker, and
        /// Grey600 for lighter.
        /// </summary>
        public static Color ButtonDefaultBackgroundColor
        {
            get
            {
                if (PropertyStorage.IsDarkModeEnabled)
                    return ColorPalette.Grey800.Background;
                else
                    return ColorPalette.Grey500.Background;
            }
        }
        public static Color ButtonDefaultDarkerBackgroundColor
        {
            get
            {
                if (PropertyStorage.IsDarkModeEnabled)
                    return ColorPalette.Grey800.Background;
                else
                    return ColorPalette.Grey600.Background;
            }
        }
        public static Color ButtonDefaultLighterBackgroundColor
        {
            get
            {
                if (PropertyStorage.IsDarkModeEnabled)
                    return ColorPalette.Grey600.Background;
                else
                    return ColorPalette.Grey300.Background;
            }
        }
        /// <summary>
        /// In dark mode all three default text colors use Grey800's text, including the lighter
        /// variant whose background is Grey600. In light mode each one reads its own background's
        /// entry.
        /// </summary>
        public static Color ButtonDefaultTextColor
        {
            get
            {
                if (PropertyStorage.IsDarkModeEnabled)
                    return ColorPalette.Grey800.Text;
                else
                    return ColorPalette.Grey500.Text;
            }
        }
        public static Color ButtonDefaultDarkerTextColor
        {
            get
            {
                if (PropertyStorage.IsDarkModeEnabled)
                    return ColorPalette.Grey800.Text;
                else
                    return ColorPalette.Grey600.Text;
            }
        }
        public static Color ButtonDefaultLighterTextColor
        {
            get
            {
                if (PropertyStorage.IsDarkModeEnabled)
                    return ColorPalette.Grey800.Text;
                else
                    return ColorPalette.Grey300.Text;
            }
        }
        /// <summary>
        /// Uses the same entries as the default button in dark mode (Grey800) and as the lighter
        /// button in light mode (Grey300).
        /// </summary>
        public static Color ButtonDisabledBackgroundColor
        {
            get
            {
                if (PropertyStorage.IsDarkModeEnabled)
                    return ColorPalette.Grey800.Background;
                else
                    return ColorPalette.Grey300.Background;
            }
        }
        /// <summary>
        /// Dark mode returns Grey100's Background value as the text color. Light mode returns
        /// Grey600's Text.
        /// </summary>
        public static Color ButtonDisabledTextColor
        {
            get
            {
                if (PropertyStorage.IsDarkModeEnabled)
                    return ColorPalette.Grey100.Background;
                else
                    return ColorPalette.Grey600.Text;
            }
        }

        /// <summary>
        /// These are not readonly, so code can reassign them at runtime. The primary button getters
        /// read them on every access.
        /// </summary>
        public static Color PrimaryBackgroundColor = ColorPalette.Blue.Background;
        public static Color PrimaryTextColor = ColorPalette.Blue.Text;


        /// <summary>
        /// These are static readonly rather than const, so they are read at runtime. The source
        /// size is 35 * 2 = 70, twice the displayed size.
        /// </summary>
        public static readonly int ThreadProfileImageSize = 35;
        public static readonly int ThreadProfileImageSourceSize = ThreadProfileImageSize * 2;
        public static readonly int ThreadMessageSpacing = 10;

        /// <summary>
        /// These fixed colors ignore dark mode. Notification and VipGold share Orange, VipDiamond
        /// shares Blue with Primary, and Admin and Danger share Red.
        /// </summary>
        public static Color NotificationBackgroundColor = ColorPalette.Orange.Background;
        public static Color NotificationTextColor = ColorPalette.Orange.Text;
        public static Color AdminBackgroundColor = ColorPalette.Red.Background;
        public static Color AdminTextColor = ColorPalette.Red.Text;
        public static Color VipDiamondBackgroundColor = ColorPalette.Blue.Background;
        public static Color VipDiamondTextColor = ColorPalette.Blue.Text;
        public static Color VipGoldBackgroundColor = ColorPalette.Orange.Background;
        public static Color VipGoldTextColor = ColorPalette.Orange.Text;
        /// <summary>
        /// Silver is built from a hex literal and Color.White rather than from a ColorPalette
        /// entry.
        /// </summary>
        public static Color VipSilverBackgroundColor = Color.FromHex("#95a5a6");
        public static Color VipSilverTextColor = Color.White;
        public static Color DangerBackgroundColor = ColorPalette.Red.Background;
        public static Color DangerTextColor = ColorPalette.Red.Text;

        /// <summary>
        /// The row header is 25 high and the row title is 29.
        /// </summary>
        public static readonly double RowHeaderHeight = 25;
        public static readonly double RowTitleHeight = 29;
        /// <summary>
        /// These call the mode getters only once, when the static fields are initialized. For
        /// example, if dark mode is off at that moment, RowHeaderBackgroundColor stays Grey200
        /// after dark mode is turned on, while SecondaryBackgroundColor then returns Grey800.
        /// </summary>
        public static Color RowHeaderBackgroundColor = SecondaryBackgroundColor;
        public static Color RowHeaderTextColor = SecondaryTextColor;
        public static Color RowBackgroundColor = ContentBackgroundColor;

        public static Color RowTextColor = ContentTextColor;

        /// <summary>
        /// This is a plain static field, so it can be changed at runtime.
        /// </summary>
        public static int CarouselTabsHeight = 40;
        /// <summary>
        /// Online comes from a literal RGB value, while sleeping uses the palette's Grey400
        /// background. Both are fixed across modes.
        /// </summary>
        public static Color StatusIndicatorOnline = Color.FromRgb(22, 187, 51);
        public static Color StatusIndicatorSleeping = ColorPalette.Grey400.Background;
        /// <summary>
        /// The tabbed pages' title bar icon, the same transparent icon the other pages use.
        /// </summary>
        public static string CustomNavigationPageBarImage = "icon_transparent.png";

        /// <summary>
        /// Picks the same Black or White entries as ContentBackgroundColor and ContentTextColor.
        /// </summary>
        public static Color NavigationBarBackgroundColor
        {
            get
            {
                if (PropertyStorage.IsDarkModeEnabled)
                    return ColorPalette.Black.Background;
                else
                    return ColorPalette.White.Background;
            }
        }
        public static Color NavigationBarTextColor
        {
            get
            {
                if (PropertyStorage.IsDarkModeEnabled)
                    return ColorPalette.Black.Text;
                else
                    return ColorPalette.White.Text;
            }
        }
        /// <summary>
        /// The header uses Grey800 in dark mode and Grey50 in light mode. Its text sibling reads
        /// the same entries.
        /// </summary>
        public static Color NavigationHeaderBackgroundColor
        {
            get
            {
                if (PropertyStorage.IsDarkModeEnabled)
                    return ColorPalette.Grey800.Background;
                else
                    return ColorPalette.Grey50.Background;
            }
        }
        public static Color NavigationHeaderTextColor
        {
            get
            {
                if (PropertyStorage.IsDarkModeEnabled)
                    return ColorPalette.Grey800.Text;
                else
                    return ColorPalette.Grey50.Text;
            }
        }
        /// <summary>
        /// Makes the same choices as ThreadBackgroundColor: Black in dark mode, Grey200 in light
        /// mode.
        /// </summary>
        public static Color NavigationBackgroundColor
        {
            get
            {
                if (PropertyStorage.IsDarkModeEnabled)
                    return ColorPalette.Black.Background;
                else
                    return ColorPalette.Grey200.Background;
            }
        }
        public static Color NavigationTextColor
        {
            get
            {
                if (PropertyStorage.IsDarkModeEnabled)
                    return ColorPalette.Black.Text;
                else
                    return ColorPalette.Grey200.Text;
            }
        }
        /// <summary>
        /// The tab background matches SecondaryBackgroundColor. The tab text uses Grey800's text in
        /// dark mode, where SecondaryTextColor uses Grey600's.
        /// </summary>
        public static Color NavigationTabBackgroundColor
        {
            get
            {
                if (PropertyStorage.IsDarkModeEnabled)
                    return ColorPalette.Grey800.Background;
                else
                    return ColorPalette.Grey200.Background;
            }
        }
        public static Color NavigationTabTextColor
        {
            get
            {
                if (PropertyStorage.IsDarkModeEnabled)
                    return ColorPalette.Grey800.Text;
                else
                    return ColorPalette.Grey200.Text;
            }
        }
    }
}
