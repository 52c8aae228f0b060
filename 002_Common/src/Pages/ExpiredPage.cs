/*
 * A full page telling the user the app must be updated, with a logo, two translated labels and one
 * button. The button checks connectivity, then opens Settings.MarketPlaceUrl in the external
 * browser. An empty URL does nothing, and any failure while parsing or opening the URL is
 * swallowed, so the page stays as it is. The logo circle colour depends on
 * PropertyStorage.IsDarkModeEnabled.
 */
using System;
using Common.Helpers;
using Common.Models;
using Common.Models.Locale;
using Common.Models.Views;
using Xamarin.Forms;

namespace Common.Pages
{
    public class ExpiredPage : BaseContentPage
    {
        /// <summary>
        /// The page only builds its layout here; it has no other state, and its single action is
        /// the button handler.
        /// </summary>
        public ExpiredPage()
        {
            var stackLayout = new StackLayout()
            {
                Margin = new Thickness(40, 0, 40, 0),
                Spacing = 10,
            };
            
            //Logo
            stackLayout.Children.Add(new StackLayout()
            {
                Margin = new Thickness(0, 0, 0, 30),
                Children =
                {
                    new CircleImage(4, PropertyStorage.IsDarkModeEnabled ? StyleKit.DangerBackgroundColor : StyleKit.PrimaryBackgroundColor)
                    {
                        // The logo is requested at 200 by 200 with AspectFit, so the image is
                        // scaled to fit inside that square without cropping.
                        WidthRequest = 200,
                        HeightRequest = 200,
                        Aspect = Aspect.AspectFit,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        Source = ImageSource.FromFile("slogan.png"),
                    }
                },
                HorizontalOptions = LayoutOptions.FillAndExpand,
            });

            //Labels
            stackLayout.Children.Add(new Label()
            {
                Text = Translation.T("Atnaujink programėlę!"),
                Style = StyleKit.ContentLabelStyleH3(),
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
            });
            
            stackLayout.Children.Add(new Label()
            {
                Text = Translation.T("Nuo tavo programėlės paskutinio atnaujinimo padarėme keletą svarbių pataisymų."),
                Style = StyleKit.ContentLabelStyle(),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0, 0, 0, 30),
            });
            
            //Button
            stackLayout.Children.Add(AppButton.Primary(Translation.T("Įdiegti naujausią versiją"),async (sender, args) =>
            {
                // Without a connection the user sees the no-internet alert and the browser is
                // never opened.
                if (!Connectivity.IsConnected)
                {
                    await DisplayNoInternetAlert();
                    return;
                }
                
                try
                {
                    // A missing or empty marketplace URL ends the handler silently, with no
                    // message to the user.
                    if (string.IsNullOrEmpty(Settings.MarketPlaceUrl))
                    {
                        return;
                    }

                    // A malformed URL makes the Uri constructor throw; the outer catch swallows
                    // that.
                    var uri = new Uri(Settings.MarketPlaceUrl);
                    {
                        try
                        {
                            // The URL opens in the external browser rather than in the app; any
                            // error from OpenAsync is swallowed by the inner catch.
                            await Xamarin.Essentials.Browser.OpenAsync(uri, Xamarin.Essentials.BrowserLaunchMode.External);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                catch
                {
                    // ignored
                }
            }));
            
            // Centering is set after the children are added so the content column sits in the
            // middle of the scroll area on both axes.
            stackLayout.HorizontalOptions = LayoutOptions.CenterAndExpand;
            stackLayout.VerticalOptions = LayoutOptions.CenterAndExpand;

            var scrollView = new ScrollView()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = stackLayout,
            };
            
            Content = scrollView;
        }
    }
}
