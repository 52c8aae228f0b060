/*
 * Edits the member's free-text profile answers. The base page loads the account/otherinfo route,
 * ContentCallback checks the reply, and _Content builds one editor per answer plus a save button.
 * Saving sends all five texts, flags MainPage for reload, drops the cached profile and closes the
 * page. Whenever this page disappears, a MainPage found below it is asked to Update(true), so its
 * details refresh even after leaving without saving.
 */
using Common.DataModels;
using Common.Extensions;
using Common.Helpers;
using Common.Models;
using Common.Models.Db;
using Common.Models.Locale;
using Common.Models.Route;
using Common.Models.Service;
using Common.Models.Views;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Common.Pages.Account
{
    internal class OtherInfoPage : GenericJsonContentPage<GenericContainer<MemberOtherInfoItem>>
    {
        public const string RouterRequestPath = "account/otherinfo";

        public OtherInfoPage(RouterNavigation? nav = null) 
            : base(new RouteRequest(RouterRequestPath))
        {
            _Constructor();
        }

        public OtherInfoPage() 
            : base(new RouteRequest(RouterRequestPath))
        {
            _Constructor();
        }

        /// <summary>
        /// Only the cached account profile entry is dropped, and only with the database cache on;
        /// id is not read.
        /// </summary>
        protected override async Task DropCache(long? id = null)
        {
            if (!Settings.IsDbCacheEnabled)
            {
                return;
            }

            await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.AccountProfile);
        }

        /// <summary>
        /// A null container or a rejected user ends here without changing the page; missing data
        /// shows the no-results page.
        /// </summary>
        protected override async Task ContentCallback(GenericContainer<MemberOtherInfoItem>? data,
            ContentCallbackType type = ContentCallbackType.Default)
        {
            if (data == null)
            {
                return;
            }

            if (!await IsContentCallbackValid(data.User))
            {
                return;
            }

            if (data.Data != null)
            {
                _Content(data.Data, type);
            }
            else
            {
                NoResultsPage();
            }
        }

        private void _Content(MemberOtherInfoItem? data, ContentCallbackType type)
        {
            if (data == null)
            {
                return;
            }
            
            var layout = new StackLayout
            {
                Padding = new Thickness(20, 10),
                Spacing = 20,
            };

            // Each editor starts with the loaded answer; their Text values are read only when save
            // is pressed.
            var editorMusic = AppForm.Editor(layout, Translation.T("Kokia muzika tau pakelia nuotaiką?"),
                data.Music, true);

            var editorBookFilm = AppForm.Editor(layout, Translation.T("Kokia knyga ar filmas tave įkvėpė labiausiai?"),
                data.BookFilm, true);

            var editorSport = AppForm.Editor(layout, Translation.T("Kokia sporto šaka tau labiausiai patinka?"),
                data.Sport, true);

            var editorHobby = AppForm.Editor(layout, Translation.T("Koks pomėgis suteikia daugiausia džiaugsmo?"),
                data.Hobby, true);

            var editorCharacter = AppForm.Editor(layout, Translation.T("Koks tavo stipriausias charakterio bruožas?"),
                data.Character, true);

            var save = Translation.T("Išsaugoti");

            layout.Children.Add(AppButton.Primary(save, 
                async (sender, args) =>
                {
                    // No field checks run before saving; only a missing connection stops it, with
                    // an alert.
                    if (!Connectivity.IsConnected)
                    {
                        await DisplayNoInternetAlert();
                        return;
                    }

                    var result = await AccountModel.UpdateOtherInfo(editorMusic.Text, editorBookFilm.Text, 
                        editorSport.Text, editorHobby.Text, editorCharacter.Text);

                    // A null result leaves the page open, with no cache dropped and no reload
                    // flagged.
                    if (result == null)
                    {
                        return;
                    }

                    PropertyStorage.SetShouldReloadPage(typeof(MainPage));
                    await DropCache();
                    
                    // Notify is awaited before popping, so the page closes only after it
                    // completes.
                    await Notify(result, Title);
                    await NavigationPopAsync();
                }, null, FontAttributes.None, "ButtonPrimary", GetType(), "Išsaugoti", 1000));

            BackgroundColor = StyleKit.ContentBackgroundColor;

            var view = new NotifyLayoutView(this, new ScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = layout,
            }, key: null, action: null, type, NotifyLayoutPosition.Bottom);

            // With debug logging on, the same view is wrapped in a log view instead of being set
            // directly.
            if (Settings.IsDebugLogEnabled)
            {
                Content = new DebugLogLayoutView(view, GetType());
                return;
            }

            Content = view;
        }

        private void _Constructor()
        {
            Reports.Page(GetType(),
                TitleReports = "Kitų profilio duomenų redagavimas");

            Title = Translation.T("Papildoma informacija");
        }

        protected override void OnDisappearing()
        {
            Navigation.GetPreviousPage<MainPage>(p => _ = p.Update(true));

            base.OnDisappearing();
        }
    }
}
