/*
 * Shows a DontWantToCommunicateView inside the popup frame. The view is built from a list item
 * that carries only the two given ids, and it receives both callbacks unchanged.
 */
using Common.Models.Locale;
using Xamarin.Forms;

namespace Common.Models.Views.Popup
{
    public class DontWantToCommunicatePopup : BasePopup
    {
        public DontWantToCommunicatePopup(INavigation navigation, int dontWantToCommunicateId,
            int dontWantToCommunicateMessageId, System.Action uploadProfilePictureCallback, System.Action accountOtherInfoCallback)
            : base(navigation)
        {
            var content = new StackLayout
            {
                BackgroundColor = StyleKit.ContentBackgroundColor,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            // Only the two ids are set on the MemberListItem; all its other properties keep their
            // defaults.
            content.Children.Add(new Common.Models.Views.Thread.DontWantToCommunicateView(
                new Common.DataModels.MemberListItem
                {
                    DontWantToCommunicateId = dontWantToCommunicateId,
                    DontWantToCommunicateMessageId = dontWantToCommunicateMessageId
                }, uploadProfilePictureCallback, accountOtherInfoCallback, true));

            AddContent(content, true);
        }
    }
}
