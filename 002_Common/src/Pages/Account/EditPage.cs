/*
 * Builds and saves the account's main profile form: location, birth date, name, nickname and a
 * show picker whose values 1 and 2 demand the name or the nickname entry. ContentCallback passes
 * the loaded AccountEditModel to _Content, which builds the controls and a save button over that
 * same model instance. The save handler validates the show choice and the entry it demands, checks
 * connectivity, copies entries and picker choices into the model and sends it with
 * AccountModel.Update. On success it drops the navigation and profile cache entries, flags the
 * main page and navigation for reload, shows the result and pops the page.
 */
using System;
using System.Threading.Tasks;
using Common.DataModels;
using Common.Helpers;
using Common.Models;
using Common.Models.Db;
using Common.Models.Locale;
using Common.Models.Route;
using Common.Models.Service;
using Common.Models.Views;
using Xamarin.Forms;
using static Common.Models.Locale.Translation;

namespace Common.Pages.Account
{
    /// <summary>
    /// Page bound to the account/edit route; unlike EditDetailsPage it keeps no user item and pops
    /// after every successful save.
    /// </summary>
    internal class EditPage : GenericJsonContentPage<GenericContainer<AccountEditModel>>
    {
        public EditPage() : base(new RouteRequest("account/edit"))
        {
            Reports.Page(GetType(), TitleReports = "Pagrindinių profilio duomenų redagavimas");
            Title = T("Pagrindiniai duomenys");
        }

        /// <summary>
        /// Drops only the AccountProfile cache entry, and only when the database cache is enabled.
        /// </summary>
        protected override async Task DropCache(long? id = null)
        {
            if (!Settings.IsDbCacheEnabled) return;

            await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.AccountProfile);
        }

        protected override async Task ContentCallback(GenericContainer<AccountEditModel> data, ContentCallbackType type = ContentCallbackType.Default)
        {
            // A null container or an invalid user leaves the page unchanged; a container without a
            // model shows the no-results page.
            if (data == null) return;
            if (!await IsContentCallbackValid(data.User)) return;

            if (data.Data != null)
                _Content(data.Data, type);
            else
                NoResultsPage();
        }

        private void _Content(AccountEditModel data, ContentCallbackType type)
        {
            if (data == null) return;

            var stackLayout = new StackLayout
            {
                Padding = new Thickness(20, 10),
                Spacing = 20
            };

            // Tapping a suggestion writes its Id and City straight into the model, which is what
            // the save sends; the text-changed callback does nothing, so typing alone never alters
            // the model.
            stackLayout.LocationChooseAutocomplete(
                T("Vietovė"),
                data.Location,
                tapped =>
                {
                    data.LocationId = tapped.Id;
                    data.Location = tapped.City;
                },
                textChanged =>
                {
                }
            );

            // The three birth-date pickers share one horizontal row, added to the form as a single
            // child.
            var birthdayPickerStackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
            };

            Picker year = AppForm.Picker(birthdayPickerStackLayout, T("Gimimo metai"), data.Year.ToList(), data.Year.ListSelected());
            Picker month = AppForm.Picker(birthdayPickerStackLayout, T("Mėnesis"), data.Month.ToList(), data.Month.ListSelected());
            Picker day = AppForm.Picker(birthdayPickerStackLayout, T("Diena"), data.Day.ToList(), data.Day.ListSelected());

            // When age changing is not allowed the pickers are disabled, yet their shown values
            // are still written back on save.
            year.IsEnabled = data.IsAgeChangingEnabled;
            month.IsEnabled = data.IsAgeChangingEnabled;
            day.IsEnabled = data.IsAgeChangingEnabled;

            stackLayout.Children.Add(birthdayPickerStackLayout);

            AppEntry name = stackLayout.Entry(T("Vardas"), data.Name);
            AppEntry nickname = stackLayout.Entry(T("Pseudonimas"), data.Nickname);
            Picker show = stackLayout.Picker(T("Sąrašuose rodyti"), data.Show.ToList(), data.Show.ListSelected());

            stackLayout.Children.Add(
                AppButton.Primary(
                    T("Išsaugoti"),
                    async (sender, args) =>
                    {
                        // Checks run in a fixed order and each failure shows its own notice and
                        // returns: the show picker must pass AppForm.Validate first, then the
                        // entry it demands.
                        Action selectWhatToShowCallback = async () =>
                        {
                            await Notify(T("Klaida! Pasrinkite sąraše rodyti vardą ar pseudonimą"), Title);
                        };
                        if (!AppForm.Validate(show, selectWhatToShowCallback))
                        {
                            return;
                        }

                        // A show value of 1 requires the name entry to pass validation, 2 requires
                        // the nickname entry; any other value skips both checks.
                        if (data.Show.PickerSelected(show) == 1)
                        {
                            Action nicknameCallback = async () =>
                            {
                                await Notify(T("Klaida! Nurodykite vardą"), Title);
                            };
                            if (!AppForm.Validate(name.Text, nicknameCallback))
                            {
                                return;
                            }
                        }

                        if (data.Show.PickerSelected(show) == 2)
                        {
                            Action nameCallback = async () =>
                            {
                                await Notify(T("Klaida! Nurodykite pseudonimą"), Title);
                            };
                            if (!AppForm.Validate(nickname.Text, nameCallback))
                            {
                                return;
                            }
                        }

                        // Connectivity is checked only after validation, so an offline user still
                        // sees field errors first.
                        if (!Connectivity.IsConnected)
                        {
                            await DisplayNoInternetAlert();
                            return;
                        }

                        // Whitespace-only text is stored as an empty string; other text is kept
                        // exactly as typed, surrounding spaces included.
                        data.Name = string.IsNullOrWhiteSpace(name.Text) ? string.Empty : name.Text;
                        data.Nickname = string.IsNullOrWhiteSpace(nickname.Text)
                            ? string.Empty
                            : nickname.Text;

                        // Every picker's choice, including the possibly disabled date pickers,
                        // becomes a one-element Selected array.
                        data.Show.Selected = new[] { data.Show.PickerSelected(show) };
                        data.Year.Selected = new[] { data.Year.PickerSelected(year) };
                        data.Month.Selected = new[] { data.Month.PickerSelected(month) };
                        data.Day.Selected = new[] { data.Day.PickerSelected(day) };

                        // A null result stops the handler before caches are dropped or the page is
                        // left.
                        var result = await AccountModel.Update(data);
                        if (result == null) return;

                        // Cache drops and reload flags follow the same order as the details page,
                        // each cache drop only when the database cache is enabled.
                        if (Settings.IsDbCacheEnabled) await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.Navigation);
                        await DropCache();

                        PropertyStorage.SetShouldReloadPage(typeof(MainPage));
                        Messaging.SetNavigationReload();

                        await Notify(result, Title);

                        // There is no completeness check here; a successful save always ends by
                        // popping this page.
                        await NavigationPopAsync();
                    }, null, FontAttributes.None, automationId: "ButtonPrimary", GetType(), reportsText: "Išsaugoti")
            );

            var scrollView = new ScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = stackLayout,
            };

            BackgroundColor = StyleKit.ContentBackgroundColor;

            var notifyLayoutView = new NotifyLayoutView(this, scrollView, null, null, type);

            if (Settings.IsDebugLogEnabled)
                Content = new DebugLogLayoutView(notifyLayoutView, GetType());
            else
                Content = notifyLayoutView;
        }
    }
}
