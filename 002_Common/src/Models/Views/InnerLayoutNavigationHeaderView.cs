/*
 * Builds the header at the top of an inner navigation layout as a Xamarin.Forms grid. The first
 * row shows the user's round profile picture, name and a VIP button. An optional second row spans
 * all three columns and stacks prompt cards and featured navigation buttons. The constructor sets
 * up rows and columns in _Layout before _Content places children into them. The static builders
 * each return a finished view and wire taps to the caller's callbacks.
 */
using System;
using System.Linq;
using Common.DataModels;
using Common.Helpers;
using Common.Models;
using Common.Models.Db;
using Common.Models.Locale;
using Common.Models.Service;
using Xamarin.Forms;

namespace Common.Models.Views
{
    /// <summary>
    /// Grid subclass whose whole content comes from the NavigationItem passed in; nothing is
    /// updated after construction.
    /// </summary>
    public class InnerLayoutNavigationHeaderView : Grid
    {
        /// <summary>
        /// Used both for the width of the first column and for the size of the picture and its
        /// container, so the column exactly fits the image.
        /// </summary>
        private const int ProfileImageSize = 50;
        private const int IconImageSize = 25;

        /// <summary>
        /// With a null item the assertion is reported and the constructor returns, leaving an empty
        /// grid with no rows, columns or padding.
        /// </summary>
        public InnerLayoutNavigationHeaderView(NavigationItem item, Action profileCallback, Action uploadProfilePictureCallback, Action completeProfileCallback, Action<string> vipCallback, Action vipSettingsCallback, Action<NavigationListItem> featuredCallback)
        {
            Reports.Assert(item != null, typeof(InnerLayoutNavigationHeaderView), "InnerLayoutNavigationHeaderView", "item == null");
            if (item == null)
            {
                return;
            }
            // Column definitions must exist first so that the cell indices used in _Content map to
            // the fixed-width and star columns.
            _Layout();
            _Content(item, profileCallback, uploadProfilePictureCallback, completeProfileCallback, vipCallback, vipSettingsCallback, featuredCallback);
        }

        /// <summary>
        /// With a null User the method returns, so the grid keeps its layout but shows nothing.
        /// </summary>
        private void _Content(NavigationItem item, Action profileCallback, Action uploadProfilePictureCallback, Action completeProfileCallback, Action<string> vipCallback, Action vipSettingsCallback, Action<NavigationListItem> featuredCallback)
        {
            Reports.Assert(item.User != null, typeof(InnerLayoutNavigationHeaderView), "_Content", "item.User == null");
            if (item.User == null)
            {
                return;
            }
            // A single recognizer is shared by the name label and the profile picture, so a tap on
            // either one runs profileCallback.
            var profileTapGestureRecognizer = new TapGestureRecognizer
            {
                Command = SingleRunCommand.Create(() => { profileCallback?.Invoke(); }, 1000)
            };
            var name = new Label
            {
                Style = StyleKit.ContentLabelStyle(),
                FontSize = 17,
                TextColor = StyleKit.SecondaryTextColor,
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Text = item.User.Name
            };
            name.GestureRecognizers.Add(profileTapGestureRecognizer);
            // Cell (column 1, row 0): the name sits in the first star column, between the picture
            // and the VIP button.
            Children.Add(name, 1, 0);
            var profileImage = _ProfileImage(item);
            // Both prompt cards are always built, but at most one of them is added below.
            var uploadProfilePictureButton = _UploadProfilePictureButton(uploadProfilePictureCallback);
            var completeProfileButton = _CompleteProfileButton(completeProfileCallback);
            var vipButton = _VipButton(item.User, vipCallback, vipSettingsCallback);
            Children.Add(vipButton, 2, 0);
            if (profileImage != null)
            {
                profileImage.GestureRecognizers.Add(profileTapGestureRecognizer);
                Children.Add(profileImage, 0, 0);
            }
            var buttons = new StackLayout();
            // An incomplete profile takes priority. The upload-photo card appears only when the
            // profile is complete and Photo is null, and never together with the complete-profile
            // card.
            if (!item.User.IsProfileComplete)
            {
                buttons.Children.Add(completeProfileButton);
            }
            else if (item.User.Photo == null)
            {
                buttons.Children.Add(uploadProfilePictureButton);
            }
            var featured = _Featured(item, featuredCallback);
            // _Featured returns an empty StackLayout rather than null, so emptiness is tested by
            // its children.
            if (featured.Children.Any())
            {
                buttons.Children.Add(featured);
            }
            if (buttons.Children.Any())
            {
                // Arguments are left, right, top, bottom: columns 0 to 3 and row 1 to 2, so the
                // stack spans all three columns in a second row below the first.
                Children.Add(buttons, 0, 3, 1, 2);
            }
        }

        private void _Layout()
        {
            // Thickness order is left, top, right, bottom; on iOS the top padding is 5 instead of
            // 20, and the other sides are unchanged.
            var padding = new Thickness(10, 20, 10, 5);
            if (Device.RuntimePlatform == "iOS")
            {
                padding = new Thickness(10, 5, 10, 5);
            }
            Padding = padding;
            ColumnSpacing = 10;
            HorizontalOptions = LayoutOptions.FillAndExpand;
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // Three columns: 50 units for the picture, then two equal star columns that share the
            // remaining width between the name and the VIP button.
            ColumnDefinitions.Add(new ColumnDefinition { Width = ProfileImageSize });
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        }

        private static StackLayout _Featured(NavigationItem item, Action<NavigationListItem> callback)
        {
            var featured = new StackLayout();
            // A null or empty Navigation yields an empty stack, which the caller then leaves out.
            if (item.Navigation == null || !item.Navigation.Any())
            {
                return featured;
            }
            // Flattens every group's Value list and keeps only items flagged Featured, in group
            // then item order. Each item becomes a button spaced 10 units from the one above.
            foreach (var value in item.Navigation.SelectMany(x => x.Value.Where(y => y.Featured)))
            {
                featured.Children.Add(new FeaturedButtonViewModel(value, callback) { Margin = new Thickness(0, 10, 0, 0) });
            }
            return featured;
        }

        private static View _CompleteProfileButton(Action callback)
        {
            return _Card("ico_profile_color.png", Translation.T("Pabaik pildyti savo anketą, kad galėtum naudotis pilnavertėmis pažintimis!"), Translation.T("Pildyti"), callback);
        }

        private static View _UploadProfilePictureButton(Action callback)
        {
            return _Card("ico_photo_color.png", Translation.T("Įkelk savo profilio nuotrauką ir sulauk daugiau dėmesio!"), Translation.T("Įkelti dabar"), callback);
        }

        private static View _ProfileImage(NavigationItem item)
        {
            // An absolute photo address (after FixSchema) is used as is; otherwise Media.Profile
            // builds the source from the stored photo value and the user's sex.
            var photo = Media.IsAbsolute(item.User.Photo.FixSchema()) ? item.User.Photo.FixSchema() : Media.Profile(item.User.Photo, item.User.Sex);
            var editProfileImage = new AppImage { Source = "ico_edit_circle.png", WidthRequest = IconImageSize, HeightRequest = IconImageSize };
            var profileImage = new CircleImage(0, ColorPalette.White.Background)
            {
                Aspect = Aspect.AspectFit,
                IsOpaque = true,
                WidthRequest = ProfileImageSize,
                HeightRequest = ProfileImageSize,
                Source = photo,
                LoadingPlaceholder = PropertyStorage.IsDarkModeEnabled ? "ico_bg_grey_darker.png" : "ico_bg_light.png"
            };
            var layout = new AbsoluteLayout { WidthRequest = ProfileImageSize, HeightRequest = ProfileImageSize };
            // With AbsoluteLayoutFlags.All the bounds are proportional, so (1,1,1,1) makes the
            // picture fill the 50×50 container.
            AbsoluteLayout.SetLayoutBounds(profileImage, new Rectangle(1, 1, 1, 1));
            AbsoluteLayout.SetLayoutFlags(profileImage, AbsoluteLayoutFlags.All);
            // Places the edit icon at the bottom-right corner at 0.33 of the container, about 16.5
            // units for a 50-unit layout. The proportional bounds set the icon's size.
            AbsoluteLayout.SetLayoutBounds(editProfileImage, new Rectangle(1, 1, 0.33, 0.33));
            AbsoluteLayout.SetLayoutFlags(editProfileImage, AbsoluteLayoutFlags.All);
            layout.Children.Add(profileImage);
            layout.Children.Add(editProfileImage);
            return layout;
        }

        /// <summary>
        /// Shared template for the prompt cards: a 50×50 icon next to a text, with a small rounded
        /// action label aligned to the end below them. The tap recognizer is on the inner content,
        /// so tapping the icon, the text or the action label runs the callback.
        /// </summary>
        private static Frame _Card(string icon, string text, string button, Action callback)
        {
            var errorButton = new Frame
            {
                HasShadow = false,
                IsClippedToBounds = true,
                CornerRadius = 10,
                Padding = new Thickness(10, 3),
                BackgroundColor = StyleKit.DangerBackgroundColor,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Content = new Label
                {
                    Text = button,
                    TextColor = StyleKit.DangerTextColor,
                    FontSize = 13
                }
            };
            var errorContent = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Padding = 0,
                Spacing = 0,
                Children =
                {
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Padding = 0,
                        Spacing = 20,
                        Children =
                        {
                            new AppImage { WidthRequest = 50, HeightRequest = 50, Source = icon, BackgroundColor = Color.Transparent },
                            new Label { Style = StyleKit.ContentLabelStyle(), Text = text }
                        }
                    },
                    errorButton
                }
            };
            var errorGesture = new TapGestureRecognizer
            {
                Command = SingleRunCommand.Create(() => { callback?.Invoke(); }, 1000)
            };
            errorContent.GestureRecognizers.Add(errorGesture);
            // The outer frame takes the navigation header color in dark mode and the content color
            // otherwise, and sits 10 units below whatever precedes it.
            return new Frame
            {
                BackgroundColor = PropertyStorage.IsDarkModeEnabled ? StyleKit.NavigationHeaderBackgroundColor : StyleKit.ContentBackgroundColor,
                BorderColor = Color.Transparent,
                HasShadow = false,
                IsClippedToBounds = true,
                CornerRadius = 10,
                Padding = new Thickness(15, 15),
                Margin = new Thickness(0, 10, 0, 0),
                Content = errorContent
            };
        }

        /// <summary>
        /// Picks one of three buttons. The first is a tier button when the stored flag says the
        /// account is VIP. The second is a promotion button when the user has IsVipShare and the
        /// user's Id is not in ExternalTestersIds. The third is a default "become VIP" button.
        /// </summary>
        private static Button _VipButton(NavigationUserItem item, Action<string> vipCallback, Action vipSettingsCallback)
        {
            var isExternalTester = Settings.ExternalTestersIds.Contains(item.Id);
            if (PropertyStorage.IsVip)
            {
                // Tier precedence is diamond, then gold, then silver. A VIP user with neither the
                // diamond nor the gold flag gets the silver title and colors.
                var title = item.IsVipDiamond ? "VIP DIAMOND" : (item.IsVipGold ? "VIP GOLD" : "VIP SILVER");
                var color = item.IsVipDiamond ? StyleKit.VipDiamondBackgroundColor : (item.IsVipGold ? StyleKit.VipGoldBackgroundColor : StyleKit.VipSilverBackgroundColor);
                var textColor = item.IsVipDiamond ? StyleKit.VipDiamondTextColor : (item.IsVipGold ? StyleKit.VipGoldTextColor : StyleKit.VipSilverTextColor);
                return AppButton.Button(title, (sender, args) => vipSettingsCallback?.Invoke(), color, textColor);
            }
            if (item.IsVipShare && !isExternalTester)
            {
                // The handler asks the server again whether the account is VIP and stores the
                // answer. If it is, the cached profile and navigation entries are dropped when the
                // database cache is on, then a navigation reload is signalled so the header is
                // rebuilt. Otherwise vipCallback receives the promotion label.
                return AppButton.Button(Translation.T("VIP akcija"), async (sender, args) =>
                {
                    PropertyStorage.IsVip = await AccountModel.IsVip();
                    if (PropertyStorage.IsVip)
                    {
                        if (Settings.IsDbCacheEnabled)
                        {
                            await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.AccountProfile);
                            await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.Navigation);
                        }
                        Messaging.SetNavigationReload();
                    }
                    else
                    {
                        vipCallback?.Invoke(Translation.T("VIP akcija"));
                    }
                }, ColorPalette.Orange.Background, ColorPalette.Orange.Text);
            }
            // Same refresh-or-purchase flow as the promotion button, but with the "become a VIP
            // member" text passed to vipCallback. The colors switch to the red palette in dark
            // mode.
            return AppButton.Button(Translation.T("Tapk VIP!"), async (sender, args) =>
            {
                PropertyStorage.IsVip = await AccountModel.IsVip();
                if (PropertyStorage.IsVip)
                {
                    if (Settings.IsDbCacheEnabled)
                    {
                        await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.AccountProfile);
                        await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.Navigation);
                    }
                    Messaging.SetNavigationReload();
                }
                else
                {
                    vipCallback?.Invoke(Translation.T("Tapk VIP nariu!"));
                }
            }, PropertyStorage.IsDarkModeEnabled ? ColorPalette.Red.Background : StyleKit.PrimaryBackgroundColor, PropertyStorage.IsDarkModeEnabled ? ColorPalette.Red.Text : StyleKit.PrimaryTextColor);
        }
    }
}
