/*
 * Shows a single notice with a danger-styled button. Pressing the button invokes the caller's
 * callback and then closes the popup. The centred StackLayout is wrapped in a ScrollView, so the
 * content can scroll when it is taller than the space given to the popup.
 */
using System;
using Common.Extensions;
using Common.Models.Locale;
using Xamarin.Forms;
using static Common.Models.StyleKit;

namespace Common.Models.Views.Popup
{
    public class MessageEditIsForVipMembersOnlyPopup : BasePopup
    {
        public MessageEditIsForVipMembersOnlyPopup(INavigation navigation, Action callback)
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
                                     Text   = Translation.T("Koreguoti ar ištrinti žinutes gali tik VIP nariai!"),
                                     Style  = ContentLabelStyleH3(),
                                     Margin = new Thickness(0, 0, 0, 10)
                                 },
                                 AppButton.Danger(Translation.T("Tapk VIP nariu!"), async (sender, args) =>
                                 {
                                     // The callback runs first and the close second. A null
                                     // callback only skips the first step, and the popup still
                                     // closes.
                                     callback?.Invoke();
                                     await CloseAsync(navigation);
                                 })
                             }
                         };

            // The ScrollView fills the area the popup gives it, while the inner StackLayout stays
            // centred inside that area.
            AddContent(new ScrollView
                       {
                           HorizontalOptions = LayoutOptions.FillAndExpand,
                           VerticalOptions   = LayoutOptions.FillAndExpand,
                           Content = layout
                       }, true);
        }
    }
}
