/*
 * Tells the user they received one free item and offers a button that closes the popup and opens
 * the covered-card game page. The text and button are stacked and wrapped in a scroll view, so
 * long translations can still be scrolled inside the fixed popup frame.
 */
using Common.Extensions;
using Common.Models.Locale;
using Xamarin.Forms;

namespace Common.Models.Views.Popup
{
    public class DailyFreePointPopup : BasePopup
    {
        public DailyFreePointPopup(INavigation navigation)
            : base(navigation)
        {
            var content = new StackLayout
            {
                BackgroundColor = StyleKit.ContentBackgroundColor,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Children =
                {
                    new Label
                    {
                        Text = Translation.T("Gavai 1 nemokamą vertima!"),
                        FontSize = 23,
                        Margin = new Thickness(0, 0, 0, 10),
                        TextColor = StyleKit.ContentTextColor
                    },
                    new Label
                    {
                        Text = Translation.T("Užsuk į žaidimą rytoj ir vėl galėsi atversti 1 kortelę nemokamai."),
                        Margin = new Thickness(0, 0, 0, 10),
                        TextColor = StyleKit.ContentTextColor,
                        FontSize = 15
                    },
                    AppButton.Primary(Translation.T("Versti korteles"), async (sender, args) =>
                    {
                        // The popup is closed first, so the new page opens after the popup has
                        // been dismissed.
                        await CloseAsync(navigation);

                        await navigation.OpenPage(typeof(Common.Pages.QuestionGame.CoveredListPage));
                    })
                }
            };

            var scrollView = new ScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            scrollView.Content = content;

            // Replaces whatever the base class content stack held with the scroll view.
            AddContent(scrollView, true);
        }
    }
}
