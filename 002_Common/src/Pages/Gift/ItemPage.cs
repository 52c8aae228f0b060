/*
 * Sends a chosen gift with an optional message: each appearance fetches the free-gift count and
 * builds a form showing the price or free gifts left. The send button posts the gift and sorts the
 * reply text; every outcome but a credits shortage flags pages for reload, drops profile caches,
 * notifies and pops the page.
 */
using Common.Extensions;
using Common.Helpers;
using Common.Models;
using Common.Models.Db;
using Common.Models.Route;
using Common.Models.Service;
using Common.Models.Views;
using Common.Pages.Account;
using Common.Pages.Members;
using Common.Pages.Messages;
using Common.Pages.Payments;
using System;
using System.Linq;
using Xamarin.Forms;
using Locale = Common.Models.Locale;

namespace Common.Pages.Gift
{
    internal class ItemPage : BaseContentPage
    {
        #region Variables

        /// <summary>
        /// First argument to SendGift and the member-profile cache key after sending; its string
        /// form is compared with Auth.Id to hide the message entry.
        /// </summary>
        private readonly long _id;
        private readonly DataModels.AlbumListItem _item;

        #endregion

        #region Constructors

        public ItemPage(long id, DataModels.AlbumListItem item)
        {
            Reports.Page(GetType(), TitleReports = "Dovanoti dovaną");

            Title = item.Title ?? Settings.DefaultTitle;
            _id = id;
            _item = item;
        }
        #endregion

        #region Overrided methods

        /// <summary>
        /// Runs on every appearance, so the form is rebuilt with a fresh count each time, including
        /// after returning from the credits page.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (!NavigationHelper.ValidatesOnAppearing(Navigation, this))
                return;

            var count = await GiftsModel.FreeGiftsCount();
            // A null response or a non-integer Data falls back to total 0; Data "3" gives total 3.
            if (count != null && int.TryParse(count.Data, out var total))
            {
                _Content(_id, _item, total);
                return;
            }
            _Content(_id, _item);
        }

        #endregion
        #region Private

        private void _Content(long id, DataModels.AlbumListItem item, int total = 0)
        {
            var content = new ScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = _Form(id, item, total)
            };
            Content = Settings.IsDebugLogEnabled ? new Models.Views.DebugLogLayoutView(content, GetType()) : content;
        }

        private StackLayout _Form(long id, DataModels.AlbumListItem item, int total)
        {
            Reports.Assert(item != null, typeof(ItemPage), "_Form", "item == null");
            // A null item yields an empty layout instead of a form.
            if (item == null)
            {
                return new StackLayout();
            }

            var descriptionLabel = new Label
            {
                Style = StyleKit.ContentLabelStyleH2(),
                Text = Locale.Translation.T("Pasirinkai puikią dovaną!")
            };
            // Special albums always show their own price from item.Total; otherwise free gifts
            // take precedence, so total 2 shows two free gifts and total 0 shows the normal price.
            var globalPriceLabel = new Label
            {
                Style = StyleKit.ContentLabelStyle(),
                Text = item.AlbumType == AlbumType.Special ? string.Format(Locale.Translation.T("Ypatingos dovanos kaina - {0} kreditų"), item.Total) :
                    total > 0 ? string.Format(Locale.Translation.T("Turi nemokamų dovanų: {0}"), total) : string.Format(Locale.Translation.T("Dovanos kaina - {0} kreditų"), item.Total),
            };
            var coverImage = new Models.Views.AppImage
            {
                HeightRequest = 250,
                BackgroundColor = ColorPalette.Grey100.Background,
                Source = ImageSource.FromUri(new Uri(item.Photo.FixSchema()))
            };
            // Hidden when id's string form equals Auth.Id; the send call then gets an empty string
            // from its null Text.
            var editor = new Entry
            {
                Placeholder = Locale.Translation.T("Parašyk žinutę..."),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Style = StyleKit.ContentEntryStyle(),
                IsVisible = id.ToString() != Auth.Id
            };
            var submitButton = AppButton.Primary(Locale.Translation.T("Dovanoti"), async (sender, args) => {

                // Checked before the preloader, so an offline tap leaves the form in place.
                if (!Connectivity.IsConnected)
                {
                    await DisplayNoInternetAlert();
                    return;
                }
                PreloaderPage();

                var gift = await GiftsModel.SendGift(id, item.Id, editor.Text ?? "");
                string text;
                // The reply is sorted by substring: null or the first marker gives the retry
                // message, the next gives the VIP gift-filter explanation, the credits marker
                // opens a dialog, and anything else counts as success.
                if (gift == null)
                {
                    text = Locale.Translation.T("Įvyko klaida. Bandyk dar kartą.");
                }
                else if (gift.Data.Contains("Klaida!"))
                {
                    text = Locale.Translation.T("Įvyko klaida. Bandyk dar kartą.");
                }
                else if (gift.Data.Contains("nepageidauja gauti"))
                {
                    text = Locale.Translation.T("VIP nariai turi galimybę nustatyti, nuo kokius kriterijus atitinkančių klubo narių nori gauti dovanas. Deja, asmuo, kuriam nori parašyti žinutę, nepageidauja gauti dovanų nuo tavo lyties arba tavo amžiaus klubo narių.");
                }
                else if (gift.Data.Contains("nepakanka kredit"))
                {
                    // Accepting opens the credits purchase page and returns; declining rebuilds
                    // the form with the same total. Neither path flags reloads.
                    if (await Confirm(Locale.Translation.T("Tavo sąskaitoje yra nepakankamai kreditų."), Title, Locale.Translation.T("Pirkti kreditų"), Locale.Translation.T("Atšaukti")))
                    {
                        await Navigation.PushAsync(Payments.BasePage.CreateCreditsPage());
                        return;
                    }
                    _Content(id, item, total);
                    return;
                }
                else
                {
                    text = Locale.Translation.T("Dovana išsiųsta! Apie gautą dovaną klubo narys bus informuotas žinute.");
                }

                // Every outcome except the credits branch reaches here, so failed sends also flag
                // these pages and drop the caches below.
                PropertyStorage.SetShouldReloadPage(typeof(Messages.ProfilePage));
                PropertyStorage.SetShouldReloadPage(typeof(ChatsPage));
                PropertyStorage.SetShouldReloadPage(typeof(RequestsPage));

                PropertyStorage.SetShouldReloadPage(typeof(Account.MainPage));
                PropertyStorage.SetShouldReloadPage(typeof(Members.ProfilePage));
                PropertyStorage.SetShouldReloadPage(typeof(Members.ProfilePage));

                // The account profile entry is dropped by key alone, the member profile entry with
                // id as its extra key.
                await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.AccountProfile);
                await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.MemberProfile, id);

                await Notify(text, Title);
                await NavigationPopAsync();

            }, null, FontAttributes.None, "ButtonPrimary", GetType(), "Siųsti", 1000);
            return new StackLayout
            {
                Padding = new Thickness(20, 10),
                Spacing = 10,
                Children = { descriptionLabel, globalPriceLabel, coverImage, editor, submitButton }
            };
        }

        #endregion
    }
}
