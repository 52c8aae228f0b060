/*
 * Builds tappable Xamarin.Forms views from static factory methods: plain buttons in preset colour
 * schemes, outlined frames, link-style labels, image-and-text rows, locale flags, category tags,
 * image buttons and a toggling checkbox. Preset methods such as Primary, Danger, Default and White
 * only pick colours and forward to Button, and Facebook and Google forward to ImageText. Most
 * factories that take a handler follow one path. With a null handler the bare view is returned
 * with no gesture. Otherwise a command from SingleRunCommand.Create is attached that first calls
 * Reports.Click when both reportsType and reportsText are set, then queues the handler through
 * ExtendedMainThread.BeginInvokeOnMainThread. Colour defaults that depend on
 * PropertyStorage.IsDarkModeEnabled are read once, when the view is built.
 */
using Common.DataModels;
using Common.Helpers;
using Common.Models.Locale;
using Common.Models.Service;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Common.Models.Views
{
    /// <summary>
    /// Holds no per-view state; the only shared data are the tag category constants and the private
    /// Categories list that Tag checks against.
    /// </summary>
    public static class AppButton
    {
        /// <summary>
        /// Forwards to Button with StyleKit's primary background and text colours. All other
        /// arguments pass through unchanged, so a null fontSize or cornerRadius ends up as Button's
        /// defaults of 15 and 6.
        /// </summary>
        public static Xamarin.Forms.Button Primary(
            string title,
            EventHandler handler = null,
            double? fontSize = null,
            Xamarin.Forms.FontAttributes fontAttributes = Xamarin.Forms.FontAttributes.None,
            string automationId = "ButtonPrimary",
            Type reportsType = null,
            string reportsText = null,
            int milliseconds = 1000,
            int? cornerRadius = null
            ) => AppButton.Button(
                title: title,
                handler: handler,
                backgroundColor: StyleKit.ButtonPrimaryBackgroundColor,
                textColor: StyleKit.ButtonPrimaryTextColor,
                fontSize: fontSize,
                fontAttributes: fontAttributes,
                automationId: automationId,
                reportsType: reportsType,
                reportsText: reportsText,
                milliseconds: milliseconds,
                cornerRadius: cornerRadius
                );

        /// <summary>
        /// Same forwarding as Primary, but with StyleKit's danger background and text colours.
        /// </summary>
        public static Xamarin.Forms.Button Danger(
            string title,
            EventHandler handler = null,
            double? fontSize = null,
            Xamarin.Forms.FontAttributes fontAttributes = Xamarin.Forms.FontAttributes.None,
            string automationId = "ButtonDanger",
            Type reportsType = null,
            string reportsText = null,
            int milliseconds = 1000,
            int? cornerRadius = null
            ) => AppButton.Button(
                title: title,
                handler: handler,
                backgroundColor: StyleKit.DangerBackgroundColor,
                textColor: StyleKit.DangerTextColor,
                fontSize: fontSize,
                fontAttributes: fontAttributes,
                automationId: automationId,
                reportsType: reportsType,
                reportsText: reportsText,
                milliseconds: milliseconds,
                cornerRadius: cornerRadius
                );

        /// <summary>
        /// White background with the danger background colour used for the text. This method has no
        /// cornerRadius parameter, so the button always gets Button's default radius of 6.
        /// </summary>
        public static Xamarin.Forms.Button White(
            string title,
            EventHandler handler = null,
            double? fontSize = null,
            Xamarin.Forms.FontAttributes fontAttributes = Xamarin.Forms.FontAttributes.None,
            string automationId = "ButtonDanger",
            Type reportsType = null,
            string reportsText = null,
            int milliseconds = 1000
            ) => AppButton.Button(
                title: title,
                handler: handler,
                backgroundColor: Color.White,
                textColor: StyleKit.DangerBackgroundColor,
                fontSize: fontSize,
                fontAttributes: fontAttributes,
                automationId: automationId,
                reportsType: reportsType,
                reportsText: reportsText,
                milliseconds: milliseconds
                );

        /// <summary>
        /// Same forwarding as Primary, using StyleKit's default-button colours.
        /// </summary>
        public static Xamarin.Forms.Button Default(
            string title,
            EventHandler handler = null,
            double? fontSize = null,
            Xamarin.Forms.FontAttributes fontAttributes = Xamarin.Forms.FontAttributes.None,
            string automationId = "ButtonDefault",
            Type reportsType = null,
            string reportsText = null,
            int milliseconds = 1000,
            int? cornerRadius = null
            ) => AppButton.Button(
                title: title,
                handler: handler,
                backgroundColor: StyleKit.ButtonDefaultBackgroundColor,
                textColor: StyleKit.ButtonDefaultTextColor,
                fontSize: fontSize,
                fontAttributes: fontAttributes,
                automationId: automationId,
                reportsType: reportsType,
                reportsText: reportsText,
                milliseconds: milliseconds,
                cornerRadius: cornerRadius
                );

        /// <summary>
        /// Text-only button with a transparent background, so only the coloured title is visible.
        /// </summary>
        public static Xamarin.Forms.Button Simple(
            string title,
            EventHandler handler = null,
            Color? textColor = null,
            double? fontSize = null,
            Xamarin.Forms.FontAttributes fontAttributes = Xamarin.Forms.FontAttributes.None,
            string automationId = "ButtonSimple",
            Type reportsType = null,
            string reportsText = null,
            int milliseconds = 1000
            )
        {
            // A caller-supplied colour wins. Otherwise dark mode gets DangerBackgroundColor and
            // light mode gets PrimaryBackgroundColor, which makes the Value read below non-null.
            textColor ??= PropertyStorage.IsDarkModeEnabled ? StyleKit.DangerBackgroundColor : StyleKit.PrimaryBackgroundColor;

            return AppButton.Button(
                title: title,
                handler: handler,
                backgroundColor: Color.Transparent,
                textColor: textColor.Value,
                fontSize: fontSize,
                fontAttributes: fontAttributes,
                automationId: automationId,
                reportsType: reportsType,
                reportsText: reportsText,
                milliseconds: milliseconds
                );
        }

        /// <summary>
        /// Builds a bordered Frame holding a centred Label rather than a Button, so taps are caught
        /// by a gesture recognizer on the frame instead of a Button command.
        /// </summary>
        public static Xamarin.Forms.Frame SimpleOutline(
            string title,
            EventHandler handler = null,
            Color? textColor = null,
            Color? borderColor = null,
            double? fontSize = null,
            Xamarin.Forms.FontAttributes fontAttributes = Xamarin.Forms.FontAttributes.None,
            string automationId = "SimpleOutline",
            Type reportsType = null,
            string reportsText = null,
            int milliseconds = 1000
            )
        {
            // Each null option gets a default here (black text, Grey300 border, font size 15), so
            // the .Value reads in the initializer below cannot hit a null.
            textColor ??= ColorPalette.Black.Background;
            borderColor ??= ColorPalette.Grey300.Background;
            fontSize ??= 15;

            // Horizontal padding 10 and vertical padding 5, no shadow, corner radius 6, and the
            // frame fills the available width.
            var layout = new Xamarin.Forms.Frame()
            {
                BorderColor = borderColor.Value,
                Padding = new Thickness(10, 5),
                AutomationId = automationId,
                HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand,
                CornerRadius = 6,
                HasShadow = false,
                Content = new Label()
                {
                    Text = title,
                    TextColor = textColor.Value,
                    FontSize = fontSize.Value,
                    FontAttributes = fontAttributes,
                    HorizontalOptions = Xamarin.Forms.LayoutOptions.CenterAndExpand,
                    VerticalOptions = Xamarin.Forms.LayoutOptions.CenterAndExpand
                }
            };

            // Without a handler the frame is display-only: no recognizer is attached and nothing
            // is reported on tap.
            if (handler == null)
            {
                return layout;
            }

            // The command wraps the reporting and the handler call; milliseconds is handed to
            // SingleRunCommand.Create unchanged.
            layout.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = SingleRunCommand.Create(
                    () =>
                    {
                        // Both values are needed to report. A type with empty text, or text with a
                        // null type, skips Reports.Click but still runs the handler.
                        if (reportsType != null && !string.IsNullOrEmpty(reportsText))
                        {
                            Reports.Click(
                                sender: reportsType,
                                button: reportsText
                                );
                        }

                        // The handler is queued rather than called inline. It receives the frame
                        // as sender and EventArgs.Empty, so callers cannot read any tap details
                        // from the arguments.
                        ExtendedMainThread.BeginInvokeOnMainThread(() => { handler(layout, EventArgs.Empty); });
                    },
                    milliseconds)
            });

            return layout;
        }

        /// <summary>
        /// Builds a Label from a FormattedString so the title and an optional separator can carry
        /// different colours and sizes inside one label.
        /// </summary>
        public static Xamarin.Forms.Label Text(
            string title,
            EventHandler handler = null,
            Color? color = null,
            TextDecorations decoration = TextDecorations.None,
            double? fontSize = null,
            string separator = null,
            Type reportsType = null,
            string reportsText = null,
            int milliseconds = 1000
            )
        {
            var label = new FormattedString();

            // The title span uses the caller's colour, or the same dark-mode rule as Simple. A
            // null fontSize becomes 15.
            label.Spans.Add(new Span()
            {
                Text = title,
                ForegroundColor = color ?? (PropertyStorage.IsDarkModeEnabled ? StyleKit.DangerBackgroundColor : StyleKit.PrimaryBackgroundColor),
                FontSize = fontSize ?? 15
            });

            // The separator is appended after the title. For example, title "Terms" with separator
            // " | " gives two spans, and the second is always drawn in ContentTextColor at size 15
            // whatever fontSize was passed.
            if (!string.IsNullOrEmpty(separator))
            {
                label.Spans.Add(new Span()
                {
                    Text = separator,
                    ForegroundColor = StyleKit.ContentTextColor,
                    FontSize = 15
                });
            }

            // The decoration is set on the whole label, so an underline also covers the separator
            // span.
            var layout = new Label()
            {
                FormattedText = label,
                TextDecorations = decoration
            };

            // With no handler, the formatted label is returned as plain text.
            if (handler == null)
            {
                return layout;
            }

            // Same report-then-queue command as the other factories, with the label itself as the
            // handler's sender.
            var gesture = new TapGestureRecognizer
            {
                Command = SingleRunCommand.Create(
                    () =>
                    {
                        if (reportsType != null && !string.IsNullOrEmpty(reportsText))
                        {
                            Reports.Click(
                                sender: reportsType,
                                button: reportsText
                                );
                        }

                        ExtendedMainThread.BeginInvokeOnMainThread(() => { handler(layout, EventArgs.Empty); });
                    },
                    milliseconds)
            };
            layout.GestureRecognizers.Add(gesture);

            return layout;
        }

        /// <summary>
        /// Lays out an image, a title and an optional notification badge in one row. This grid is
        /// returned directly and is not wrapped in a Frame, unlike ImageText.
        /// </summary>
        public static Xamarin.Forms.View ImageTextWithBadge(
            string file,
            string title,
            Size size,
            EventHandler handler,
            NotificationItem notification = null,
            Color? textColor = null,
            double? fontSize = null,
            string automationId = "ButtonImageText",
            Type reportsType = null,
            string reportsText = null,
            int milliseconds = 1000
            )
        {
            // Defaults: content text colour and font size 15.
            textColor ??= StyleKit.ContentTextColor;
            fontSize ??= 15;

            // Three columns: Auto for the image, Star for the title so it takes the remaining
            // width, and Auto for the badge. The badge column stays empty when no notification is
            // given.
            var layout = new Grid
            {
                AutomationId = automationId,
                HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = GridLength.Auto },
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
                }
            };

            // The requested size is passed through ScaleHelper.Scaled before being used as the
            // image's width and height requests.
            layout.Children.Add(new AppImage()
            {
                WidthRequest = ScaleHelper.Scaled(size.Width),
                HeightRequest = ScaleHelper.Scaled(size.Height),
                Source = file,
                HorizontalOptions = Xamarin.Forms.LayoutOptions.CenterAndExpand,
                VerticalOptions = Xamarin.Forms.LayoutOptions.CenterAndExpand,
                BackgroundColor = Color.Transparent
            }, 0, 0);

            layout.Children.Add(new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = fontSize.Value,
                TextColor = textColor.Value,
                Text = title
            }, 1, 0);

            // The badge is added only when a notification is supplied. Its value is set once here
            // from a BadgeValue built on that notification.
            if (notification != null)
            {
                var badgeView = new BadgeView();
                badgeView.Update(new BadgeValue(notification));
                layout.Children.Add(badgeView, 2, 0);
            }

            // The handler parameter has no default, but passing null still returns the grid
            // without a gesture.
            if (handler == null)
            {
                return layout;
            }

            // The gesture goes on the grid itself, so a tap anywhere on the image, title or badge
            // fires the same command.
            var gesture = new TapGestureRecognizer
            {
                Command = SingleRunCommand.Create(
                    () =>
                    {
                        if (reportsType != null && !string.IsNullOrEmpty(reportsText))
                        {
                            Reports.Click(
                                sender: reportsType,
                                button: reportsText
                                );
                        }

                        ExtendedMainThread.BeginInvokeOnMainThread(() => { handler(layout, EventArgs.Empty); });
                    },
                    milliseconds)
            };
            layout.GestureRecognizers.Add(gesture);

            return layout;
        }

        /// <summary>
        /// Image and/or title, either side by side or stacked. When a handler is given the grid is
        /// wrapped in a rounded Frame that carries the background colour.
        /// </summary>
        public static Xamarin.Forms.View ImageText(
            string file,
            string title,
            Size size,
            EventHandler handler,
            Color? bgColor = null,
            Color? textColor = null,
            double? fontSize = null,
            string automationId = "ButtonImageText",
            Type reportsType = null,
            string reportsText = null,
            StackOrientation orientation = StackOrientation.Horizontal,
            int milliseconds = 1000,
            Thickness? imagePadding = null,
            bool center = false,
            Thickness? margin = null
            )
        {
            // bgColor is only applied to the wrapping Frame, so it has no visible effect when
            // handler is null.
            bgColor ??= StyleKit.ContentBackgroundColor;
            textColor ??= StyleKit.ContentTextColor;
            fontSize ??= 15;

            Grid layout;

            // The vertical layout is one column with two equal rows, image on top and title below.
            // Only the horizontal grid gets the AutomationId and FillAndExpand.
            if (orientation != StackOrientation.Horizontal)
            {
                layout = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                    },
                    RowDefinitions =
                    {
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
                    }
                };
            }
            else
            {
                // Horizontal layout: an Auto column sized to the image, and a Star column that
                // takes the rest of the width for the title.
                layout = new Grid
                {
                    AutomationId = automationId,
                    HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                    },
                    RowDefinitions =
                    {
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
                    }
                };
            }

            // Right padding equal to the unscaled size.Width roughly balances the image column, so
            // the title sits centred across the whole row. Facebook and Google pass 35, which
            // gives 35 units of right padding.
            if (center)
            {
                layout.Padding = new Thickness(0, 0, size.Width, 0);
            }

            // With an empty file no image is added, and the title cell is placed as usual next to
            // (or under) an empty cell.
            if (!string.IsNullOrEmpty(file))
            {
                var fileImage = new AppImage()
                {
                    WidthRequest = ScaleHelper.Scaled(size.Width),
                    HeightRequest = ScaleHelper.Scaled(size.Height),
                    Source = file,
                    HorizontalOptions = Xamarin.Forms.LayoutOptions.CenterAndExpand,
                    VerticalOptions = Xamarin.Forms.LayoutOptions.CenterAndExpand,
                    BackgroundColor = Color.Transparent
                };

                // imagePadding wraps the image in a StackLayout, because the padding is applied to
                // that container.
                if (imagePadding != null)
                {
                    layout.Children.Add(new StackLayout
                    {
                        Padding = imagePadding.Value,
                        Children =
                        {
                            fileImage
                        },
                    }, 0, 0);
                }
                else
                {
                    layout.Children.Add(fileImage, 0, 0);
                }
            }

            // Grid position depends on orientation: column 1, row 0 when horizontal, and column 0,
            // row 1 when stacked. An empty title adds no label.
            if (!string.IsNullOrEmpty(title))
            {
                layout.Children.Add(new Label
                {
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontSize = fontSize.Value,
                    TextColor = textColor.Value,
                    HorizontalOptions = Xamarin.Forms.LayoutOptions.CenterAndExpand,
                    Text = title
                }, orientation == StackOrientation.Horizontal ? 1 : 0, orientation == StackOrientation.Horizontal ? 0 : 1);
            }

            // In the no-handler path the margin goes on the grid itself. A null margin leaves the
            // grid's current margin unchanged.
            if (handler == null)
            {
                layout.Margin = margin ?? layout.Margin;
                return layout;
            }

            // Same report-then-queue command. The sender passed to the handler is this inner grid,
            // not the Frame returned below.
            var gesture = new TapGestureRecognizer
            {
                Command = SingleRunCommand.Create(
                    () =>
                    {
                        if (reportsType != null && !string.IsNullOrEmpty(reportsText))
                        {
                            Reports.Click(
                                sender: reportsType,
                                button: reportsText
                                );
                        }

                        ExtendedMainThread.BeginInvokeOnMainThread(() => { handler(layout, EventArgs.Empty); });
                    },
                    milliseconds)
            };
            layout.GestureRecognizers.Add(gesture);

            // The Frame adds 5 units of padding on every side, rounded corners and the background
            // colour. A null margin becomes default(Thickness), which is zero on all sides.
            return new Frame()
            {
                Padding = new Thickness(5, 5, 5, 5),
                Margin = margin ?? default,
                HasShadow = false,
                CornerRadius = 6,
                BackgroundColor = bgColor.Value,
                Content = layout
            };
        }

        /// <summary>
        /// Fixed icon at 35x35 on Grey300 colours, with center set so the title is centred.
        /// Orientation stays horizontal, the default milliseconds of 1000 applies, and the
        /// automation id defaults to null.
        /// </summary>
        public static Xamarin.Forms.View Facebook(
            string title,
            EventHandler handler = null,
            double? fontSize = null,
            string automationId = null,
            Type reportsType = null,
            string reportsText = null
            ) => AppButton.ImageText(
                file: "ico_button_fb.png",
                title: title,
                size: new Size(35, 35),
                handler: handler,
                bgColor: ColorPalette.Grey300.Background,
                textColor: ColorPalette.Grey300.Text,
                fontSize: fontSize,
                automationId: automationId,
                reportsType: reportsType,
                reportsText: reportsText,
                center: true);

        /// <summary>
        /// Same layout and colours as Facebook, differing only in the icon file.
        /// </summary>
        public static Xamarin.Forms.View Google(
            string title,
            EventHandler handler = null,
            double? fontSize = null,
            string automationId = null,
            Type reportsType = null,
            string reportsText = null
            ) => AppButton.ImageText(
                file: "ico_button_google.png",
                title: title,
                size: new Size(35, 35),
                handler: handler,
                bgColor: ColorPalette.Grey300.Background,
                textColor: ColorPalette.Grey300.Text,
                fontSize: fontSize,
                automationId: automationId,
                reportsType: reportsType,
                reportsText: reportsText,
                center: true);

        /// <summary>
        /// Builds a centred column with one Flag per known locale, skipping the locale that is
        /// currently active.
        /// </summary>
        public static StackLayout Locale(Action<string> callback = null)
        {
            var layout = new StackLayout()
            {
                HorizontalOptions = Xamarin.Forms.LayoutOptions.CenterAndExpand,
                Margin = 0,
                Padding = 0
            };

            // Translation.Locales is iterated as key/value pairs; the key is the locale code
            // passed to SetLocale and to Flag.
            foreach (var sub in Translation.Locales)
            {
                if (sub.Key != Translation.Locale)
                {
                    string title;

                    // For a non-empty key the title is the dictionary's own value for that key. An
                    // empty key falls back to the entry stored under the empty-string key.
                    if (!string.IsNullOrEmpty(sub.Key) && Translation.Locales.TryGetValue(sub.Key, out var empty))
                    {
                        title = empty;
                    }
                    else
                    {
                        title = Translation.Locales[""];
                    }

                    // The async lambda is used as an EventHandler, so whoever invokes it does not
                    // wait. Inside, the local locale changes first. The account is updated only
                    // for authenticated users and is awaited before callback runs, so callback
                    // sees a finished update.
                    var item = AppButton.Flag(sub.Key, title, new EventHandler(async (object sender, EventArgs args) =>
                    {
                        Translation.SetLocale(sub.Key);

                        if (Auth.IsAuthenticated)
                        {
                            await AccountModel.SetLocale(sub.Key);
                        }

                        callback?.Invoke(sub.Key);
                    }));

                    // Overrides Flag's default options so each row is centred horizontally within
                    // the column.
                    item.HorizontalOptions = Xamarin.Forms.LayoutOptions.Center;

                    layout.Children.Add(item);
                }
            }

            return layout;
        }

        /// <summary>
        /// A horizontal row with a small flag image and a title. It has no reporting parameters, so
        /// taps are never sent to Reports.
        /// </summary>
        public static StackLayout Flag(
            string locale,
            string title,
            EventHandler handler
            )
        {
            var layout = new StackLayout
            {
                Padding = new Thickness(10, 5),
                BackgroundColor = Color.Transparent,
                Orientation = StackOrientation.Horizontal
            };

            string image;

            // A locale found in Translation.Locales maps to its own image name, so "en" would give
            // "flag_en.png". An empty or unknown locale falls back to "flag_lit.png".
            if (!string.IsNullOrEmpty(locale) && Translation.Locales.ContainsKey(locale))
            {
                image = $"flag_{locale}.png";
            }
            else
            {
                image = "flag_lit.png";
            }

            // The flag is drawn at a scaled 25x17 with AspectFit, so images of other proportions
            // are letterboxed rather than stretched.
            layout.Children.Add(new AppImage()
            {
                WidthRequest = ScaleHelper.Scaled(25),
                HeightRequest = ScaleHelper.Scaled(17),
                Aspect = Aspect.AspectFit,
                Source = image,
                VerticalOptions = Xamarin.Forms.LayoutOptions.Center,
                BackgroundColor = Color.Transparent
            });

            layout.Children.Add(new Label
            {
                Style = StyleKit.ContentLabelStyle(),
                VerticalTextAlignment = TextAlignment.Center,
                Text = title
            });

            // With no handler the row is display-only.
            if (handler == null)
            {
                return layout;
            }

            // Unlike the other factories, no milliseconds argument is passed to
            // SingleRunCommand.Create, so its own default applies.
            var gesture = new TapGestureRecognizer
            {
                Command = SingleRunCommand.Create(
                    () =>
                    {
                        ExtendedMainThread.BeginInvokeOnMainThread(() => { handler(layout, EventArgs.Empty); });
                    })
            };
            layout.GestureRecognizers.Add(gesture);

            return layout;
        }

        /// <summary>
        /// A rounded category chip with an optional icon, a single-line title and an optional "X"
        /// marker. Highlighting depends on intersects.
        /// </summary>
        public static Xamarin.Forms.View Tag(
            string title,
            string category,
            bool intersects,
            EventHandler handler,
            bool delete = false,
            int milliseconds = 1000
            )
        {
            // Intersecting tags get the accent colours (danger colours in dark mode, primary
            // colours otherwise). Non-intersecting tags get the secondary colours. bgcolor is only
            // used by the Frame built at the end.
            var bgcolor = intersects ? (PropertyStorage.IsDarkModeEnabled ? StyleKit.DangerBackgroundColor : StyleKit.PrimaryBackgroundColor) : StyleKit.SecondaryBackgroundColor;
            var textColor = intersects ? (PropertyStorage.IsDarkModeEnabled ? StyleKit.DangerTextColor : StyleKit.PrimaryTextColor) : StyleKit.SecondaryTextColor;

            // The height is a scaled 15. There is a fixed column of scaled width 15 for the icon,
            // and a Star column for the title.
            var layout = new Grid
            {
                HeightRequest = ScaleHelper.Scaled(15),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = ScaleHelper.Scaled(15) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
                }
            };

            // Only names in Categories get an icon, for example "music" gives "tag_music.png", or
            // "tag_music_white.png" in dark mode. An unknown category leaves column 0 empty but
            // still 15 wide.
            if (!string.IsNullOrEmpty(category) && Categories.Contains(category))
            {
                layout.Children.Add(new AppImage()
                {
                    WidthRequest = ScaleHelper.Scaled(15),
                    HeightRequest = ScaleHelper.Scaled(15),
                    Aspect = Aspect.AspectFit,
                    Source = string.Format(PropertyStorage.IsDarkModeEnabled ? "tag_{0}_white.png" : "tag_{0}.png", category),
                    HorizontalOptions = Xamarin.Forms.LayoutOptions.CenterAndExpand,
                    VerticalOptions = Xamarin.Forms.LayoutOptions.Center,
                    BackgroundColor = Color.Transparent
                }, 0, 0);
            }

            // NoWrap keeps the title on one line. The explicit TextColor is set after Style, so it
            // overrides the style's colour.
            layout.Children.Add(new Label
            {
                Style = StyleKit.ContentLabelStyle(),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.NoWrap,
                TextColor = textColor,
                Text = title,
            }, 1, 0);

            // Delete mode adds a third column of scaled width 20 with a bold "X". It has no
            // recognizer of its own, so tapping it fires the same single gesture as the rest of
            // the tag.
            if (delete)
            {
                layout.ColumnDefinitions.Add(new ColumnDefinition { Width = ScaleHelper.Scaled(20) });

                layout.Children.Add(new Label
                {
                    Style = StyleKit.ContentLabelStyleH5(),
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontAttributes = Xamarin.Forms.FontAttributes.Bold,
                    TextColor = textColor,
                    Text = "X"
                }, 2, 0);
            }

            // Without a handler the bare grid is returned, so bgcolor and the Frame's height and
            // margin are not applied.
            if (handler == null)
            {
                return layout;
            }

            // No reporting here, only the queued handler, which receives the inner grid as sender.
            var gesture = new TapGestureRecognizer
            {
                Command = SingleRunCommand.Create(
                    () =>
                    {
                        ExtendedMainThread.BeginInvokeOnMainThread(() => { handler(layout, EventArgs.Empty); });
                    },
                    milliseconds)
            };
            layout.GestureRecognizers.Add(gesture);

            // The Frame sets a scaled height of 30 and the background colour. A 5-unit right
            // margin spaces tags that sit next to each other.
            return new Frame()
            {
                HeightRequest = ScaleHelper.Scaled(30),
                HasShadow = false,
                CornerRadius = 6,
                Padding = new Thickness(5, 5, 7, 5),
                Margin = new Thickness(0, 0, 5, 0),
                BackgroundColor = bgcolor,
                Content = layout
            };
        }

        /// <summary>
        /// Same as Image but builds a CircleImage, which is returned as an AppImage.
        /// </summary>
        public static AppImage CircleImage(
            string file,
            EventHandler handler = null,
            int? width = null,
            int? height = null,
            string automationId = "ImageButton",
            Type reportsType = null,
            string reportsText = null,
            int milliseconds = 1000
            )
        {
            var layout = new CircleImage
            {
                AutomationId = automationId,
                Source = file,
                HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand,
                VerticalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand
            };

            // Width and height are set only when given, after scaling. Otherwise the image keeps
            // FillAndExpand and takes its size from the layout.
            if (width != null)
            {
                layout.WidthRequest = ScaleHelper.Scaled(width.Value);
            }

            if (height != null)
            {
                layout.HeightRequest = ScaleHelper.Scaled(height.Value);
            }

            // No handler means no gesture and no reporting.
            if (handler == null)
            {
                return layout;
            }

            // Same report-then-queue command, with the image as the handler's sender.
            var gesture = new TapGestureRecognizer
            {
                Command = SingleRunCommand.Create(
                    () =>
                    {
                        if (reportsType != null && !string.IsNullOrEmpty(reportsText))
                        {
                            Reports.Click(
                                sender: reportsType,
                                button: reportsText
                                );
                        }

                        ExtendedMainThread.BeginInvokeOnMainThread(() => { handler(layout, EventArgs.Empty); });
                    },
                    milliseconds)
            };
            layout.GestureRecognizers.Add(gesture);

            return layout;
        }

        /// <summary>
        /// Default icons for the unchecked and checked states of Checkbox; callers can replace
        /// both.
        /// </summary>
        private const string CheckboxIcon = "ico_check_empty_white.png";
        private const string CheckboxIconActive = "ico_check_blue.png";

        /// <summary>
        /// Toggling image built on Image. The checked state lives only in the captured active
        /// parameter, so callers must track it through their own handler if they need it later.
        /// </summary>
        public static AppImage Checkbox(bool active, EventHandler handler = null, int? width = null, int? height = null, string icon = CheckboxIcon, string iconActive = CheckboxIconActive, double opacity = 0.5)
        {
            // Image gets a wrapper handler instead of the caller's, so every tap passes through
            // the toggle logic below. Width and height default to 20 before Image scales them.
            var layout = AppButton.Image(
                file: active ? iconActive : icon,
                handler: (object sender, EventArgs args) =>
                {
                    // Image already queues this wrapper, so the toggle is queued a second time
                    // before it runs.
                    ExtendedMainThread.BeginInvokeOnMainThread(() =>
                    {
                        // Image passes its AppImage as sender, so this check passes for its taps.
                        // Any other sender is ignored without calling the handler.
                        if (sender is not AppImage image)
                        {
                            return;
                        }

                        // The caller's handler runs before the flip, so at that moment the image
                        // still shows the previous icon and opacity.
                        handler?.Invoke(sender, args);

                        // The assignment flips the captured flag and then tests its new value.
                        // Built with active false, the first tap makes it true and shows
                        // iconActive at opacity 1. The second tap returns to icon at the given
                        // opacity, 0.5 by default.
                        if (active = !active)
                        {
                            image.Source = iconActive;
                            image.Opacity = 1;
                        }
                        else
                        {
                            image.Source = icon;
                            image.Opacity = opacity;
                        }
                    });
                },
                width: width ?? 20,
                height: height ?? 20);

            // Initial opacity matches the starting state; the icon was already chosen when Image
            // was called.
            layout.Opacity = active ? 1 : opacity;

            return layout;
        }

        /// <summary>
        /// Tappable image with optional scaled size. It is the base of Checkbox.
        /// </summary>
        public static AppImage Image(
            string file,
            EventHandler handler = null,
            int? width = null,
            int? height = null,
            string automationId = "ImageButton",
            Type reportsType = null,
            string reportsText = null,
            int milliseconds = 1000
            )
        {
            // Both alignments are FillAndExpand, so with no width or height the image grows to
            // fill its cell.
            var layout = new AppImage
            {
                AutomationId = automationId,
                Source = file,
                HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand,
                VerticalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand
            };

            if (width != null)
            {
                layout.WidthRequest = ScaleHelper.Scaled(width.Value);
            }

            if (height != null)
            {
                layout.HeightRequest = ScaleHelper.Scaled(height.Value);
            }

            // With a null handler the image is returned without a gesture.
            if (handler == null)
            {
                return layout;
            }

            // Same report-then-queue command as the other factories, with the image as the
            // handler's sender.
            var gesture = new TapGestureRecognizer
            {
                Command = SingleRunCommand.Create(
                    () =>
                    {
                        if (reportsType != null && !string.IsNullOrEmpty(reportsText))
                        {
                            Reports.Click(
                                sender: reportsType,
                                button: reportsText
                                );
                        }

                        ExtendedMainThread.BeginInvokeOnMainThread(() => { handler(layout, EventArgs.Empty); });
                    },
                    milliseconds)
            };
            layout.GestureRecognizers.Add(gesture);

            return layout;
        }

        /// <summary>
        /// Like Image, but a handler also wraps the image in a coloured rounded Frame. With no
        /// handler, bgColor is unused and the bare image is returned.
        /// </summary>
        public static Xamarin.Forms.View ImageWithBackgroundView(
            string file,
            Color bgColor,
            EventHandler handler = null,
            int? width = null,
            int? height = null,
            string automationId = "ImageButton",
            Type reportsType = null,
            string reportsText = null,
            int milliseconds = 1000
            )
        {
            var layout = new AppImage
            {
                AutomationId = automationId,
                Source = file,
                HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand,
                VerticalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand
            };

            if (width != null)
            {
                layout.WidthRequest = ScaleHelper.Scaled(width.Value);
            }

            if (height != null)
            {
                layout.HeightRequest = ScaleHelper.Scaled(height.Value);
            }

            // The early return happens before the Frame is built, which is why a display-only
            // image has no background.
            if (handler == null)
            {
                return layout;
            }

            // The gesture sits on the inner image, so the Frame's 5-unit padding is not itself
            // part of the tap target.
            var gesture = new TapGestureRecognizer
            {
                Command = SingleRunCommand.Create(
                    () =>
                    {
                        if (reportsType != null && !string.IsNullOrEmpty(reportsText))
                        {
                            Reports.Click(
                                sender: reportsType,
                                button: reportsText
                                );
                        }

                        ExtendedMainThread.BeginInvokeOnMainThread(() => { handler(layout, EventArgs.Empty); });
                    },
                    milliseconds)
            };
            layout.GestureRecognizers.Add(gesture);

            // Fixed padding 5 and radius 6 with no shadow; unlike ImageText there is no margin
            // option.
            return new Frame()
            {
                Padding = new Thickness(5, 5, 5, 5),
                HasShadow = false,
                CornerRadius = 6,
                BackgroundColor = bgColor,
                Content = layout
            };
        }

        /// <summary>
        /// Centred text label at font size 15 that acts as a link. Its default colour follows the
        /// same dark-mode rule as Simple.
        /// </summary>
        public static Xamarin.Forms.View LinkButton(
            string title,
            EventHandler handler,
            Color? textColor = null,
            Type reportsType = null,
            string reportsText = null,
            int milliseconds = 1000
            )
        {
            textColor ??= PropertyStorage.IsDarkModeEnabled ? StyleKit.DangerBackgroundColor : StyleKit.PrimaryBackgroundColor;

            var layout = new Label()
            {
                Text = title,
                TextColor = textColor.Value,
                FontSize = 15,
                HorizontalTextAlignment = TextAlignment.Center
            };

            // A null handler returns plain text.
            if (handler == null)
            {
                return layout;
            }

            // Same report-then-queue command, with the label as the handler's sender.
            var gesture = new TapGestureRecognizer
            {
                Command = SingleRunCommand.Create(
                    () =>
                    {
                        if (reportsType != null && !string.IsNullOrEmpty(reportsText))
                        {
                            Reports.Click(
                                sender: reportsType,
                                button: reportsText
                                );
                        }

                        ExtendedMainThread.BeginInvokeOnMainThread(() => { handler(layout, EventArgs.Empty); });
                    },
                    milliseconds)
            };
            layout.GestureRecognizers.Add(gesture);

            return layout;
        }

        /// <summary>
        /// Shared builder behind Primary, Danger, White, Default and Simple. Explicit colours are
        /// required here, while the presets supply them from StyleKit.
        /// </summary>
        public static Xamarin.Forms.Button Button(
            string title,
            EventHandler handler,
            Color backgroundColor,
            Color textColor,
            double? fontSize = null,
            Xamarin.Forms.FontAttributes fontAttributes = Xamarin.Forms.FontAttributes.None,
            string automationId = "Button",
            Type reportsType = null,
            string reportsText = null,
            int milliseconds = 1000,
            int? cornerRadius = null
            )
        {
            // Missing font size becomes 15 so FontSize can be set from Value.
            fontSize ??= 15;

            // Horizontal padding 5, no vertical padding, fills the width. A null cornerRadius
            // becomes 6.
            var layout = new Xamarin.Forms.Button()
            {
                Padding = new Thickness(5, 0),
                Text = title,
                BackgroundColor = backgroundColor,
                TextColor = textColor,
                FontAttributes = fontAttributes,
                AutomationId = automationId,
                FontSize = fontSize.Value,
                HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand,
                CornerRadius = cornerRadius ?? 6,
            };

            // With no handler no Command is set, so the button renders but tapping it does
            // nothing.
            if (handler == null)
            {
                return layout;
            }

            // The behaviour goes on the Button's Command, not its Clicked event. Assigning another
            // Command later replaces both the reporting and the handler call.
            layout.Command = SingleRunCommand.Create(
                    () =>
                    {
                        if (reportsType != null && !string.IsNullOrEmpty(reportsText))
                        {
                            Reports.Click(
                                sender: reportsType,
                                button: reportsText
                                );
                        }

                        // The button itself is passed as sender, with EventArgs.Empty.
                        ExtendedMainThread.BeginInvokeOnMainThread(() => { handler(layout, EventArgs.Empty); });
                    },
                    milliseconds);

            return layout;
        }

        /// <summary>
        /// Category names for Tag. Each one is also the middle part of the icon file name, as in
        /// "tag_{0}.png".
        /// </summary>
        public const string TagBooksCulture = "books_culture";
        public const string TagFashionBeauty = "fashion_beauty";
        public const string TagFoodDrinks = "food_drinks";
        public const string TagGames = "games";
        public const string TagHobbies = "hobbies";
        public const string TagMoviesTv = "movies_tv";
        public const string TagMusic = "music";
        public const string TagOther = "other";
        public const string TagProfession = "profession";
        public const string TagSports = "sports";
        public const string TagTravel = "travel";

        /// <summary>
        /// Known categories used by Tag's Contains check. A name missing from this list gets no
        /// icon even if a matching image exists.
        /// </summary>
        private static readonly List<string> Categories = new()
        {
            TagBooksCulture,
            TagFashionBeauty,
            TagFoodDrinks,
            TagGames,
            TagHobbies,
            TagMoviesTv,
            TagMusic,
            TagOther,
            TagProfession,
            TagSports,
            TagTravel
        };
    }
}
