/*
 * Lists members near the user on a BasePage from "around/index", cached under MemberAround with
 * the short validity. The location comes from the stored geolocation latitude and longitude. While
 * either value is missing, both OnAppearing and EmptyView replace the content with a notice. That
 * notice has a button that retries geolocation and, when settings can be opened, a second button
 * that opens them. The navigation constructor also adds a toolbar filter button that pushes a
 * FilterPage for this page.
 */
using Common.DataModels;
using Common.Helpers;
using Common.Models;
using Common.Models.DataTemplates;
using Common.Models.Db;
using Common.Models.Locale;
using Common.Models.Route;
using Common.Pages.Members;
using Common.Services;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Common.Pages.Members
{
    public class AroundPage : BasePage
    {
        public const string RouterRequestPath = "around/index";

        public AroundPage() : base(
            new RouteRequest(
                    RouterRequestPath,
                    null,
                    new RouteRequestCache(RouterRequestCacheKey.MemberAround, RouteRequestCache.ShortCacheValidity), null), true)
        {
            // Of the two constructors, only the parameterless one flags its own type for reload.
            PropertyStorage.SetShouldReloadPage(this.GetType());

            _Constructor(false);
        }

        public AroundPage(RouterNavigation nav = null) : base(
            new RouteRequest(
                RouterRequestPath,
                null,
                new RouteRequestCache(RouterRequestCacheKey.MemberAround, RouteRequestCache.ShortCacheValidity), null), true)
        {
            _Constructor(true);
        }

        protected override string FilterPrefix()
        {
            return "Member";
        }
        /// <summary>
        /// Shows the no-location notice before returning the base empty view, so an empty list with
        /// missing coordinates gets the notice.
        /// </summary>
        protected override View EmptyView()
        {
            if (!this.LocationAvailable())
            {
                NoLocationContent();
            }
            return base.EmptyView();
        }
        protected override void OnAppearing()
        {
            Helpers.Reports.Page(this.GetType(), TitleReports = "Nariai - aplink");
            // base.OnAppearing is skipped while coordinates are missing; the page view is still
            // reported first.
            if (!this.LocationAvailable())
            {
                NoLocationContent();
                return;
            }
            base.OnAppearing();
        }

        protected override bool LocationAvailable()
        {
            // Both values must be non-empty, so a stored latitude with an empty longitude counts
            // as no location.
            return !string.IsNullOrEmpty(PropertyStorage.GeolocationLat) && !string.IsNullOrEmpty(PropertyStorage.GeolocationLng);
        }

        protected override void NoLocationContent()
        {
            StackLayout layout = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            layout.Children.Add(Models.Views.AppButton.Primary(Translation.T("Nustatyti buvimo vietą"), new System.EventHandler((sender, e) =>
            {
                // Runs on the main thread. If geolocation is disabled in settings or
                // Geolocation.Update(true) returns false, it shows a failure notice and stops.
                // Otherwise it reloads with force and clearData so the list is rebuilt for the new
                // position.
                Models.ExtendedMainThread.BeginInvokeOnMainThread(async () => {
                    if (!Models.Settings.IsGeolocationEnabled || !await Geolocation.Update(true))
                    {
                        await Notify(Translation.T("Nepavyko nustatyti tavo vietos"), Title);
                        return;
                    }
                    await Update(force: true, clearData: true);
                });
            }), null, FontAttributes.None, "ButtonPrimary", GetType(), "Nustatyti buvimo vietą", 1000));
            // The settings button is added only when the notification service reports that
            // settings can be opened.
            if (DependencyService.Get<INotification>().IsSettingsAvailable())
            {
                layout.Children.Add(Models.Views.AppButton.Primary(Translation.T("Keisti nustatymus"), new System.EventHandler((sender, e) =>
                {
                    DependencyService.Get<INotification>().OpenSettings();
                }), null, FontAttributes.None, "ButtonPrimary", GetType(), "Keisti nustatymus", 1000));
            }
            NoticePage(Translation.T("Norėdamas naudotis šia funkcija, turi įjungti vietos nustatymo galimybę \"Valdetec.lt\" programėlei savo telefone."), Translation.T("Nepavyko nustatyti tavo vietos"), null, layout);
        }

        void _Constructor(bool filter = false)
        {
            Title = Translation.T("Sąrašas");

            if (filter)
            {
                this.ToolbarItems.Clear();
                // The toolbar icon switches to its white variant when dark mode is on.
                this.ToolbarItems.Add(new ToolbarItem(Translation.T("Filtras"), (PropertyStorage.IsDarkModeEnabled ? "ico_search_toolbar_white.png" : "ico_search_toolbar.png"), new System.Action(async () =>
                {
                    Helpers.Reports.Click(GetType(), "Filtras");
                    // Hands this page to the FilterPage it opens.
                    await this.Navigation.PushAsync(new FilterPage(this));
                })));
            }
        }
    }
}
