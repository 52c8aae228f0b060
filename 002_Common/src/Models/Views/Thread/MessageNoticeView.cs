/*
 * Small chat views: an abstract notice label shown under a message, with sent and read variants,
 * and a centred member card shown when there are no results. The notice classes differ only in the
 * text they pass to the shared base constructor, which sets alignment, style and colour. The card
 * computes one size from the screen width and uses it for the photo request, the photo grid and
 * the offset of the verified icon.
 */
using System;
using Xamarin.Forms;
using Common.DataModels;
using Common.Models.Locale;

namespace Common.Models.Views.Thread {
    /// <summary>
    /// Message Notice View - Aprašas po žinute ir nuotraukai.
    /// </summary>
    public abstract class MessageNoticeView : Label {
        /// <summary>
        /// Aligns the label to the end of the row and applies the small H6 style, then sets the
        /// light thread text colour directly on the label.
        /// </summary>
        public MessageNoticeView(string text) {
            Text = text;
            HorizontalOptions = LayoutOptions.End;
            Style = StyleKit.ContentLabelStyleH6();
            TextColor = StyleKit.ThreadLightTextOverBackgroundColor;
        }
    }

    public class MessageSentNoticeView : MessageNoticeView {
        public MessageSentNoticeView() : base(Translation.T("Nusiųsta")) {
        }

        /// <summary>
        /// Lets callers show any text with the same styling in place of the default translated
        /// text.
        /// </summary>
        public MessageSentNoticeView(string message) : base(message) {
        }
    }

    public class MessageReadNoticeView : MessageNoticeView {
        public MessageReadNoticeView() : base(Translation.T("Perskaityta")) {
        }
    }

    /// <summary>
    /// Nėra rezultatų.
    /// </summary>
    internal class NoResultMemberView : StackLayout {
        /// <summary>
        /// Half the screen width, capped at 250: a 360-wide screen gives 180, and an 800-wide
        /// screen gives 250. The initializer runs before the constructor body, so the value is
        /// already set when _Content uses it.
        /// </summary>
        private readonly double _size = Math.Min(App.DisplayScreenWidth / 2, 250);

        public NoResultMemberView(MemberListItem item, string title, string subtitle, Action profileCallback, StackLayout append = null) {
            // A null item is reported and leaves an empty layout.
            Helpers.Reports.Assert(item != null, typeof(NoResultMemberView), nameof(NoResultMemberView), "item == null");
            if (item == null) {
                return;
            }

            _Content(item, title, subtitle, profileCallback, append);
        }

        private void _Content(MemberListItem item, string title, string subtitle, Action profileCallback, StackLayout append = null) {
            // The profile photo URL is built from the member's photo and sex, requested at the
            // computed size in both dimensions.
            var photoUri = new Uri(Helpers.Media.Profile(item.Photo, item.Sex, _size, _size));

            HorizontalOptions = LayoutOptions.CenterAndExpand;
            VerticalOptions = LayoutOptions.CenterAndExpand;
            Padding = new Thickness(30, 30, 30, 0);
            Spacing = 15;
            // A one-cell grid lets the photo and the verified icon share the same cell, and the
            // icon, added second, sits at the photo's bottom-right.
            var photoGrid = new Grid {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = _size,
                HeightRequest = _size,
                RowDefinitions = {
                    new RowDefinition {
                        Height = GridLength.Star
                    }
                },
                ColumnDefinitions = {
                    new ColumnDefinition {
                        Width = GridLength.Star
                    }
                }
            };
            var photoImage = new CircleImage {
                WidthRequest = _size,
                HeightRequest = _size,
                Aspect = Aspect.AspectFill,
                IsOpaque = true,
                HorizontalOptions = LayoutOptions.Center,
                Source = new UriImageSource {
                    Uri = photoUri
                }
            };

            const int verifiedIconSize = 30;
            // The right and bottom insets scale with the photo: at size 250 they are 12.5 and 25.
            // The icon is always added, and IsPhotoVerified only controls whether it is visible.
            var verifiedIcon = new AppImage {
                Aspect = Aspect.AspectFill,
                IsOpaque = true,
                WidthRequest = verifiedIconSize,
                HeightRequest = verifiedIconSize,
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(0, 0, _size * 0.05, _size * 0.1),
                Source = "ico_verify.png",
                IsVisible = item.IsPhotoVerified
            };
            
            photoGrid.Children.Add(photoImage);

            Grid.SetRow(verifiedIcon, 0);
            Grid.SetColumn(verifiedIcon, 0);
            photoGrid.Children.Add(verifiedIcon);
            
            // Tapping anywhere on the photo cell runs profileCallback through SingleRunCommand,
            // and a null callback does nothing.
            photoGrid.GestureRecognizers.Add(new TapGestureRecognizer {
                Command = SingleRunCommand.Create(() => {
                    profileCallback?.Invoke();
                })
            });
            Children.Add(photoGrid);

            var badges = item.Badges;
            // Badges are flags, so both badge icons can appear, stacked one above the other in
            // this order.
            if (badges.HasFlag(MemberBadge.LikelyToReply)) {
                Children.Add(new AppImage {
                    WidthRequest = 50,
                    HeightRequest = 50,
                    Source = "ico_response_rate.png",
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    BackgroundColor = Color.Transparent
                });
            }

            if (badges.HasFlag(MemberBadge.Friendly)) {
                Children.Add(new AppImage {
                    WidthRequest = 50,
                    HeightRequest = 50,
                    Source = "ico_friendly_member.png",
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    BackgroundColor = Color.Transparent
                });
            }

            // Title and subtitle are added only when they are non-empty, so missing text leaves no
            // blank label; append, when given, always comes last.
            if (!string.IsNullOrEmpty(title)) {
                Children.Add(new Label {
                    Style = StyleKit.ContentLabelStyleH3(),
                    TextColor = StyleKit.ThreadTextOverBackgroundColor,
                    FontAttributes = FontAttributes.Bold,
                    Text = title,
                    HorizontalTextAlignment = TextAlignment.Center,
                });
            }

            if (!string.IsNullOrEmpty(subtitle)) {
                Children.Add(new Label {
                    Style = StyleKit.ContentLabelStyle(),
                    TextColor = StyleKit.ThreadTextOverBackgroundColor,
                    Text = subtitle,
                    HorizontalTextAlignment = TextAlignment.Center,
                });
            }

            if (append != null) {
                Children.Add(append);
            }
        }
    }
}
