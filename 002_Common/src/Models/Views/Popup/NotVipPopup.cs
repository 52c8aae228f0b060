using System;
using Common.Models.Locale;
using Xamarin.Forms;
using static Common.Models.StyleKit;

namespace Common.Models.Views.Popup
{
    /// <summary>
    /// Tells a non-VIP user that a feature is for VIP members only; the button closes the popup
    /// and hands the upgrade to the caller.
    /// </summary>
    public class NotVipPopup : BasePopup
    {
        /// <param name="navigation">Navigation the popup is opened on</param>
        /// <param name="callback">Runs after the popup is closed by the button, e.g. to open the VIP page</param>
        /// <param name="text">What is for VIP members only; a general text when null</param>
        public NotVipPopup(INavigation navigation, Action callback, string text = null)
            : base(navigation)
        {
            var layout = new StackLayout
            {
                BackgroundColor = ContentBackgroundColor,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Children =
                {
                    new Label
                    {
                        Text = text ?? Translation.T("Ši funkcija skirta tik VIP nariams."),
                        Style = ContentLabelStyleH3(),
                        Margin = new Thickness(0, 0, 0, 10)
                    },
                    AppButton.Danger(Translation.T("Tapk VIP nariu!"), async (sender, args) =>
                    {
                        // Closed first, so a callback that closes the popup itself finds nothing
                        // left to close.
                        await CloseAsync(navigation);
                        callback?.Invoke();
                    })
                }
            };

            AddContent(new ScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = layout
            }, true);
        }
    }
}
