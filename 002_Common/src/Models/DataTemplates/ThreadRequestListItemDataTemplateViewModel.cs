/*
 * Builds one reusable card for a list of threads. The card has the member's photo as its
 * background, tag frames along the top, and a see-through footer with the name, a message preview,
 * a status dot and a selection checkbox. The constructor creates every view once and places them
 * in a two-row Grid. Each time the binding context becomes a ThreadListItem,
 * OnBindingContextChanged fills the photo, header and footer from that thread and its User. A
 * recycled card keeps the state of the previous item, so most updates set visibility and text in
 * both branches. Checkbox taps are reported through the constructor's callback with the bound
 * thread.
 */
using Common.DataModels;
using Common.Helpers;
using Common.Models.Locale;
using Common.Models.Views;

using System;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Shapes;

namespace Common.Models.DataTemplates {
    public class ThreadRequestListItemDataTemplateViewModel : BaseDataTemplateViewModel {
        #region Variables
        /// <summary>
        /// The styles are static, so they are built once and shared by every card instance.
        /// </summary>
        private static readonly Style LabelStyle = StyleKit.ContentLabelStyleH5();
        private static readonly Style SubLabelStyle = StyleKit.ContentLabelStyleH6();

        private const string CheckboxIcon = "ico_check_x_white.png";
        private const string CheckboxIconActive = "ico_check_x_blue.png";
        /// <summary>
        /// Passed to the base constructor along with screenSize and size; the grid below takes its
        /// size from CalculatedWidth and CalculatedHeight.
        /// </summary>
        private const double Ratio = 1.4;

        private readonly AppImage _photo;
        private readonly AppImage _photoPlaceholder;
        private readonly Frame _headerLeft;
        private readonly Frame _headerRight;
        private readonly Label _headerLeftLabel;
        private readonly Label _headerRightLabel;
        private readonly AppImage _headerRightCheckImage;
        private readonly AppImage _verificationIndicator;
        private readonly Ellipse _footerStatusIndicator;
        private readonly StackLayout _footerTitleLayout;
        private readonly StackLayout _footer;
        private readonly StackLayout _footerRight;
        private readonly Label _footerTextTitleLabel;
        private readonly Label _footerTextSubtitleLabel;
        private readonly StackLayout _footerTextDate;
        private readonly Label _footerTextDateLabel;
        private readonly Label _footerTextLabel;
        private readonly Grid _layout;

        /// <summary>
        /// Set from the constructor and invoked with ?., so a null callback makes checkbox taps do
        /// nothing.
        /// </summary>
        private readonly Action<ThreadListItem> _checkboxTapped;
        private readonly Action<MemberListItem> _titleTapped;
        #endregion

        #region Constructor
        /// <summary>
        /// The photo over its placeholder fills the row, the tags sit on top and the footer frame
        /// with the checkbox below them; photoLoaded runs each time a photo has loaded.
        /// </summary>
        public ThreadRequestListItemDataTemplateViewModel(Size screenSize, int size, Action<ThreadListItem> checkboxTapped, Action photoLoaded)
            : base(StyleKit.ContentBackgroundColor, screenSize, size, Ratio) {
            _checkboxTapped = checkboxTapped;

            // The photo has a transparent background, so the placeholder behind it stays visible
            // until the real image arrives.
            _photo = new AppImage { BackgroundColor = Color.Transparent, Aspect = Aspect.AspectFill, IsOpaque = true };
            _photoPlaceholder = new AppImage { BackgroundColor = StyleKit.NavigationBackgroundColor, Aspect = Aspect.AspectFill, IsOpaque = true };
            // Subscribed once here, so the handler fires for every later Source the card is given,
            // including after rebinding.
            _photo.Success += (sender, args) => photoLoaded?.Invoke();

            _headerLeftLabel = new Label { Style = SubLabelStyle, FontAttributes = FontAttributes.Bold };
            _headerRightLabel = new Label { Style = SubLabelStyle, FontAttributes = FontAttributes.Bold };
            // Starts hidden; the header update only ever sets it to hidden again.
            _headerRightCheckImage = new AppImage { WidthRequest = 12, HeightRequest = 12, Source = "ico_check_white.png", IsVisible = false };
            // Both tag frames start hidden, and _HeaderFrame shows them only when a tag applies.
            _headerLeft = new Frame { HasShadow = false, CornerRadius = 5, Padding = new Thickness(5, 2), HorizontalOptions = LayoutOptions.Start, IsVisible = false };
            // EndAndExpand pushes the right tag to the far edge of the horizontal header stack.
            _headerRight = new Frame { HasShadow = false, CornerRadius = 5, Padding = new Thickness(5, 2), HorizontalOptions = LayoutOptions.EndAndExpand, IsVisible = false };

            _verificationIndicator = new AppImage { WidthRequest = 14, HeightRequest = 14, Source = "ico_verify.png", VerticalOptions = LayoutOptions.Center, IsVisible = false };
            _footerStatusIndicator = new Ellipse { WidthRequest = 8, HeightRequest = 8, VerticalOptions = LayoutOptions.Center, IsVisible = false };
            _footerTitleLayout = new StackLayout();
            _footer = new StackLayout { Spacing = 0 };
            _footerRight = new StackLayout { VerticalOptions = LayoutOptions.Center };
            _footerTextTitleLabel = new Label { Style = LabelStyle, TextColor = Color.White, FontAttributes = FontAttributes.Bold, LineBreakMode = LineBreakMode.TailTruncation };
            _footerTextSubtitleLabel = new Label { Style = SubLabelStyle, TextColor = Color.White, LineBreakMode = LineBreakMode.TailTruncation };
            _footerTextDate = new StackLayout();
            _footerTextDateLabel = new Label { Style = SubLabelStyle, TextColor = Color.White, LineBreakMode = LineBreakMode.TailTruncation };
            _footerTextLabel = new Label { Style = SubLabelStyle, TextColor = Color.White, LineBreakMode = LineBreakMode.TailTruncation };

            // The Auto row is sized to the header, and the star row gives the footer the rest of
            // the card's height.
            _layout = new Grid {
                RowSpacing = 0,
                WidthRequest = CalculatedWidth,
                HeightRequest = CalculatedHeight,
                RowDefinitions = {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
                }
            };
            // The placeholder is added before the photo so that the photo draws on top of it in
            // the same cell.
            _layout.Children.Add(_photoPlaceholder, 0, 0);
            _layout.Children.Add(_photo, 0, 0);
            // Spanning both rows makes the images cover the whole card behind the header and the
            // footer.
            Grid.SetRowSpan(_photoPlaceholder, 2);
            Grid.SetRowSpan(_photo, 2);

            // The header is added after the images, so it draws above them in row 0.
            var header = _Header();
            header.Padding = 5;
            _layout.Children.Add(header, 0, 0);
            _layout.Children.Add(_Footer(), 0, 1);

            Children.Add(Rounded(_layout));
        }
        #endregion

        #region Methods
        /// <summary>
        /// Only a ThreadListItem context triggers an update; any other context, including null,
        /// leaves the previous item's content on screen.
        /// </summary>
        protected override void OnBindingContextChanged() {
            base.OnBindingContextChanged();
            if (BindingContext is ThreadListItem item) {
                _PhotoBindingContextChanged(item.User);
                _HeaderBindingContextChanged(item.User, item);
                _FooterBindingContextChanged(item.User, item);
            }
        }
        /// <summary>
        /// Clears both sources first, so a recycled card does not show the previous member's photo
        /// while the new one loads.
        /// </summary>
        private void _PhotoBindingContextChanged(MemberListItem item) {
            (_photoPlaceholder.Source, _photo.Source) = (null, null);
            // Convert.ToInt32 rounds to the nearest integer and sends halves to the even
            // neighbour, so 180.5 becomes 180.
            var width = Convert.ToInt32(CalculatedWidth);
            var height = Convert.ToInt32(CalculatedHeight);
            // If the photo value is already an absolute URL after FixSchema, it is used as is.
            // Otherwise Media.Profile builds a URL from the photo, sex and pixel size. The result
            // is written back onto the member item.
            item.UrlForList = (Media.IsAbsolute(StringHelpers.FixSchema(item.Photo, "http"))
                    ? StringHelpers.FixSchema(item.Photo, "http")
                    : Media.Profile(item.Photo, item.Sex, width, height));
            // When the photo value is absolute, the placeholder gets that same URL; otherwise it
            // uses the ProfilePlaceholder URL built from the same inputs.
            item.UrlPlaceholderForList = (Media.IsAbsolute(StringHelpers.FixSchema(item.Photo, "http"))
                ? StringHelpers.FixSchema(item.Photo, "http")
                : Media.ProfilePlaceholder(item.Photo, item.Sex, width, height));
            // new Uri(string) throws if the stored value is not a valid absolute URI, so both URL
            // fields must be absolute at this point.
            _photoPlaceholder.Source = ImageSource.FromUri(new Uri(item.UrlPlaceholderForList));
            _photo.Source = ImageSource.FromUri(new Uri(item.UrlForList));
        }
        private void _HeaderBindingContextChanged(MemberListItem item, ThreadListItem thread) {
            // Shows a tag frame with its background alpha scaled by HeaderAlphaValue, and sets the
            // label's colour and text.
            static Frame _HeaderFrame(
                    Frame frame,
                    Color frameBackgroundColor,
                    Label label,
                    Color labelTextColor,
                    string labelText
                ) {
                frame.IsVisible = true;
                frame.BackgroundColor = frameBackgroundColor.MultiplyAlpha(HeaderAlphaValue);
                label.TextColor = labelTextColor;
                label.Text = labelText;
                label.IsVisible = true;
                return frame;
            }
            // Hides both the tag frame and its label.
            static void _HeaderLabelFrame(
                    Frame frame,
                    Label label
                ) {
                frame.IsVisible = false;
                label.IsVisible = false;
            }
            // LEFT LAYOUT – MEMBER TYPE
            if (item.IsAdmin) {
                // The checks run in order, and the first match wins; for example, a member who is
                // both admin and gold VIP gets the ADMIN tag.
                _HeaderFrame(_headerLeft, StyleKit.AdminBackgroundColor, _headerLeftLabel, StyleKit.AdminTextColor, "ADMIN");
            }
            else if (item.IsVipDiamond) {
                _HeaderFrame(_headerLeft, StyleKit.VipDiamondBackgroundColor, _headerLeftLabel, StyleKit.VipDiamondTextColor, "VIP");
            }
            else if (item.IsVipGold) {
                _HeaderFrame(_headerLeft, StyleKit.VipGoldBackgroundColor, _headerLeftLabel, StyleKit.VipGoldTextColor, "VIP");
            }
            else if (item.IsVipSilver) {
                _HeaderFrame(_headerLeft, StyleKit.VipSilverBackgroundColor, _headerLeftLabel, StyleKit.VipSilverTextColor, "VIP");
            }
            else {
                // No tag applies, so the left frame is hidden to clear any tag left from the
                // previous binding.
                _HeaderLabelFrame(_headerLeft, _headerLeftLabel);
            }

            // RIGHT LAYOUT – SHOW THREAD NEW / FRIEND
            if (thread.IsNew) {
                // IsNew is checked before IsFriend, so a new thread from a friend shows only the
                // new tag.
                _HeaderFrame(_headerRight, ColorPalette.Red.Background, _headerRightLabel, ColorPalette.Red.Text, Translation.T("Nauja"));
                _headerRightCheckImage.IsVisible = false;
            }
            else if (item.IsFriend) {
                _HeaderFrame(_headerRight, ColorPalette.Green.Background, _headerRightLabel, ColorPalette.Green.Text, "D");
                _headerRightCheckImage.IsVisible = false;
            }
            else {
                // Hiding the frame is enough, because the label sits inside it.
                _headerRight.IsVisible = false;
                _headerRightCheckImage.IsVisible = false;
            }
        }
        private void _FooterBindingContextChanged(MemberListItem item, ThreadListItem thread) {
            // SETUP LAYOUT
            _footer.IsVisible = true;
            // Written on every binding, even when the date is empty.
            _footerTextDateLabel.Text = thread.Date;
            var attachmentType = thread.AttachmentType;
            // The attachment type chooses the preview text; fixed texts are shown for sticker and
            // animated sticker types.
            switch (attachmentType) {
                case 7: // sticker
                    _footerTextLabel.Text = Translation.T("Siunčiu tau lipniuką!");
                    break;
                case 20: // animated sticker
                    _footerTextLabel.Text = Translation.T("Siunčiu tau animaciją!");
                    break;
                case 39:
                    // Type 39 uses Message under the default locale and Attachment otherwise,
                    // passed through Media.Message.
                    _footerTextLabel.Text = Media.Message(Translation.IsLocaleDefault ? thread.Message : thread.Attachment).Replace(Environment.NewLine, " ");
                    break;
                default:
                    // Newlines become spaces, so the preview stays on one tail-truncated line.
                    _footerTextLabel.Text = Media.Message(thread.Message).Replace(Environment.NewLine, " ");
                    break;
            }
            _footerTextTitleLabel.Text = item.TitleSimple;
            _verificationIndicator.IsVisible = item.IsPhotoVerified;
            // A null or empty date hides the subtitle instead of leaving an empty line.
            if (string.IsNullOrEmpty(thread.Date)) {
                _footerTextSubtitleLabel.IsVisible = false;
            }
            else {
                _footerTextSubtitleLabel.IsVisible = true;
                _footerTextSubtitleLabel.Text = thread.Date;
            }
            // On iOS the subtitle font size is set to 10; other platforms keep the SubLabelStyle
            // size.
            if (Device.RuntimePlatform == Device.iOS) {
                _footerTextSubtitleLabel.FontSize = 10;
            }
            // SHOW STATUS INDICATOR
            switch (item.Status) {
                // Status 1 and 2 show the dot with the online and sleeping colours; any other
                // value hides it. A new brush is assigned on each binding.
                case 1:
                    _footerStatusIndicator.IsVisible = true;
                    _footerStatusIndicator.Fill = new SolidColorBrush(StyleKit.StatusIndicatorOnline);
                    break;
                case 2:
                    _footerStatusIndicator.IsVisible = true;
                    _footerStatusIndicator.Fill = new SolidColorBrush(StyleKit.StatusIndicatorSleeping);
                    break;
                default:
                    _footerStatusIndicator.IsVisible = false;
                    break;
            }
            // ADD GESTURE RECOGNIZERS
            var tapGestureRecognizer = new TapGestureRecognizer {
                Command = SingleRunCommand.Create(() => {
                    // The lambda captures the member of this binding, so a tap reports the item
                    // currently shown.
                    _titleTapped?.Invoke(item);
                }, 1000)
            };
            // Removes the first recognizer before adding a new one, so repeated bindings do not
            // pile up tap handlers on the title layout.
            if (_footerTitleLayout.GestureRecognizers.ElementAtOrDefault(0) != null) {
                _footerTitleLayout.GestureRecognizers.RemoveAt(0);
            }
            _footerTitleLayout.GestureRecognizers.Add(tapGestureRecognizer);

            // SHOW CHECKBOX
            if (_footerRight.Children.Any()) {
                _footerRight.Children.Clear();
            }
            _footerRight.Children.Add(_Checkbox(thread, icon: CheckboxIcon, iconActive: CheckboxIconActive));
        }
        #endregion

        #region Layout

        /// <summary>
        /// The right tag frame holds a vertical stack with the label above the check image; the two
        /// frames sit side by side in a horizontal stack.
        /// </summary>
        private StackLayout _Header() {
            _headerLeft.Content = _headerLeftLabel;
            _headerRight.Content = new StackLayout {
                Children =
                    {
                        _headerRightLabel,
                        _headerRightCheckImage
                    }
            };
            return new StackLayout {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    _headerLeft,
                    _headerRight
                }
            };
        }
        /// <summary>
        /// The footer is a vertical stack of the title row, the date and the preview, placed in a
        /// grid next to the checkbox column, inside a half-transparent black frame.
        /// </summary>
        private Frame _Footer() {
            // The date label gets its own stack as the footer's second child.
            _footerTextDate.Children.Add(_footerTextDateLabel);
            _footer.Children
                .Add(
                    new StackLayout {
                        Orientation = StackOrientation.Horizontal,
                        Children =
                        {
                            _footerStatusIndicator,
                            _footerTextTitleLabel,
                            _verificationIndicator
                        }
                    }
                );
            _footer.Children.Add(_footerTextDate);
            _footer.Children.Add(_footerTextLabel);
            // The star column takes the remaining width, so the text column truncates before it
            // reaches the Auto column that holds the checkbox.
            var gridLayout = new Grid {
                ColumnDefinitions = {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition { Width = GridLength.Auto}
                },
                RowDefinitions = {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                },
                Children =
                {
                    { _footer, 0, 0 },
                    { _footerRight, 1, 0 }
                }
            };
            // VerticalOptions Start keeps the frame at the top of the star row instead of
            // stretching it down the card.
            return new Frame {
                Padding = 5,
                Margin = 5,
                HasShadow = false,
                CornerRadius = 10,
                Content = gridLayout,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = ColorPalette.Black.Background.MultiplyAlpha(0.5)
            };
        }
        #endregion

        #region Element Layout

        /// <summary>
        /// Builds a checkbox image for one thread. A selected thread gets iconActive at full
        /// opacity; otherwise it gets icon at the given opacity. For example, an unselected thread
        /// with default arguments gives a 20 by 20 image at opacity 0.5. The state is read only
        /// here, so the image changes only when the card is rebound.
        /// </summary>
        public AppImage _Checkbox(
                ThreadListItem thread,
                int? width = null,
                int? height = null,
                string icon = CheckboxIcon,
                string iconActive = CheckboxIconActive,
                double opacity = 0.5
            ) {
            var layout = new AppImage {
                Source = thread.IsSelected ? iconActive : icon,
                WidthRequest = width ?? 20,
                HeightRequest = height ?? 20,
                Opacity = thread.IsSelected ? 1 : opacity,
            };
            var tapGestureRecognizer = new TapGestureRecognizer {
                Command = SingleRunCommand.Create(() => {
                    // The callback is posted through ExtendedMainThread, so handlers receive the
                    // thread from the main-thread dispatcher and not directly from the gesture
                    // command.
                    ExtendedMainThread.BeginInvokeOnMainThread(() =>
                        _checkboxTapped?.Invoke(thread)
                    );
                }, 1000)
            };
            layout.GestureRecognizers.Add(tapGestureRecognizer);
            return layout;
        }
        #endregion
    }
}
