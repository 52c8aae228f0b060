/*
 * Builds the card for one member in a member grid and refreshes it each time a MemberListItem is
 * bound, so one card instance can show different members in turn. The constructor creates every
 * control and lays out the photo and the header. The footer is assembled once, on the first
 * BindingContextChanged, so that subclasses can supply an action row through the virtual
 * ActionButton. Each binding clears and reloads the photos, picks the header tags, badges and
 * status dot, and fills the footer texts. It also replaces the tap gestures with ones bound to the
 * new item, then calls ActionButtonBindingContextChanged. The subclasses differ only in that
 * action row: two rebuild decline and accept buttons for each item, and one leaves an empty spaced
 * row.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Common.DataModels;
using Common.Helpers;
using Common.Models;
using Common.Models.Locale;
using Common.Models.Views;
using Common.Pages.Stats;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;

namespace Common.Models.DataTemplates
{
    /// <summary>
    /// Base card. The page type, the tap callbacks and the blur and forbidden flags are kept in
    /// readonly fields and read on every binding. A WatchersPage type gets a date row in place of
    /// the subtitle.
    /// </summary>
    public class MemberListItemDataTemplateViewModel : BaseDataTemplateViewModel
    {
        /// <summary>
        /// Passed to the base as the card's proportion. The fixed blurred request size of 100 by
        /// 140 below keeps the same 1.4 proportion.
        /// </summary>
        private const double Ratio = 1.4;

        /// <summary>
        /// One card of the member grid: the photo over its placeholder fills the card, the corner
        /// tags sit on top and the footer at the bottom. blur asks for blurred photos (hidden
        /// lists) and forbidden hides the action area, badges and menu.
        /// </summary>
        public MemberListItemDataTemplateViewModel(Type type, Size screenSize, int size,
            Func<MemberListItem, Task> actionSheetTapped, Action<MemberListItem> titleTapped,
            bool blur, bool forbidden)
            : base(StyleKit.ContentBackgroundColor, screenSize, size, Ratio)
        {
            _type = type;
            _actionSheetTapped = actionSheetTapped;
            _titleTapped = titleTapped;
            _blur = blur;
            _forbidden = forbidden;

            // Both images use AspectFill, so the member photo is cropped to the card rather than
            // letterboxed.
            _photo = new AppImage { BackgroundColor = Color.Transparent, Aspect = Aspect.AspectFill, IsOpaque = true };
            _photoPlaceholder = new AppImage { BackgroundColor = StyleKit.NavigationBackgroundColor, Aspect = Aspect.AspectFill, IsOpaque = true };

            _headerLeftLabel = new Label { Style = SubLabelStyle, FontAttributes = FontAttributes.Bold };
            _headerRightLabel = new Label { Style = SubLabelStyle, FontAttributes = FontAttributes.Bold };
            // The right header shows either this check image (followed) or the label, never both;
            // _HeaderBindingContextChanged picks one for each item.
            _headerRightCheckImage = new AppImage { WidthRequest = 12, HeightRequest = 12, Source = "ico_check_white.png", IsVisible = false };
            _headerLeft = new Frame { HasShadow = false, CornerRadius = 5, Padding = new Thickness(5, 2), HorizontalOptions = LayoutOptions.Start, IsVisible = false };
            _headerRight = new Frame { HasShadow = false, CornerRadius = 5, Padding = new Thickness(5, 2), HorizontalOptions = LayoutOptions.EndAndExpand, IsVisible = false };

            _likelyToReplyBadge = new AppImage { WidthRequest = IconSize, HeightRequest = IconSize, Source = "ico_response_rate.png", IsVisible = false };
            _friendlyMemberBadge = new AppImage { WidthRequest = IconSize, HeightRequest = IconSize, Source = "ico_friendly_member.png", IsVisible = false };
            _footerStatusIndicator = new Ellipse { WidthRequest = 8, HeightRequest = 8, VerticalOptions = LayoutOptions.Center, IsVisible = false };
            _footerActionSheetIcon = new AppImage { WidthRequest = IconSize, HeightRequest = IconSize, Source = "ico_settings_white.png" };
            // The spinner shares the action sheet frame with the settings icon and is created
            // running. Only IsVisible is toggled, to swap it with the icon while the action sheet
            // callback runs.
            _footerActionSheetActivityIndicator = new ActivityIndicator { WidthRequest = IconSize, HeightRequest = IconSize, Color = Color.White, IsRunning = true, IsVisible = false };
            _footerActionSheet = new Frame { HasShadow = false, CornerRadius = 10, Padding = 3, BackgroundColor = ColorPalette.Black.Background.MultiplyAlpha(AlphaValue) };

            _footerTitleLayout = new StackLayout { HorizontalOptions = LayoutOptions.StartAndExpand, VerticalOptions = LayoutOptions.End };
            _footer = new StackLayout { Spacing = 0, VerticalOptions = LayoutOptions.EndAndExpand, Padding = 5 };
            _footerText = new Frame { HasShadow = false, CornerRadius = 10, BackgroundColor = ColorPalette.Black.Background.MultiplyAlpha(AlphaValue) };
            _footerTextTitleLabel = new Label { Style = LabelStyle, TextColor = Color.White, FontAttributes = FontAttributes.Bold, LineBreakMode = LineBreakMode.TailTruncation };
            _footerTextSubtitleLabel = new Label { Style = SubLabelStyle, TextColor = Color.White, LineBreakMode = LineBreakMode.TailTruncation };
            _footerTextDate = new StackLayout();
            _footerTextDateLabel = new Label { Style = SubLabelStyle, TextColor = Color.White, LineBreakMode = LineBreakMode.TailTruncation };

            // Row 0 is sized by the header and row 1 takes the remaining height, which lets the
            // footer, with EndAndExpand, sit at the bottom.
            var grid = new Grid
            {
                RowSpacing = 0,
                WidthRequest = CalculatedWidth,
                HeightRequest = CalculatedHeight,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
                }
            };

            // The placeholder is added before the photo, so the photo is drawn on top once loaded.
            // Both span the two rows, so they cover the whole card behind the header and footer.
            grid.Children.Add(_photoPlaceholder, 0, 0);
            grid.Children.Add(_photo, 0, 0);
            Grid.SetRowSpan(_photoPlaceholder, 2);
            Grid.SetRowSpan(_photo, 2);

            // _Header also sets the header frames' contents, so it must run after those frames are
            // created above.
            var header = _Header();
            header.Padding = 5;
            grid.Children.Add(header, 0, 0);
            // _footer is placed here while still empty; _Footer fills it only on the first
            // binding.
            grid.Children.Add(_footer, 0, 1);

            Children.Add(Rounded(grid));

            // ActionButton is virtual and the subclasses set what it returns in their own
            // constructors, which run after this one, so the footer is filled on the first
            // binding, before the binding steps read it.
            BindingContextChanged += _FooterOnFirstBinding;
        }

        private void _FooterOnFirstBinding(object sender, EventArgs args)
        {
            // Unsubscribe before building. _Footer adds children to _footer, _footerTitleLayout
            // and _footerTextDate, so a second run would add them again.
            BindingContextChanged -= _FooterOnFirstBinding;

            _Footer();
        }

        protected override void OnBindingContextChanged()
        {
            // The base call raises BindingContextChanged, which builds the footer on the first
            // binding. It must therefore come before the steps below that fill the footer.
            base.OnBindingContextChanged();

            // A context of any other type, or null, leaves the card showing whatever it last held.
            if (BindingContext is MemberListItem item)
            {
                _PhotoBindingContextChanged(item);
                _HeaderBindingContextChanged(item);
                _IconsBindingContextChanged(item);
                _FooterBindingContextChanged(item);

                ActionButtonBindingContextChanged(item);
            }
        }

        private void _PhotoBindingContextChanged(MemberListItem item)
        {
            // Both sources are cleared first, so a reused card doesn't keep showing the previous
            // member's photo while the new one loads.
            _photoPlaceholder.Source =
            _photo.Source = null;

            // Blurred photos are requested at a fixed 100 by 140. Otherwise the card's calculated
            // size is rounded to whole pixels, so a width of 170.4 becomes 170.
            var width = _blur
                ? 100
                : System.Convert.ToInt32(CalculatedWidth);

            var height = _blur
                ? 140
                : System.Convert.ToInt32(CalculatedHeight);

            // An absolute photo address is used as it is for both the photo and its placeholder.
            // Only relative ones go through Media.Profile and Media.ProfilePlaceholder with the
            // size above. The results are stored on the item as well as loaded here.
            item.UrlForList = Media.IsAbsolute(item.Photo.FixSchema()) ? item.Photo.FixSchema() : _blur
                ? Media.Profile(item.Photo, item.Sex, width, height, "blur", true, 10, 20)
                : Media.Profile(item.Photo, item.Sex, width, height, "profile");

            item.UrlPlaceholderForList = Media.IsAbsolute(item.Photo.FixSchema())
                ? item.Photo.FixSchema()
                : Media.ProfilePlaceholder(item.Photo, item.Sex, width, height);

            // new Uri(string) throws on a relative string, so both URLs built above must come out
            // absolute.
            _photoPlaceholder.Source = ImageSource.FromUri(new Uri(item.UrlPlaceholderForList));
            _photo.Source = ImageSource.FromUri(new Uri(item.UrlForList));
        }

        private void _HeaderBindingContextChanged(MemberListItem item)
        {
            // Only one left tag is shown, checked in the order admin, diamond, gold, silver; a
            // member flagged both admin and VIP shows ADMIN.
            if (item.IsAdmin)
            {
                _headerLeft.IsVisible = true;

                _headerLeft.BackgroundColor = StyleKit.AdminBackgroundColor
                    .MultiplyAlpha(HeaderAlphaValue);

                _headerLeftLabel.TextColor = StyleKit.AdminTextColor;
                _headerLeftLabel.Text = "ADMIN";
                _headerLeftLabel.IsVisible = true;
            }

            else if (item.IsVipDiamond)
            {
                _headerLeft.IsVisible = true;

                _headerLeft.BackgroundColor = StyleKit.VipDiamondBackgroundColor
                    .MultiplyAlpha(HeaderAlphaValue);

                _headerLeftLabel.TextColor = StyleKit.VipDiamondTextColor;
                _headerLeftLabel.Text = "VIP";
                _headerLeftLabel.IsVisible = true;
            }

            else if (item.IsVipGold)
            {
                _headerLeft.IsVisible = true;

                _headerLeft.BackgroundColor = StyleKit.VipGoldBackgroundColor
                    .MultiplyAlpha(HeaderAlphaValue);

                _headerLeftLabel.TextColor = StyleKit.VipGoldTextColor;
                _headerLeftLabel.Text = "VIP";
                _headerLeftLabel.IsVisible = true;
            }

            else if (item.IsVipSilver)
            {
                _headerLeft.IsVisible = true;

                _headerLeft.BackgroundColor = StyleKit.VipSilverBackgroundColor
                    .MultiplyAlpha(HeaderAlphaValue);

                _headerLeftLabel.TextColor = StyleKit.VipSilverTextColor;
                _headerLeftLabel.Text = "VIP";
                _headerLeftLabel.IsVisible = true;
            }

            else
            {
                // With no role, the frame and label are hidden, so a reused card drops the
                // previous member's tag.
                _headerLeft.IsVisible = false;
                _headerLeftLabel.IsVisible = false;
            }

            // The right tag is chosen in the order new, friend, followed. Followed shows the check
            // image in place of text.
            if (item.IsNew)
            {
                _headerRight.IsVisible = true;

                _headerRight.BackgroundColor = ColorPalette.Red.Background
                    .MultiplyAlpha(HeaderAlphaValue);

                _headerRightLabel.TextColor = ColorPalette.Red.Text;
                _headerRightLabel.Text = "Nauja".T();

                _headerRightLabel.IsVisible = true;
                _headerRightCheckImage.IsVisible = false;
            }

            else if (item.IsFriend)
            {
                _headerRight.IsVisible = true;

                _headerRight.BackgroundColor = ColorPalette.Green.Background
                    .MultiplyAlpha(HeaderAlphaValue);

                _headerRightLabel.TextColor = ColorPalette.Green.Text;
                _headerRightLabel.Text = "D";

                _headerRightLabel.IsVisible = true;
                _headerRightCheckImage.IsVisible = false;
            }

            else if (item.IsFollowed)
            {
                _headerRight.IsVisible = true;

                _headerRight.BackgroundColor = ColorPalette.Red.Background
                    .MultiplyAlpha(HeaderAlphaValue);

                _headerRightLabel.IsVisible = false;
                _headerRightCheckImage.IsVisible = true;
            }

            else
            {
                _headerRight.IsVisible = false;
                _headerRightCheckImage.IsVisible = false;
            }
        }

        /// <summary>
        /// Likely-to-reply is also hidden when the card is forbidden. The friendly badge follows
        /// only its flag, but _Footer hides its container when the card is forbidden.
        /// </summary>
        private void _IconsBindingContextChanged(MemberListItem item)
        {
            _likelyToReplyBadge.IsVisible = item.Badges.HasFlag(MemberBadge.LikelyToReply) && !_forbidden;
            _friendlyMemberBadge.IsVisible = item.Badges.HasFlag(MemberBadge.Friendly);
        }

        private void _FooterBindingContextChanged(MemberListItem item)
        {
            _footer.IsVisible = true;

            // On WatchersPage, a blurred card shows the footer text box only if there is a
            // subtitle (shown as the date). An unblurred card shows it only if there is a title.
            // The date row gets a 2-unit top gap only when an unblurred title sits above it.
            if (_type == typeof(WatchersPage))
            {
                _footerText.IsVisible = _blur
                    ? !string.IsNullOrEmpty(item.Subtitle)
                    : !string.IsNullOrEmpty(item.TitleSimple);

                _footerTextDate.Margin = !_blur && !string.IsNullOrEmpty(item.TitleSimple) ? new Thickness(0, 2, 0, 0) : new Thickness(0);
                _footerTextDate.IsVisible = !string.IsNullOrEmpty(item.Subtitle);
                _footerTextDateLabel.Text = item.Subtitle;
            }
            else
            {
                // Other pages hide the footer text only when the card is forbidden and has no
                // subtitle.
                _footerText.IsVisible = !_forbidden || !string.IsNullOrEmpty(item.Subtitle);
            }

            // Status 1 and 2 show the dot in the online and sleeping colours; any other value
            // hides it.
            if (item.Status == 1)
            {
                _footerStatusIndicator.IsVisible = true;
                _footerStatusIndicator.Fill = new SolidColorBrush(StyleKit.StatusIndicatorOnline);
            }
            else if (item.Status == 2)
            {
                _footerStatusIndicator.IsVisible = true;
                _footerStatusIndicator.Fill = new SolidColorBrush(StyleKit.StatusIndicatorSleeping);
            }
            else
            {
                _footerStatusIndicator.IsVisible = false;
            }

            // Vertical padding is 7 with a title alone and 5 when a subtitle adds a second line;
            // horizontal padding stays 10.
            _footerText.Padding = new Thickness(10, string.IsNullOrEmpty(item.Subtitle) ? 7 : 5);
            _footerTextTitleLabel.Text = item.TitleSimple;

            if (!string.IsNullOrEmpty(item.Subtitle))
            {
                _footerTextSubtitleLabel.IsVisible = true;
                _footerTextSubtitleLabel.Text = item.Subtitle;
            }
            else
            {
                _footerTextSubtitleLabel.IsVisible = false;
            }
            
            // Set on every binding, on iOS only; other platforms keep the size from SubLabelStyle.
            if (Device.RuntimePlatform == Device.iOS)
            {
                _footerTextSubtitleLabel.FontSize = 10;
            }

            // With no action sheet callback, no gesture is attached and the settings frame is
            // hidden below.
            if (_actionSheetTapped != null)
            {
                var tapActionSheetGesture = new TapGestureRecognizer
                {
                    Command = SingleRunCommand.Create(() => ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                    {
                        _footerActionSheetIcon.IsVisible = false;
                        _footerActionSheetActivityIndicator.IsVisible = true;

                        var task = _actionSheetTapped?.Invoke(item);
                        
                        if (task != null)
                        {
                            await task;
                        }

                        _footerActionSheetIcon.IsVisible = true;
                        _footerActionSheetActivityIndicator.IsVisible = false;
                    }))
                };

                // The previous binding's recognizer is removed before the new one is added, so
                // taps reach only the item captured in this closure. This code adds just one
                // recognizer to the icon.
                if (_footerActionSheetIcon.GestureRecognizers.ElementAtOrDefault(0) != null)
                {
                    _footerActionSheetIcon.GestureRecognizers.RemoveAt(0);
                }

                _footerActionSheetIcon.GestureRecognizers.Add(tapActionSheetGesture);
            }

            _footerActionSheet.IsVisible = _actionSheetTapped != null;

            // The title gesture is attached even when _titleTapped is null, in which case a tap
            // does nothing; every subclass here passes null.
            var tapTitleGesture = new TapGestureRecognizer
            {
                Command = SingleRunCommand.Create(() => _titleTapped?.Invoke(item))
            };

            if (_footerTitleLayout.GestureRecognizers.ElementAtOrDefault(0) != null)
            {
                _footerTitleLayout.GestureRecognizers.RemoveAt(0);
            }

            _footerTitleLayout.GestureRecognizers.Add(tapTitleGesture);
        }

        private static readonly Style LabelStyle = StyleKit.ContentLabelStyleH5();
        private static readonly Style SubLabelStyle = StyleKit.ContentLabelStyleH6();
        /// <summary>
        /// Badge and action icon size: 23 on iOS, 25 on other platforms.
        /// </summary>
        private static readonly int IconSize = Device.RuntimePlatform == Device.iOS ? 23 : 25;

        private readonly AppImage  _photo;
        private readonly AppImage  _photoPlaceholder;

        private readonly Frame  _headerLeft;
        private readonly Frame  _headerRight;
        private readonly Label  _headerLeftLabel;
        private readonly Label  _headerRightLabel;
        private readonly AppImage  _headerRightCheckImage;

        private readonly AppImage  _likelyToReplyBadge;
        private readonly AppImage  _friendlyMemberBadge;
        private readonly Ellipse  _footerStatusIndicator;
        private readonly ActivityIndicator  _footerActionSheetActivityIndicator;
        private readonly Frame  _footerActionSheet;
        private readonly AppImage  _footerActionSheetIcon;

        private readonly StackLayout  _footerTitleLayout;
        private readonly StackLayout  _footer;
        private readonly Frame _footerText;
        private readonly Label  _footerTextTitleLabel;
        private readonly Label  _footerTextSubtitleLabel;
        private readonly StackLayout _footerTextDate;
        private readonly Label  _footerTextDateLabel;

        /// <summary>
        /// Callbacks and flags are fixed at construction. _type chooses the footer layout in both
        /// _Footer and _FooterBindingContextChanged.
        /// </summary>
        private readonly Func<MemberListItem, Task> _actionSheetTapped;
        private readonly Action<MemberListItem> _titleTapped;
        private readonly bool _forbidden;
        private readonly bool _blur;
        private readonly Type _type;

        /// <summary>
        /// Puts the label into the left frame, and the label plus the check image into the right
        /// frame. Returns a horizontal row with the left tag at the start and the right tag pushed
        /// to the end. The left frame's IsVisible set here is reset on every binding.
        /// </summary>
        private StackLayout _Header()
        {
            _headerLeft.Content = _headerLeftLabel;
            _headerLeft.IsVisible = !_forbidden;

            _headerRight.Content = new StackLayout
            {
                Children =
                {
                    _headerRightLabel,
                    _headerRightCheckImage
                }
            };

            return new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,

                Children =
                {
                    _headerLeft, _headerRight
                }
            };
        }
        
        /// <summary>
        /// Builds the footer once. The title row with the status dot is hidden when forbidden.
        /// Below it comes either the clock-and-date row for WatchersPage or the subtitle label, all
        /// wrapped in the tappable title layout. ActionButton goes first in _footer, above a row
        /// holding the title and, on the right, the badges and the action sheet frame.
        /// </summary>
        private StackLayout _Footer()
        {
            _footerText.Content = new StackLayout
            {
                Spacing = 0,
                Children =
                {
                    new StackLayout
                    {
                        IsVisible = !_forbidden,
                        Orientation = StackOrientation.Horizontal,
                        
                        Children =
                        {
                            _footerStatusIndicator,

                            _footerTextTitleLabel
                        }
                    }
                }
            };

            // Cast back to reach the inner stack just assigned, so the date row or the subtitle is
            // appended below the title row.
            var footerTextStackLayout = (StackLayout) _footerText.Content;

            if (_type == typeof(WatchersPage))
            {
                _footerTextDate.Children.Add(new StackLayout
                {
                    Spacing = 3,
                    Orientation = StackOrientation.Horizontal,
                    Children =
                    {
                        new AppImage
                        {
                            WidthRequest = 13,
                            HeightRequest = 13,
                            Source = "ico_clock_white.png"
                        },

                        _footerTextDateLabel
                    }
                });
                
                footerTextStackLayout.Children.Add(_footerTextDate);
            }
            else
            {
                footerTextStackLayout.Children.Add(_footerTextSubtitleLabel);
            }

            _footerTitleLayout.Children.Add(new StackLayout
            {
                Padding = 0,
                Spacing = 0,

                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.End,

                Children =
                {
                    _footerText
                }
            });

            _footerActionSheet.Content = new StackLayout
            {
                Children =
                {
                    _footerActionSheetIcon,
                    _footerActionSheetActivityIndicator
                }
            };
            
            // Called here rather than in the constructor because subclasses create the returned
            // view in their own constructors. It is hidden when the card is forbidden.
            var actionButton = ActionButton();

            actionButton.IsVisible = !_forbidden;

            _footer.Children.Add(actionButton);

            // EndAndExpand pushes this row to the bottom of the footer, below the action row.
            _footer.Children.Add(new StackLayout
            {
                VerticalOptions = LayoutOptions.EndAndExpand,
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    _footerTitleLayout,

                    new StackLayout
                    {
                        IsVisible = !_forbidden,
                        VerticalOptions = LayoutOptions.EndAndExpand,
                        Orientation = StackOrientation.Vertical,
                        Spacing = 2,
                        Children =
                        {
                            _likelyToReplyBadge,
                            _friendlyMemberBadge,
                            _footerActionSheet
                        }
                    }
                }
            });

            return _footer;
        }

        /// <summary>
        /// The default is an empty layout, so the base card adds nothing in the action row.
        /// </summary>
        protected virtual View ActionButton() => new StackLayout();

        /// <summary>
        /// Called last on every binding with the bound item; the base version does nothing.
        /// </summary>
        protected virtual void ActionButtonBindingContextChanged(MemberListItem item = null)
        {
        }
    }

    /// <summary>
    /// Card with decline and accept buttons under the photo. It never blurs or forbids and passes
    /// no title callback.
    /// </summary>
    public class MemberListItemInviteDataTemplateViewModel : MemberListItemDataTemplateViewModel
    {
        public MemberListItemInviteDataTemplateViewModel(Type type, Size screenSize,
            int size,
            Func<MemberListItem, Task> actionSheetTapped,
            Action<MemberListItem> actionButtonYesTapped,
            Action<MemberListItem> actionButtonNoTapped)
            : base(type, screenSize, size, actionSheetTapped, null, false, false)
        {
            // Assigned after the base constructor has run. That works because ActionButton is
            // first read on the first binding.
            _actionButton = new Grid
            {
                Padding = new Thickness(10, 0, 10, 5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                },

                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
                }
            };

            _actionButtonYesTapped = actionButtonYesTapped;
            _actionButtonNoTapped = actionButtonNoTapped;
        }

        protected override View ActionButton() => _actionButton;

        /// <summary>
        /// Buttons are recreated on each binding so that their handlers capture the current item.
        /// The old pair is cleared first. Then decline goes in column 0 and accept in column 1,
        /// each column taking half the width.
        /// </summary>
        protected override void ActionButtonBindingContextChanged(MemberListItem item = null)
        {
            if (item == null)
            {
                return;
            }

            var btnAccept = AppButton.Image("btn_accept",
                (sender, args) => _actionButtonYesTapped?.Invoke(item), null, null, "ImageButton", GetType(), "Taip", 1000);

            var btnDecline = AppButton.Image("btn_decline",
                (sender, args) => _actionButtonNoTapped?.Invoke(item), null, null, "ImageButton", GetType(), "Ne", 1000);

            btnDecline.WidthRequest = 60;
            btnAccept.WidthRequest = 60;

            if (_actionButton.Children.Any())
            {
                _actionButton.Children.Clear();
            }

            _actionButton.Children.Add(btnDecline, 0, 0);
            _actionButton.Children.Add(btnAccept, 1, 0);
        }

        private readonly Grid _actionButton;
        private readonly Action<MemberListItem> _actionButtonYesTapped;
        private readonly Action<MemberListItem> _actionButtonNoTapped;

    }
    
    /// <summary>
    /// Card whose action row is an empty layout with side and bottom margins. It has no override of
    /// ActionButtonBindingContextChanged, so nothing is ever added to that row.
    /// </summary>
    public class MemberListItemRequestOpenedDataTemplateViewModel : MemberListItemDataTemplateViewModel
    {
        public MemberListItemRequestOpenedDataTemplateViewModel(Type type,
            Size screenSize, int size, Func<MemberListItem, Task> actionSheetTapped)
            : base(type, screenSize, size, actionSheetTapped, null, false, false)
        {
            _actionButton = new StackLayout
            {
                Margin = new Thickness(10, 0, 10, 5)
            };
        }

        protected override View ActionButton() => _actionButton;

        private readonly StackLayout _actionButton;
    }
    
    /// <summary>
    /// Same layout and per-binding button rebuild as the invite card. Here 60, 60 is passed to
    /// AppButton.Image, and WidthRequest is not set afterwards.
    /// </summary>
    public class MemberListItemRequestPendingDataTemplateViewModel : MemberListItemDataTemplateViewModel
    {
        public MemberListItemRequestPendingDataTemplateViewModel(Type type, Size screenSize,
            int size,
            Func<MemberListItem, Task> actionSheetTapped,
            Action<MemberListItem> actionButtonYesTapped,
            Action<MemberListItem> actionButtonNoTapped)
            : base(type, screenSize, size, actionSheetTapped, null, false, false)
        {
            _actionButton = new Grid
            {
                Padding = new Thickness(10, 0, 10, 5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                },

                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
                }
            };

            _actionButtonYesTapped = actionButtonYesTapped;
            _actionButtonNoTapped = actionButtonNoTapped;
        }

        protected override View ActionButton() => _actionButton;

        /// <summary>
        /// A null item leaves the previous buttons in place; any other item replaces them with a
        /// pair bound to it.
        /// </summary>
        protected override void ActionButtonBindingContextChanged(MemberListItem item = null)
        {
            if (item == null)
            {
                return;
            }

            var btnAccept = AppButton.Image("btn_accept",
                (sender, args) => _actionButtonYesTapped?.Invoke(item), 60, 60, "ImageButton", GetType(), "Taip", 1000);

            var btnDecline = AppButton.Image("btn_decline",
                (sender, args) => _actionButtonNoTapped?.Invoke(item), 60, 60, "ImageButton", GetType(), "Ne", 1000);

            if (_actionButton.Children.Any())
            {
                _actionButton.Children.Clear();
            }

            _actionButton.Children.Add(btnDecline, 0, 0);
            _actionButton.Children.Add(btnAccept, 1, 0);
        }

        private readonly Grid _actionButton;
        private readonly Action<MemberListItem> _actionButtonYesTapped;
        private readonly Action<MemberListItem> _actionButtonNoTapped;

    }
    
}
