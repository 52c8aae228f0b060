/*
 * Shows the member's own profile through BaseProfileDetailsPage. Each constructor ends in
 * _Constructor, which reports the page and registers a handler that reruns Update(true) whenever
 * the account page reload message arrives.
 */
using Common.DataModels;
using Common.Helpers;
using Common.Models;
using Common.Models.Locale;
using Common.Models.Route;
using System;
using Xamarin.Forms;

namespace Common.Pages.Account
{
    internal class MainPage : BaseProfileDetailsPage
    {
        public const string RouterRequestPath = "account/index";

        private const int IconSize = 200;

        public MainPage(RouterNavigation? nav = null)
        {
            _Constructor();
        }

        public MainPage()
        {
            _Constructor();
        }

        /// <summary>
        /// Fills the title and navigation header from the item before the shared setup; the status
        /// text depends on whether Sex is 1, and the photo is requested at IconSize square.
        /// </summary>
        public MainPage(NavigationUserItem item)
        {
            Title = item.Title ?? Settings.DefaultTitle;

            ContentPageHelper.UpdateNavigationPage(this, item.Title,
                item.Sex == 1 ? Translation.T("Aktyvi dabar") : Translation.T("Aktyvus dabar"),
                Media.Profile(item.Photo, item.Sex, IconSize, IconSize));

            _Constructor();
        }

        private void _Constructor()
        {
            Reports.Page(GetType(),
                TitleReports = "Mano anketa");

            Messaging.AccountPageReload(async obj =>
            {
                await Update(true);
            });
        }        
    }
}
