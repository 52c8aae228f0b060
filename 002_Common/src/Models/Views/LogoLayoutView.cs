/*
 * Shows the app logo in padded space and picks the white image when dark mode is on.
 */
using Xamarin.Forms;

    namespace Common.Models.Views
    {
    class LogoLayoutView : StackLayout
        {
        public LogoLayoutView(double verticalSpacing = 30)
                {
                        // On UWP the padding is fixed at 100 by 20, and verticalSpacing is
                        // ignored. On other platforms it sets the top and bottom padding.
                        Padding = Device.RuntimePlatform == "UWP" ? new Thickness(100, 20) : new Thickness(80, verticalSpacing);

            HorizontalOptions = LayoutOptions.FillAndExpand;

            AutomationId = "LogoLayoutView";

                        Children.Add(new AppImage
                        {
                                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 320,
                HeightRequest = 124,
                Source = PropertyStorage.IsDarkModeEnabled ? "logo_white.png" : "logo.png"
                        });
        }
        }
    }
