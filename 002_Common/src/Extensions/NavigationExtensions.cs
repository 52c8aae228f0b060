/*
 * Adds INavigation helpers that show popups as modal pages and reach the app's MainPage, which is
 * a TabbedPage. Popups go on the modal stack. The OpenPage methods look for MainPage on the
 * navigation stack, and when it hosts the requested page they pop back to it and pass the request
 * to it instead of pushing a new page.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Common.Models.Views.Popup;
using Common.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Common.Extensions
{
    public static class NavigationExtensions
    {
        /// <summary>
        /// Only one popup is shown at a time: if any modal page is up, the call returns without
        /// opening. The popup is pushed without animation, and its close action awaits the
        /// content's BeforeCloseAsync before invoking closeCallback.
        /// </summary>
        public static async Task OpenPopup(this INavigation navigation, BasePopup content, Action closeCallback = null)
        {
            if (navigation.ModalStack.Any())
                return;

            await navigation.PushModalAsync(new PopupPage(content, async () =>
            {
                await content.BeforeCloseAsync();
                closeCallback?.Invoke();
            }), false);
        }

        public static async Task ClosePopupAsync(this INavigation navigation)
        {
            if (!navigation.ModalStack.Any())
                return;
            await navigation.PopModalAsync(false);
        }

        /// <summary>
        /// Pops until the modal stack is empty, awaiting one pop at a time.
        /// </summary>
        public static async Task CloseAllPopupAsync(this INavigation navigation)
        {
            while (navigation.ModalStack.Any())
                await navigation.PopModalAsync(false);
        }

        public static async Task<Page> OpenPage(this INavigation navigation, Type type)
        {
            // MainPage is matched by exact runtime type, so a subclass of MainPage is not found;
            // when the type is not hosted, the method returns null and does not navigate.
            var currentPage = navigation.NavigationStack.ToList().FirstOrDefault(x => x.GetType() == typeof(MainPage));
            if (currentPage is MainPage mainPage && mainPage.HasPage(type))
            {
                // Pages pushed above MainPage are popped before it opens the hosted page.
                await navigation.PopToRootAsync();
                return await mainPage.OpenPage(type);
            }

            return null;
        }

        public static async Task OpenPage(this INavigation navigation, Page page)
        {
            var currentPage = navigation.NavigationStack.ToList().FirstOrDefault(x => x.GetType() == typeof(MainPage));
            if (currentPage is MainPage mainPage && mainPage.HasPage(page))
            {
                await navigation.PopToRootAsync();
                await mainPage.OpenPage(page);
                return;
            }

            // A page that MainPage does not host is pushed onto this navigation stack.
            await navigation.PushAsync(page);
        }

        /// <summary>
        /// Unlike OpenPage, this uses the root page and does not pop the pages above it first.
        /// </summary>
        public static async Task OpenMainPage(this INavigation navigation, Page page)
        {
            var mainPage = GetMainPage(navigation);
            if (mainPage == null)
                return;

            if (mainPage.HasPage(page))
            {
                await mainPage.OpenPage(page);
                return;
            }

            await mainPage.Navigation.PushAsync(page);
        }

        public static MainPage GetMainPage(this INavigation navigation)
        {
            var navigationStack = navigation.NavigationStack.ToList();
            if (!navigationStack.Any())
                return null;
            
            // NavigationStack lists the root page first, so the result is a MainPage only when
            // MainPage is the root.
            var currentPage = navigationStack.FirstOrDefault();
            if (currentPage == null)
                return null;

            return currentPage as MainPage;
        }

        /// <summary>
        /// The nearest page of type T on the navigation stack, searched from the top; the action
        /// runs on it when there is one. Called while a page closes, it reaches the page beneath.
        /// </summary>
        public static T GetPreviousPage<T>(this INavigation navigation, Action<T> action) where T : Page
        {
            // With a null navigation, the ?. chain yields null, so no action runs and null is
            // returned.
            var page = navigation?.NavigationStack.Reverse().OfType<T>().FirstOrDefault();
            if (page != null)
                action?.Invoke(page);

            return page;
        }
    }
}
