/*
 * Shows a VIP promotion with an image, a red centred label and a danger button, wrapped in a
 * ScrollView. Pressing the button closes this popup and then asks App.Instance to display VipPage
 * as the main page. No callback is involved; the destination is fixed here.
 */
using Common.Extensions;
using Common.Models.Locale;
using Common.Pages.Payments;
using Xamarin.Forms;
using static Common.Models.StyleKit;

namespace Common.Models.Views.Popup
{
    public class PopularMemberVipPopup : BasePopup
    {
        public PopularMemberVipPopup(INavigation navigation)
            : base(navigation)
        {
            var layout = new StackLayout
                         {
                             BackgroundColor     = ContentBackgroundColor,
                             HorizontalOptions   = LayoutOptions.Center,
                             VerticalOptions     = LayoutOptions.Center,
                             Children =
                             {
                                 new AppImage
                                 {
                                     // The image is given by file name, and only its height is
                                     // requested.
                                     Source       = "ico_smilte_star_red.png",
                                     HeightRequest = 100
                                 },
                                 new Label
                                 {
                                     Text                 = Translation.T("Tapk VIP nariu ir vartyk populiariausių merginų anketas!"),
                                     TextColor            = DangerBackgroundColor,
                                     HorizontalTextAlignment = TextAlignment.Center,
                                     FontSize             = 23,
                                     Margin               = new Thickness(0, 0, 0, 20)
                                 },
                                 AppButton.Danger(Translation.T("Tapk VIP nariu!"), async (sender, args) =>
                                 {
                                     // The popup is closed before the main page changes, so it is
                                     // gone by the time VipPage is displayed.
                                     await CloseAsync(navigation);

                                     // DisplayMainPage takes the page Type rather than an
                                     // instance, unlike the PushAsync calls in the other popups.
                                     await App.Instance.DisplayMainPage(typeof(VipPage));
                                 })
                             }
                         };

            // The content scrolls inside a ScrollView that fills the popup area, while the
            // StackLayout stays centred within it.
            AddContent(new ScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions   = LayoutOptions.FillAndExpand,
                Content = layout
            }, true);
        }
    }
}
