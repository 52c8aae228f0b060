/*
 * Hosts the member test web content in an authorized WebPage, routed either from a navigation or
 * from "membertests/mytest". Both entry paths flag the account main page and the profile page for
 * reload. When this page disappears, it finds the previous account main page on the navigation
 * stack and has it update.
 */
using Common.Extensions;
using Common.Helpers;
using Common.Models;
using Common.Models.DataTemplates;
using Common.Models.Locale;
using Common.Models.Route;
using Common.Pages.MemberTests;
using System;
using Common.Pages.Account;
using Xamarin.Forms;

namespace Common.Pages.MemberTests
{
    class MainPage : WebPage
    {
        public const string RouterRequestPath = "membertests/mytest";

        public MainPage(RouterNavigation nav = null) 
            : base(Router.Authorized(Auth.Ident, Router.Url(new RouteRequest(nav, null))), Translation.T("10 svarbių klausimų"), null, true) {

            // Both constructors set these flags, so either entry path marks the same two pages.
            PropertyStorage.SetShouldReloadPage(typeof(Pages.Account.MainPage));
            PropertyStorage.SetShouldReloadPage(typeof(Pages.Members.ProfilePage));
        }

        public MainPage()
            : base(Router.Authorized(Auth.Ident, Router.Url(
                new RouteRequest(RouterRequestPath, null, null, null, true))), Translation.T("10 svarbių klausimų"), null, true) {

            PropertyStorage.SetShouldReloadPage(typeof(Pages.Account.MainPage));
            PropertyStorage.SetShouldReloadPage(typeof(Pages.Members.ProfilePage));
        }

        protected override  void OnDisappearing()
        {
            // Asks the account main page found behind this one to run Update(true), before
            // base.OnDisappearing runs.
            this.Navigation.GetPreviousPage<Pages.Account.MainPage>(async page => {
                await page.Update(true);
            });
            base.OnDisappearing();
        }
    }
}
