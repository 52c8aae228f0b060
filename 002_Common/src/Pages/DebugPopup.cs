/*
 * A debug popup whose buttons each trigger one screen of the app on demand, so popups and pages
 * can be viewed without reaching them through normal use. Most buttons follow the same path: on
 * the main thread, close this popup first, then open a popup or push a page, often built with
 * fixed sample arguments. The last button instead clears four named router filters, disconnects
 * the app and shows the auth page.
 */
using System.Collections.Generic;
using Common.Extensions;
using Common.Models;
using Common.Models.Route;
using Common.Models.Views;
using Common.Models.Views.Popup;
using Xamarin.Forms;

namespace Common.Pages
{
    public class DebugPopup : BasePopup
    {
        /// <summary>
        /// Builds the whole button list up front; each handler captures the same navigation object
        /// that is passed to the base popup, so the close and the next open run against one
        /// navigation stack.
        /// </summary>
        public DebugPopup(INavigation navigation) : base(navigation)
        {
            StackLayout stackLayout = new StackLayout();

            // Handlers are queued through ExtendedMainThread.BeginInvokeOnMainThread, so the click
            // returns at once and the close-then-open sequence runs later on the UI thread.
            stackLayout.Children.Add(AppButton.Default("Kas Peržiūrėjo", (
                (sender, e) => ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                {
                    // The await on CloseAsync makes the close finish before the next popup is
                    // opened, so this popup is not left underneath it.
                    await CloseAsync(navigation);
                    // The watcher count of 3 is a fixed sample value for the watchers popup.
                    await navigation.OpenPopup(new WatchersPopup(navigation, new ShowWatchersPopupArgs()
                        { WatchersCount = 3 }));
                }))));

            stackLayout.Children.Add(AppButton.Default("VIP Silver 3", (
                (sender, e) => ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                {
                    await CloseAsync(navigation);
                    // Two popups are opened one after the other, in this order, from a single
                    // click.
                    await navigation.OpenPopup(new VipSilver3Popup(navigation));
                    await navigation.OpenPopup(new DailyFreePointPopup(navigation));
                }))));

            stackLayout.Children.Add(AppButton.Default("Nemokamas atvertmas", (
                (sender, e) => ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                {
                    await CloseAsync(navigation);
                    await navigation.OpenPopup(new DailyFreePointPopup(navigation));
                }))));

            stackLayout.Children.Add(AppButton.Default("Žinutės koregavimas tik VIP", (
                (sender, e) => ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                {
                    await CloseAsync(navigation);
                    // The callback given to this popup pushes the page built by
                    // Payments.BasePage.CreateVipPage when the popup invokes it.
                    await navigation.OpenPopup(new MessageEditIsForVipMembersOnlyPopup(navigation, async () =>
                    {
                        await navigation.PushAsync(Payments.BasePage.CreateVipPage());
                    }));
                }))));

            stackLayout.Children.Add(AppButton.Default("Turi neatverstų kortelių", (
                (sender, e) => ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                {
                    await CloseAsync(navigation);
                    // Three sample card entries that reuse one image name with different display
                    // names, passed as key/value pairs to the new-cards popup.
                    var cards = new List<KeyValuePair<string, string>>()
                    {
                        new KeyValuePair<string, string>("999999wjdxyy.jpg", "Jurgis"),
                        new KeyValuePair<string, string>("999999wjdxyy.jpg", "Antanas"),
                        new KeyValuePair<string, string>("999999wjdxyy.jpg", "Aloyzas")
                    };
                    await navigation.OpenPopup(new NewCardsPopup(navigation, cards));
                }))));

            stackLayout.Children.Add(AppButton.Default("Populiarus narys tik VIP", (
                (sender, e) => ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                {
                    await CloseAsync(navigation);
                    await navigation.OpenPopup(new PopularMemberVipPopup(navigation));
                }))));

            stackLayout.Children.Add(AppButton.Default("Su kuo nori susipažinti", (
                (sender, e) => ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                {
                    await CloseAsync(navigation);
                    await navigation.PushAsync(new Pages.Account.AboutPage());
                }))));

            // Unlike the other buttons, this handler is async directly rather than queued on the
            // main thread, and it does not close the popup before acting.
            stackLayout.Children.Add(AppButton.Default("Atsijungti",
                async (sender, e) =>
                {
                    // Each of the four named filters is reset before disconnecting, so later
                    // sessions do not start with stored filter values.
                    Router.ResetFilter("Default");
                    Router.ResetFilter("Member");
                    Router.ResetFilter("Message");
                    Router.ResetFilter("Newsfeed");
                    await App.Disconnect();
                    // The auth page is shown only after Disconnect has completed.
                    App.Instance.DisplayAuthPage();
                }));

            // The button column sits in a scroll view so every button stays reachable when the
            // list is taller than the popup.
            var scrollView = new ScrollView()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = stackLayout,
            };
            
            AddContent(scrollView, true);
        }
    }
}
