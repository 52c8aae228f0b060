/*
 * Builds the guest start screen: logo, slogan image, tagline, login and register buttons, and a
 * footer with locale and contacts buttons. _Content rebuilds the whole tree from the constructor,
 * on every size change while the page is shown, and after a locale change. This is needed because
 * the layout depends on the current Height, Width and orientation. OnSizeAllocated then narrows
 * the content on wide tablet or desktop screens. Each navigation button checks connectivity first
 * and shows an alert instead when offline.
 */
using System;
using Common.Helpers;
using Common.Models;
using Common.Models.Locale;
using Common.Models.Views;
using Common.Pages.Gallery;
using Common.Pages.Gift;
using Common.Pages.Texts;
using Xamarin.Forms;

namespace Common.Pages.Guest
{
    internal class WelcomePage : BasePage
    {
        /// <summary>
        /// Hides the inherited Margin property inside this class, so Margin here means 60: the
        /// buttons' horizontal padding and the footer's side margins.
        /// </summary>
        const int Margin = 60;

        public WelcomePage()
        {
            Helpers.Reports.Page(GetType(), TitleReports = "Prisijungti");

            Title = Translation.T("Prisijungti");

            // Android bug fix to hide navigation bar on non clickable page
            // https://forums.xamarin.com/discussion/20514/disabling-or-ignoring-android-navigationbar-for-only-one-page
            NavigationPage.SetHasNavigationBar(this, false);

            _Content();
        }

        /// <summary>
        /// Only tablets and desktops get a margin. Above 750 wide, the content is centred in a
        /// 500-wide column; for example, width 1000 gives Math.Round(500 / 2) = 250 on each side.
        /// At 750 or less the margin is reset to zero.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if (!Settings.IsTabletOrDesktop) return;
            Content.Margin = width > 750 ? new Thickness(Math.Round((width - 500) / 2), 0) : new Thickness(0);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // If the navigation check fails, the page does not subscribe to size changes.
            // Subscribing here and unsubscribing in OnDisappearing keeps a single handler per
            // appearance.
            if (!Helpers.NavigationHelper.ValidatesOnAppearing(Navigation, this)) return;
            SizeChanged += PageSizeChanged;
        }

        /// <summary>
        /// A rebuilt Content starts without the centring margin, so OnSizeAllocated is run again
        /// after _Content.
        /// </summary>
        private void PageSizeChanged(object sender, EventArgs e)
        {
            _Content();
            OnSizeAllocated(Width, Height);
        }

        protected override void OnDisappearing()
        {
            SizeChanged -= PageSizeChanged;
            base.OnDisappearing();
        }

        /// <summary>
        /// Reads Height and Width, so the call from the constructor runs before layout, while
        /// Height is still -1 and counts as compressed. Later calls from the size handler use real
        /// sizes.
        /// </summary>
        private void _Content()
        {
            // Main part of the app
            var root = new FlexLayout {
                AlignItems = FlexAlignItems.Stretch,
                JustifyContent = FlexJustify.SpaceBetween,
                Direction = FlexDirection.Column,
                Wrap = FlexWrap.NoWrap,
            };

            // Logo
            root.Children.Add(new LogoLayoutView());
            FlexLayout.SetGrow(root, 1);

            // Pages shorter than 650 get the smaller tagline font, 23 instead of 27.
            var compressed = Height < 650;

            // Slogan
            var sloganLayout = new StackLayout();
            sloganLayout.Children.Add(new CircleImage
            {
                WidthRequest = 250,
                HeightRequest = 250,
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.CenterAndExpand, 
                Source = "slogan.png",
            });
            sloganLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
            root.Children.Add(sloganLayout);

            root.Children.Add(new StackLayout
            {
                Children =
                {
                    new Label
                    {
                        Text = Translation.T("Populiariausios pažintys Lietuvoje!"),
                        TextColor = StyleKit.ContentTextColor,
                        FontSize = compressed ? 23 : 27,
                        HorizontalTextAlignment = TextAlignment.Center
                    }
                },
                Padding = new Thickness(30, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand
            });

            // Footer
            var buttonsLayout = new StackLayout
            {
                Spacing = 10, Children =
                {
                    AppButton.Primary(Translation.T("Prisijungti"), async (sender, e) =>
                    {
                        if (!Helpers.Connectivity.IsConnected)
                        {
                            await DisplayNoInternetAlert();
                            return;
                        }
                        await Navigation.PushAsync(new LoginPage());
                    }, null, FontAttributes.None, "LoginPageButton", GetType(), "Prisijungti"),
                    AppButton.Danger(Translation.T("Registruokis"), async (sender, e) =>
                    {
                        if (!Helpers.Connectivity.IsConnected)
                        {
                            await DisplayNoInternetAlert();
                            return;
                        }
                        await Navigation.PushAsync(new RegisterPage());
                    }, null, FontAttributes.None, "RegisterPageButton", GetType(), "Registruokis"),
                },
                Padding = new Thickness(Margin, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            root.Children.Add(buttonsLayout);
            root.Children.Add(_Footer());

            BackgroundColor = StyleKit.ContentBackgroundColor;

            // In portrait, the root is pinned to the page height so SpaceBetween spreads its
            // children down the screen. In landscape, it sits in a ScrollView with its height set
            // to Width; for example, an 800 by 400 page gives an 800-tall root that scrolls.
            if (DeviceInfo.Orientation() == DeviceOrientations.Portrait)
            {
                root.HeightRequest = Height;
                if (Settings.IsDebugLogEnabled)
                {
                    Content = new DebugLogLayoutView(root, GetType());
                    return;
                }

                Content = root;
            }
            else
            {
                var scrollViewWrapper = new ScrollView
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Content = root,
                    Padding = 0,
                    Margin = 0,
                };
                
                root.HeightRequest = Width;

                if (Settings.IsDebugLogEnabled)
                {
                    Content = new DebugLogLayoutView(scrollViewWrapper, GetType());
                    return;
                }

                Content = scrollViewWrapper;
            }
        }

        private View _Footer()
        {
            var footer = new Grid
            {
                Margin = new Thickness(Margin, 0, Margin, 20),
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            // Two equal star columns split the single footer row in half: the locale button goes
            // in the left column and contacts in the right.
            footer.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            footer.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            footer.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            footer.Children.Add(new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children =
                {
                    AppButton.Locale(obj =>
                    {
                        // After a locale change the content is rebuilt so every Translation.T call
                        // runs again, then the margin is reapplied.
                        ExtendedMainThread.BeginInvokeOnMainThread(() =>
                        {
                            _Content();
                            OnSizeAllocated(Width, Height);
                        });
                    })
                }
            }, 0, 0);
            footer.Children.Add(new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children =
                {
                    AppButton.Text(Translation.T("Kontaktai"), async (sender, args) =>
                    {
                        if (!Helpers.Connectivity.IsConnected)
                        {
                            await DisplayNoInternetAlert();
                            return;
                        }
                        await Navigation.PushAsync(new ContactsPage());
                    },
                    fontSize: 15)
                }
            }, 1, 0);
            return footer;
        }
    }
}
