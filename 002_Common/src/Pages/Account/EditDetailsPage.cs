/*
 * Builds and saves the account's extended profile form: eleven pickers, from relationship and kids
 * through smoking and drinking, filled from the AccountEditDetailsModel that arrives in
 * ContentCallback. ContentCallback keeps the user item and hands the model to _Content, which lays
 * out an optional warning label, the pickers and a save button inside a scroll view. The save
 * handler copies each picker's choice back into the same model, sends it with AccountModel.Update,
 * drops the cached navigation and profile entries and flags the main page and navigation for
 * reload. Only when every field then holds a positive value does it leave the page, either by
 * popping or by replacing itself with a MainPage; otherwise the form stays open.
 */
using System;
using System.Threading.Tasks;
using Common.DataModels;
using Common.Extensions;
using Common.Helpers;
using Common.Models;
using Common.Models.Db;
using Common.Models.Locale;
using Common.Models.Route;
using Common.Models.Service;
using Common.Models.Views;
using Common.Pages.Messages;
using Xamarin.Forms;
using static Common.Models.Locale.Translation;

namespace Common.Pages.Account
{
    /// <summary>
    /// Page bound to the account/editdetails route; its generic argument makes the base page
    /// deliver a GenericContainer of AccountEditDetailsModel to ContentCallback.
    /// </summary>
    internal class EditDetailsPage : GenericJsonContentPage<GenericContainer<AccountEditDetailsModel>>
    {
        /// <summary>
        /// The new modifier hides a base member of the same name; both constructors build their
        /// RouteRequest from this path.
        /// </summary>
        public new const string RouterRequestPath = "account/editdetails";

        /// <summary>
        /// Set from data.User on each content callback and later handed to the MainPage pushed
        /// after a complete save.
        /// </summary>
        private NavigationUserItem _navigationUserItem;
        /// <summary>
        /// Optional text shown in a highlighted label at the top of the form; null or empty adds no
        /// label.
        /// </summary>
        private readonly string _warning;

        public EditDetailsPage(string warning = null) : base(new RouteRequest(RouterRequestPath))
        {
            // Reports gets a fixed reporting title, while Title holds the translated heading shown
            // on the page.
            Reports.Page(GetType(), TitleReports = "Daugiau apie mane duomenų redagavimas");
            Title = T("Daugiau apie mane");
            _warning = warning;
        }

        /// <summary>
        /// Builds the same route request, reporting title, heading and warning as the parameterless
        /// constructor.
        /// </summary>
        public EditDetailsPage(RouterNavigation nav, string warning = null) : base(new RouteRequest(RouterRequestPath))
        {
            Reports.Page(GetType(), TitleReports = "Daugiau apie mane duomenų redagavimas");
            Title = T("Daugiau apie mane");
            _warning = warning;
        }

        /// <summary>
        /// Drops only the AccountProfile cache entry and does nothing when the database cache is
        /// disabled; the save handler calls it after a successful update so the profile is fetched
        /// again.
        /// </summary>
        protected override async Task DropCache(long? id = null)
        {
            if (!Settings.IsDbCacheEnabled) return;

            await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.AccountProfile);
        }

        protected override async Task ContentCallback(GenericContainer<AccountEditDetailsModel> data, ContentCallbackType type = ContentCallbackType.Default)
        {
            // A null container, or one whose user fails IsContentCallbackValid, leaves the page as
            // it is.
            if (data == null) return;
            if (!await IsContentCallbackValid(data.User)) return;

            // Stored before the model check, so the user item is kept even when the page ends up
            // showing no results.
            _navigationUserItem = data.User;

            // A container without a model shows the no-results page instead of the form.
            if (data.Data != null)
                _Content(data.Data, type);
            else
                NoResultsPage();
        }

        private void _Content(AccountEditDetailsModel data, ContentCallbackType type)
        {
            if (data == null) return;

            var stackLayout = new StackLayout
            {
                Padding = new Thickness(20, 10),
                Spacing = 20
            };

            if (!string.IsNullOrEmpty(_warning))
                stackLayout.Children.Add(new Label
                    {
                        BackgroundColor = StyleKit.AdminBackgroundColor,
                        Text = _warning,
                        TextColor = Color.White,
                        Padding = new Thickness(10),
                        FontSize = 15
                    }
                );

            // Each missing list is replaced with an empty ListPropertyItem before its picker is
            // built, so ToList and ListSelected never run on null; the pickers stay in locals so
            // the save handler can read them later.
            if (data.Relationship == null) data.Relationship = new ListPropertyItem();
            var relationship = stackLayout.Picker(T("Šeimyninė padėtis"), data.Relationship.ToList(), data.Relationship.ListSelected());
            if (data.Kids == null) data.Kids = new ListPropertyItem();
            var kids = stackLayout.Picker(T("Vaikai"), data.Kids.ToList(), data.Kids.ListSelected());
            if (data.Height == null) data.Height = new ListPropertyItem();
            var height = stackLayout.Picker(T("Ūgis"), data.Height.ToList(), data.Height.ListSelected());
            if (data.BodyType == null) data.BodyType = new ListPropertyItem();
            var bodyType = stackLayout.Picker(T("Kūno sudėjimas"), data.BodyType.ToList(), data.BodyType.ListSelected());
            if (data.Eyes == null) data.Eyes = new ListPropertyItem();
            var eyes = stackLayout.Picker(T("Akys"), data.Eyes.ToList(), data.Eyes.ListSelected());
            if (data.Hair == null) data.Hair = new ListPropertyItem();
            var hair = stackLayout.Picker(T("Plaukai"), data.Hair.ToList(), data.Hair.ListSelected());
            if (data.Education == null) data.Education = new ListPropertyItem();
            var education = stackLayout.Picker(T("Išsilavinimas"), data.Education.ToList(), data.Education.ListSelected());
            if (data.Occupation == null) data.Occupation = new ListPropertyItem();
            var occupation = stackLayout.Picker(T("Užsiėmimas"), data.Occupation.ToList(), data.Occupation.ListSelected());
            if (data.Income == null) data.Income = new ListPropertyItem();
            var income = stackLayout.Picker(T("Pajamos"), data.Income.ToList(), data.Income.ListSelected());
            if (data.Smoking == null) data.Smoking = new ListPropertyItem();
            var smoking = stackLayout.Picker(T("Rūkymas"), data.Smoking.ToList(), data.Smoking.ListSelected());
            if (data.Drinking == null) data.Drinking = new ListPropertyItem();
            var drinking = stackLayout.Picker(T("Alkoholis"), data.Drinking.ToList(), data.Drinking.ListSelected());

            // The handler closes over data and the eleven picker locals, so it writes into the
            // same model instance the form was built from.
            stackLayout.Children.Add(
                AppButton.Primary(
                    T("Išsaugoti"), 
                    async (sender, args) =>
                    {
                        // Checked before anything is copied into the model, so an offline tap
                        // leaves data unchanged.
                        if (!Connectivity.IsConnected)
                        {
                            await DisplayNoInternetAlert();
                            return;
                        }

                        // Each picker's current choice replaces the list's Selected with a
                        // one-element array, which the completeness check below reads at index 0.
                        if (data.Relationship == null) data.Relationship = new ListPropertyItem();
                        data.Relationship.Selected = new[] { data.Relationship.PickerSelected(relationship) };
                        if (data.Kids == null) data.Kids = new ListPropertyItem();
                        data.Kids.Selected = new[] { data.Kids.PickerSelected(kids) };
                        if (data.Height == null) data.Height = new ListPropertyItem();
                        data.Height.Selected = new[] { data.Height.PickerSelected(height) };
                        if (data.BodyType == null) data.BodyType = new ListPropertyItem();
                        data.BodyType.Selected = new[] { data.BodyType.PickerSelected(bodyType) };
                        if (data.Eyes == null) data.Eyes = new ListPropertyItem();
                        data.Eyes.Selected = new[] { data.Eyes.PickerSelected(eyes) };
                        if (data.Hair == null) data.Hair = new ListPropertyItem();
                        data.Hair.Selected = new[] { data.Hair.PickerSelected(hair) };
                        if (data.Education == null) data.Education = new ListPropertyItem();
                        data.Education.Selected = new[] { data.Education.PickerSelected(education) };
                        if (data.Occupation == null) data.Occupation = new ListPropertyItem();
                        data.Occupation.Selected = new[] { data.Occupation.PickerSelected(occupation) };
                        if (data.Income == null) data.Income = new ListPropertyItem();
                        data.Income.Selected = new[] { data.Income.PickerSelected(income) };
                        if (data.Smoking == null) data.Smoking = new ListPropertyItem();
                        data.Smoking.Selected = new[] { data.Smoking.PickerSelected(smoking) };
                        if (data.Drinking == null) data.Drinking = new ListPropertyItem();
                        data.Drinking.Selected = new[] { data.Drinking.PickerSelected(drinking) };

                        // On a null result the handler stops before touching caches, reload flags
                        // or navigation.
                        var result = await AccountModel.Update(data);
                        if (result == null) return;

                        // The navigation entry and, through DropCache, the account profile entry
                        // are dropped, each only when the database cache is enabled.
                        if (Settings.IsDbCacheEnabled) await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.Navigation);
                        await DropCache();

                        // Marks MainPage for reload and requests a navigation reload so other
                        // pages pick up the edited details.
                        PropertyStorage.SetShouldReloadPage(typeof(MainPage));
                        Messaging.SetNavigationReload();

                        await Notify(result, Title);

                        // Navigation happens only when all eleven selections are positive; for
                        // example, if the smoking picker yields 0 the user sees the notification
                        // and stays on the form.
                        if (data.Relationship.Selected[0] > 0 &&
                            data.Kids.Selected[0] > 0 &&
                            data.Height.Selected[0] > 0 &&
                            data.BodyType.Selected[0] > 0 &&
                            data.Eyes.Selected[0] > 0 &&
                            data.Hair.Selected[0] > 0 &&
                            data.Education.Selected[0] > 0 &&
                            data.Occupation.Selected[0] > 0 &&
                            data.Income.Selected[0] > 0 &&
                            data.Smoking.Selected[0] > 0 &&
                            data.Drinking.Selected[0] > 0
                            )
                        {
                            // This reads the page below this one, or null when this page is the
                            // only one on the stack.
                            var previousPage = Navigation.NavigationStack.Count >= 2
                                ? Navigation.NavigationStack[Navigation.NavigationStack.Count - 2]
                                : null;

                            // When the page below is Common.Pages.MainPage showing the messages
                            // MainPage as its current page, ChatsPage is flagged for reload and
                            // this page is simply popped.
                            if (previousPage is Pages.MainPage mainPage &&
                                mainPage.CurrentPage.GetType() == typeof(Messages.MainPage))
                            {
                                PropertyStorage.SetShouldReloadPage(typeof(ChatsPage));
                                await NavigationPopAsync();
                                return;
                            }

                            // With a page below that is neither a ProfilePage nor a MainPage, a
                            // new MainPage for the stored user is pushed and this page removed, so
                            // going back skips the form; otherwise, including a stack of one where
                            // previousPage is null, the page pops.
                            if (Navigation.NavigationStack.Count >= 2 &&

                                previousPage.GetType() != typeof(Messages.ProfilePage) &&
                                previousPage.GetType() != typeof(MainPage)
                                )
                            {
                                await Navigation.PushAsync(new MainPage(_navigationUserItem));
                                Navigation.RemovePage(this);
                            }
                            else
                            {
                                await NavigationPopAsync();
                            }
                        }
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

        protected override void OnDisappearing()
        {
            // Whenever the page disappears, saved or not, the previous MainPage found by
            // GetPreviousPage is told to Update with true.
            Navigation.GetPreviousPage<MainPage>(async page => { await page.Update(true); });

            base.OnDisappearing();
        }
    }
}
