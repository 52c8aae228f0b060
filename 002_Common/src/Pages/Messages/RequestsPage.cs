/*
 * Shows message requests as a grid loaded from "messages/indexv2" with type "Requests" and 20 per
 * page, cached under MessageAll with the long validity. Updatable always returns false. A footer
 * of two alerts is hidden on every reload, should-reload or pull-to-refresh. It becomes visible
 * either when the user scrolls a non-empty list that is not refreshing, or shortly after every
 * item's photo has reported loading. Each item can delete itself and refresh the message badges.
 * After each paginator callback, an already loaded QuickiePage in a MainPage parent is updated.
 */
using Common.DataModels;
using Common.Helpers;
using Common.Models;
using Common.Models.DataTemplates;
using Common.Models.Db;
using Common.Models.Locale;
using Common.Models.Route;
using Common.Models.Service;
using Common.Models.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace Common.Pages.Messages
{
    public class RequestsPage : BasePage
    {
        public const string RouterRequestPath = "messages/indexv2";
        /// <summary>
        /// Name of the route parameter that holds the thread list type.
        /// </summary>
        const string KeyType = "type";

        /// <summary>
        /// Footer alerts added in UpdateCustomCollectionListViewFooter; they stay hidden until
        /// scrolling or photo loading reveals them.
        /// </summary>
        readonly StackLayout _alerts;

        /// <summary>
        /// Counts photo-loaded callbacks since the last reset and is compared with List.Count to
        /// tell when every item's photo is in.
        /// </summary>
        int _loadedPhotos = 0;

        public RequestsPage() : base(new RouteRequest(
            RouterRequestPath,
            new RouteParams()
                .Set(KeyType, "Requests")
                .Set("perpage", 20.ToString()),
            new RouteRequestCache(RouterRequestCacheKey.MessageAll,
                RouteRequestCache.LongCacheValidity),
            null, false),
            Models.Locale.Translation.T("Užklausos"))
        {
            #region _alerts 

            _alerts = new StackLayout()
            {
                Children =
                {
                    new AlertView(Models.Locale.Translation.T("\"Užklausose\" rasi naujų, su tavimi susipažinti norinčių, narių žinutes. Jei nariui atrašysi, žinutės persikels į \"Susirašinėjimai\"."),
                        null, null, StyleKit.ButtonDefaultLighterBackgroundColor, StyleKit.ButtonDefaultLighterTextColor)
                    {
                        Margin = new Thickness(10, 30, 10, 0)
                    },
                    new Alert2View(
                        Models.PropertyStorage.Sex == 1 ? Models.Locale.Translation.T("Įjunk filtrą ir pasirink, nuo ko nori gauti žinutes. Galimi pasirinkimai: nario lytis ir amžius, tik su nuotrauka, nevedę ir nariai, kurių nedomina trumpalaikiai santykiai.") : Models.Locale.Translation.T("Įjunk filtrą ir pasirink, nuo ko nori gauti žinutes. Galimi pasirinkimai: nario lytis ir amžius, tik su nuotrauka."),
                        Models.Locale.Translation.T("Filtras"), async (sender, args) => {
                            // VIP members go to the VIP settings page; everyone else goes to
                            // Payments.VipPage.
                            if (PropertyStorage.IsVip)
                            {
                                await Navigation.PushAsync(new Common.Pages.Account.VipSettingsPage());
                            }
                            else
                            {
                                await Navigation.PushAsync(new Payments.VipPage());
                            }
                        }, StyleKit.ButtonDefaultLighterBackgroundColor, StyleKit.ButtonDefaultLighterTextColor, StyleKit.ButtonDefaultBackgroundColor, StyleKit.ButtonDefaultTextColor)
                    {
                        Margin = new Thickness(10, 10, 10, 60)
                    }
                }
            };
            // Starts hidden; OnScrolled and OnPhotoLoaded are the two paths that reveal it.
            _alerts.IsVisible = false;

            #endregion

            IsEndOfListMessageEnabled = false;
        }

        protected override Task<bool> Updatable()
        {
            return Task.FromResult(false);
        }

        /// <summary>
        /// Each reset path (this one, BeforeReload and OnPulledToRefresh) hides the alerts and
        /// zeroes the photo counter before calling base, so counting restarts with the new items.
        /// </summary>
        protected override void BeforeShouldReload()
        {
            _alerts.IsVisible = false;
            _loadedPhotos = 0;
            base.BeforeShouldReload();
        }

        protected override void BeforeReload(bool visible = false)
        {
            _alerts.IsVisible = false;
            _loadedPhotos = 0;
            base.BeforeReload(visible);
        }

        protected override CollectionView CustomCollectionView(CollectionView layout)
        {
            // ScreenCellSize() serves as the grid span here and is also handed to each item
            // template.
            layout.ItemsLayout = new GridItemsLayout(ScreenCellSize(), ItemsLayoutOrientation.Vertical);
            return base.CustomCollectionView(layout);
        }

        protected override StackLayout UpdateCustomCollectionListViewFooter(StackLayout layout)
        {
            layout.Children.Add(_alerts);
            return base.UpdateCustomCollectionListViewFooter(layout);
        }

        protected override void OnPulledToRefresh(RefreshView view)
        {
            _alerts.IsVisible = false;
            _loadedPhotos = 0;
            base.OnPulledToRefresh(view);
        }

        protected override void OnScrolled()
        {
            // Reveals the alerts only when the list has items and no refresh is running, so a
            // pull-to-refresh cannot show them over an empty list.
            if (!_alerts.IsVisible && !this.RefreshView.IsRefreshing &&
                this.List.Any())
            {
                _alerts.IsVisible = true;
            }
            base.OnScrolled();
        }

        void OnPhotoLoaded()
        {
            _loadedPhotos++;
            // Uses equality, so callbacks beyond List.Count do nothing more; with 20 items, the
            // 20th callback schedules the reveal and the 21st does not.
            if (_loadedPhotos == List.Count)
            {
                ExtendedMainThread.BeginInvokeOnMainThread(async () => {
                    // Waits 300 ms, or 1000 ms on iOS, before showing the alerts.
                    int x = 300;
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        x = 1000;
                    }
                    await Task.Delay(x);
                    _alerts.IsVisible = true;
                });
            }
        }

        protected override DataTemplate DataTemplate(CollectionView view)
        {
            return new DataTemplate(() =>
            {
                // The first callback deletes this item and refreshes the message badges; the
                // second feeds OnPhotoLoaded.
                return new ThreadRequestListItemDataTemplateViewModel(App.ScreenSize, ScreenCellSize(), (item) =>
                {
                    ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                    {
                        ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                        {
                            // Marking the item selected first is what makes DeleteSelectedItems
                            // pick up this item.
                            item.IsSelected = true;
                            await DeleteSelectedItems();
                            await InstallationModel.UpdateBadges(true, BadgeScope.Messages);
                        });
                    });
                }, () => {
                    OnPhotoLoaded();
                });
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The page view is reported only when NavigationHelper validates the page;
            // base.OnAppearing runs either way.
            if (! NavigationHelper.ValidatesOnAppearing(this.Navigation, this))
            {
                return;
            }
            Reports.Page(this.GetType(), TitleReports = "Žinutės - užklausos");
        }

        protected override void PaginatorCallback(ThreadListPaginator data, ContentCallbackType type = ContentCallbackType.Default)
        {
            base.PaginatorCallback(data, type);

            // When the page is hosted in a MainPage, that parent's QuickiePage is updated on the
            // main thread after each paginator callback if it is already loaded; other parents and
            // an unloaded QuickiePage are left alone.
            Element parent = this.Parent;
            MainPage messages = parent as MainPage;
            if (messages != null)
            {
                if (messages.QuickiePage != null &&
                    messages.QuickiePage.IsPageLoaded)
                {
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                    {
                        await messages.QuickiePage.Update(true);
                    });
                }
            }
        }
    }
}
