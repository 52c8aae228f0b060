/*
 * Decides from a navigation user's flags which popup to open, skipping this when the question-game
 * main page or the quickie messages page is showing.
 */
using System;
using Common.Extensions;
using Common.Models.Views.Popup;
using Xamarin.Forms;
using MainPage = Common.Pages.QuestionGame.MainPage;

namespace Common.Models
{
    public class PopupManager
    {
        public static void UpdateState(DataModels.NavigationUserItem user)
        {
            if (user == null)
            {
                return;
            }

            var navigation = Application.Current?.MainPage?.Navigation;
            if (navigation == null)
            {
                return;
            }

            var mainPage = navigation.GetMainPage();
            var currentPage = mainPage?.CurrentPage;
            var currentPageType = currentPage?.GetType();

            if (currentPageType == typeof(MainPage) || currentPageType == typeof(Pages.Messages.QuickiePage))
            {
                return;
            }

            ExtendedMainThread.BeginInvokeOnMainThread(async () =>
            {
                // On Android a set VIP flag wins. Otherwise, including when that flag is set on
                // other platforms, the watchers popup is considered.
                if (user.ShowVipSilver3Popup && Device.RuntimePlatform == Device.Android)
                {
                    await navigation.OpenPopup(new VipSilver3Popup(navigation));
                }
                else if (user.ShowWatchersPopup)
                {
                    // Limits the watchers popup to once per day. The timestamp is saved before
                    // opening, so a popup shown at 10:00 UTC blocks another until after 10:00 UTC
                    // the next day.
                    if (PropertyStorage.ShowWatchersPopupUpdatedAt < DateTime.UtcNow.AddDays(-1))
                    {
                        PropertyStorage.ShowWatchersPopupUpdatedAt = DateTime.UtcNow;

                        await navigation.OpenPopup(new WatchersPopup(navigation, new ShowWatchersPopupArgs
                        {
                            WatchersCount = user.WatchersCount
                        }));
                    }
                }
            });
        }
    }
}
