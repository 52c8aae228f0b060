/*
 * Builds the user settings menu from a list of UserSettingsItem and opens the matching settings
 * page when a row's button is tapped. ContentCallback drops null data and failed user checks.
 * _Content then groups the items under two headings, adds a fixed section with the profile
 * deletion entry, and wraps everything in a scrolling notify layout. Each row comes from the
 * static _Element, a two-column grid of title and button. The item overload supplies a callback
 * that switches on the item's Action string to choose which page to push.
 */
using Common.DataModels;
using Common.Models;
using Common.Models.Locale;
using Common.Models.Route;
using Common.Models.Service;
using Common.Models.Views;
using Common.Pages.UserSettings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using static Common.Models.Locale.Translation;

namespace Common.Pages.UserSettings
{
    class MainPage : GenericJsonContentPage<GenericContainer<List<UserSettingsItem>>>
    {
        /// <summary>
        /// These Action values are matched exactly, and case-sensitively, against
        /// UserSettingsItem.Action in the switch below.
        /// </summary>
        const string ChangeEmail = "ChangeEmail";
        const string ChangePassword = "ChangePassword";
        const string CometNotifications = "CometNotifications";
        const string EmailNotifications = "EmailNotifications";
        const string StatsNotifications = "StatsNotifications";
        const string Gifts = "Gifts";
        const string SearchEngines = "SearchEngines";
        const string ProfileVisibility = "ProfileVisibility";

        public const string RouterRequestPath = "usersettings/index";

        public MainPage(RouterNavigation nav = null) : base(new RouteRequest(nav))
        {
            _Constructor();
        }

        public MainPage() : base(new RouteRequest(RouterRequestPath))
        {
            _Constructor();
        }

        protected override async Task ContentCallback(GenericContainer<List<UserSettingsItem>> data, ContentCallbackType type = ContentCallbackType.Default)
        {
            if (data == null)
            {
                return;
            }

            if (!await IsContentCallbackValid(data.User))
            {
                return;
            }

            // Null Data means the menu cannot be built, so the no-results page is shown instead of
            // an empty list.
            if (data.Data != null)
            {
                _Content(data.Data, type);
            }
            else
            {
                NoResultsPage();
            }
        }

        private void _Constructor()
        {
            Helpers.Reports.Page(GetType(), TitleReports = "Nustatymai");

            Title = T("Nustatymai");
        }

        private void _Content(List<UserSettingsItem> data, ContentCallbackType type)
        {
            if (data == null)
            {
                return;
            }

            var container = new StackLayout() { Spacing = 5d, Padding = new Thickness(5d, 5d) };

            // Only items whose Group is one of these two keys are shown, and an item in any other
            // group is dropped. A heading is drawn even when no item falls under it.
            var groups = new Dictionary<UserSettingsGroupType, string>
            {
                { UserSettingsGroupType.LoginSettings, T("Prisijungimo duomenys") },
                { UserSettingsGroupType.NotificationSettings, T("Informavimo apie įvykius nustatymai") },
            };

            foreach (var group in groups)
            {
                AppForm.TitleLabel(container, group.Value, new Thickness(15d, 10d), true);

                // Where keeps the list's own order within each group, so rows follow the order in
                // which the items arrived.
                foreach (var item in data.Where(sub => sub.Group == group.Key))
                {
                    container.Children.Add(_Element(item));
                }
            }

            AppForm.TitleLabel(container, T("Kita"), new Thickness(15d, 10d), true);

            // This entry does not come from the data and is added on every build, so the section
            // always has at least one row.
            container.Children.Add(_Element(T("Paslėpti, panaikinti anketą"), async () =>
            {
                await Navigation.PushAsync(new DeleteProfileWebPage());
            }));

            var scrollView = new ScrollView();

            scrollView.Content = new StackLayout { Spacing = 5d, Children = { container } };

            BackgroundColor = StyleKit.ContentBackgroundColor;

            var notifyLayout = new NotifyLayoutView(this, scrollView, type: type, position: NotifyLayoutPosition.Bottom);

            if (Settings.IsDebugLogEnabled)
            {
                Content = new DebugLogLayoutView(notifyLayout, GetType());
                return;
            }

            Content = notifyLayout;
        }

        /// <summary>
        /// The switch has no default, so an item whose Action matches none of the eight constants
        /// gets a button that does nothing. Each page is built with its parameterless constructor,
        /// so it loads through its own fixed route path.
        /// </summary>
        private Grid _Element(UserSettingsItem item)
        {
            return _Element(item.Title, async () =>
            {
                switch (item.Action)
                {
                    case ChangeEmail:
                        await Navigation.PushAsync(new ChangeEmailPage());
                        break;
                    case ChangePassword:
                        await Navigation.PushAsync(new ChangePasswordPage());
                        break;
                    case CometNotifications:
                        await Navigation.PushAsync(new CometNotificationsPage());
                        break;
                    case EmailNotifications:
                        await Navigation.PushAsync(new EmailNotificationsPage());
                        break;
                    case StatsNotifications:
                        await Navigation.PushAsync(new StatsNotificationsPage());
                        break;
                    case Gifts:
                        await Navigation.PushAsync(new GiftsPage());
                        break;
                    case SearchEngines:
                        await Navigation.PushAsync(new SearchEnginesPage());
                        break;
                    case ProfileVisibility:
                        await Navigation.PushAsync(new ProfileVisibilityPage());
                        break;
                }
            });
        }

        /// <summary>
        /// Colours are chosen from the dark mode flag when the row is built. Rows already on screen
        /// keep their colours until _Content runs again.
        /// </summary>
        private static Grid _Element(string title, Action callback)
        {
            var container = new Grid();

            container.Padding = new Thickness(15d, 5d, 5d, 5d);
            container.BackgroundColor = PropertyStorage.IsDarkModeEnabled ? ColorPalette.Grey800.Background : ColorPalette.Grey100.Background;
            container.HorizontalOptions = LayoutOptions.FillAndExpand;
            container.VerticalOptions = LayoutOptions.Center;

            // Star widths of 0.8 and 0.2 give the title column four times the width of the button
            // column, whatever the total row width.
            container.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0.8, GridUnitType.Star) });
            container.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0.2, GridUnitType.Star) });

            container.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            
            var label = new Label()
            {
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                Style = StyleKit.ContentLabelStyle(),
                TextColor = PropertyStorage.IsDarkModeEnabled ? ColorPalette.Grey800.Text : ColorPalette.Grey100.Text,
                Text = title,
            };

            // The callback is optional; with a null one, ?.Invoke makes the button do nothing.
            var button = AppButton.Primary(T("Keisti"), (sender, args) =>
            {
                callback?.Invoke();
            });

            // Label in column 0 and button in column 1, both in the single auto-height row.
            container.Children.Add(label, 0, 0);

            container.Children.Add(button, 1, 0);

            return container;
        }
    }
}
