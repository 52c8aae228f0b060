/*
 * Shows a single notice label and a primary button inside a ScrollView. Pressing the button closes
 * every open popup and then pushes MainInfoPage onto the navigation.
 */
using Common.Extensions;
using Common.Models.Locale;
using Common.Pages.Account;
using Xamarin.Forms;
using static Common.Models.StyleKit;

namespace Common.Models.Views.Popup
{
    public class NotInterestedInDatingPopup : BasePopup
    {
        public NotInterestedInDatingPopup(INavigation navigation)
            : base(navigation)
        {
            var layout = new StackLayout
                         {
                             BackgroundColor     = ContentBackgroundColor,
                             HorizontalOptions   = LayoutOptions.Center,
                             VerticalOptions     = LayoutOptions.Center,
                             Children =
                             {
                                 new Label
                                 {
                                     Text   = Translation.T("Jei nori, kad kiti galėtų balsuoti už tave ir matytų tavo balsavimus, savo anketoje pasirink dominančias pažintis."),
                                     Style  = ContentLabelStyleH3(),
                                     Margin = new Thickness(0, 0, 0, 10)
                                 }
                             }
                         };

            var button = AppButton.Primary(Translation.T("Pasirinkti"), async (sender, args) =>
            {
                // CloseAllPopupAsync is used instead of CloseAsync, so any popups stacked with
                // this one are gone before MainInfoPage is pushed.
                await navigation.CloseAllPopupAsync();

                await navigation.PushAsync(new MainInfoPage());
            });

            // The button is created outside the initializer and appended afterwards, which places
            // it under the notice label.
            layout.Children.Add(button);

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
