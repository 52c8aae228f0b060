/*
 * Shows a single explanation of the quick greeting, with a primary button. Pressing the button
 * invokes the caller's callback and then closes the popup through the base class CloseAsync.
 */
using System;
using Common.Extensions;
using Common.Models.Locale;
using Xamarin.Forms;
using static Common.Models.StyleKit;

namespace Common.Models.Views.Popup
{
    public class HelloInfoPopup : BasePopup
    {
        public HelloInfoPopup(INavigation navigation, Action callback)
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
                                     Text   = Translation.T("Paspaudus šį mygtuką nariui bus išsiųsta žinutė \"Labas!\". Šiuo pasisveikinimu gali greitai atsakyti į tave sudominusias žinutes."),
                                     Style  = ContentLabelStyleH3(),
                                     Margin = new Thickness(0, 0, 0, 10)
                                 },
                                 AppButton.Primary(Translation.T("Labas!"), async (sender, args) =>
                                 {
                                     // The callback runs before the close and may be null, in
                                     // which case ?. skips it. The popup closes either way.
                                     callback?.Invoke();

                                     await CloseAsync(navigation);
                                 })
                             }
                         };

            AddContent(layout, true);
        }
    }
}
