using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.DataModels;
using Common.Extensions;
using Common.Helpers;
using Common.Models;
using Common.Models.DataTemplates;
using Common.Models.Db;
using Common.Models.Locale;
using Common.Models.Route;
using Common.Models.Service;
using Common.Models.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Connectivity = Common.Helpers.Connectivity;

namespace Common.Pages
{
    /// <summary>
    /// The Menu tab: the server's menu sections as a grouped list, with the member header above
    /// and the settings footer below. An item opens its dr:// link as an app page, or its web
    /// address in a WebPage.
    /// </summary>
    public class MenuPage : GenericJsonContentPage<NavigationItem>
    {
        public const string RouterRequestPath = "navigation/index";

        public MenuPage() : base(new RouteRequest(RouterRequestPath, null,
            new RouteRequestCache(RouterRequestCacheKey.Navigation, RouteRequestCache.CacheValidity)))
        {
            Reports.Page(GetType(), TitleReports = "Meniu");
            Title = Translation.T("Meniu");

            // Pages that change what the menu shows send a navigation reload; a menu that has not
            // loaded yet loads fresh when it is first shown.
            Messaging.NavigationReload(obj =>
            {
                if (!IsPageLoaded) return;

                ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                {
                    await Update(true);
                });
            });

            Messaging.NavigationBadgeReload(obj =>
            {
                ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                {
                    await InstallationModel.UpdateBadges(true);
                });
            });

            BadgeStorage.Instance.BadgeUpdated += badges =>
            {
                ExtendedMainThread.BeginInvokeOnMainThread(_UpdateBadges);
            };
        }

        protected override async Task ContentCallback(NavigationItem data, ContentCallbackType type = ContentCallbackType.Default)
        {
            if (data == null)
            {
                return;
            }

            if (!await IsContentCallbackValid(data.User))
            {
                return;
            }

            PopupManager.UpdateState(data.User);
            _Content(data, type);
        }

        private void _Content(NavigationItem data, ContentCallbackType type)
        {
            BackgroundColor = StyleKit.NavigationBackgroundColor;

            // Sections keep the server's order; each key is the section title.
            var groups = data.Navigation?
                .Select(x => new GroupedNavigationListItem(x.Key, x.Value ?? new List<NavigationListItem>()))
                .ToList() ?? new List<GroupedNavigationListItem>();

            _UpdateBadges();

            var list = new CollectionView
            {
                IsGrouped = true,
                SelectionMode = SelectionMode.None,
                BackgroundColor = StyleKit.NavigationBackgroundColor,
                ItemsSource = groups,
                GroupHeaderTemplate = new DataTemplate(() => new InnerLayoutNavigationHeaderDataTemplateViewModel()),
                ItemTemplate = new DataTemplate(() => new InnerLayoutNavigationDataTemplateViewModel(item =>
                {
                    ExtendedMainThread.BeginInvokeOnMainThread(async () => await _OpenItem(item));
                })),
                Header = new InnerLayoutNavigationHeaderView(data,
                    () => ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                    {
                        await Navigation.PushAsync(new Account.MainPage(data.User));
                    }),
                    () => ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                    {
                        await UploadProfilePicture();
                    }),
                    () => ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                    {
                        await Navigation.PushAsync(new Account.ChooseDetailsPage());
                    }),
                    title => ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                    {
                        await Navigation.PushAsync(Payments.BasePage.CreateVipPage(title: title));
                    }),
                    () => ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                    {
                        await Navigation.PushAsync(new Account.VipSettingsPage());
                    }),
                    item => ExtendedMainThread.BeginInvokeOnMainThread(async () => await _OpenItem(item))),
                Footer = new InnerLayoutNavigationFooterView(data,
                    item => ExtendedMainThread.BeginInvokeOnMainThread(async () => await _VipSettingChanged(item)),
                    () => ExtendedMainThread.BeginInvokeOnMainThread(async () => await _LocaleChanged()),
                    () => ExtendedMainThread.BeginInvokeOnMainThread(async () => await _UpdateApp()))
            };

            var notifyView = new NotifyLayoutView(this, list, null, null, type);

            if (Settings.IsDebugLogEnabled)
            {
                Content = new DebugLogLayoutView(notifyView, GetType());
                return;
            }

            Content = notifyView;
        }

        /// <summary>
        /// Copies the stored badge of each item's type onto the item; its BadgeValue notifies the
        /// bound badge view.
        /// </summary>
        private void _UpdateBadges()
        {
            var navigation = Data()?.Navigation;
            if (navigation == null)
            {
                return;
            }

            foreach (var item in navigation.Values.Where(x => x != null).SelectMany(x => x))
            {
                if (item.BadgeType == BadgeType.None)
                {
                    continue;
                }

                item.BadgeValue = new BadgeValue(BadgeStorage.Instance.Value(item.BadgeType));
            }
        }

        /// <summary>
        /// A known dr:// link opens its page (a main tab is switched to), the full-version link
        /// opens the site in the browser, and anything else opens the item's web address, signed
        /// in, in a WebPage. A relative address is taken on Settings.Host.
        /// </summary>
        private async Task _OpenItem(NavigationListItem item)
        {
            if (item == null)
            {
                return;
            }

            Reports.Click(GetType(), item.Title);

            var intent = new RouterNavigation(item.UrlApp);
            if (intent.Exists())
            {
                await Navigation.OpenPage(intent.Page());
                return;
            }

            if (intent.External())
            {
                var link = Router.Authorized(Auth.Ident, Router.Url(new RouteRequest(intent)), true);
                try
                {
                    await Browser.OpenAsync(link, BrowserLaunchMode.External);
                }
                catch (Exception)
                {
                }

                return;
            }

            if (string.IsNullOrEmpty(item.Url))
            {
                return;
            }

            var url = item.Url.StartsWith("/", StringComparison.Ordinal) ? Settings.Host + item.Url : item.Url;
            await Navigation.PushAsync(new WebPage(Router.Authorized(Auth.Ident, url, true), item.Title));
        }

        /// <summary>
        /// The footer has already flipped the item. A member who is not VIP is sent to the VIP
        /// page instead, and the menu reloads on return so the switch shows the stored state.
        /// </summary>
        private async Task _VipSettingChanged(GenericContainer<VipSettingsItem> item)
        {
            if (item?.Data == null)
            {
                return;
            }

            if (!Connectivity.IsConnected)
            {
                await DisplayNoInternetAlert();
                return;
            }

            if (!PropertyStorage.IsVip)
            {
                PropertyStorage.SetShouldReloadPage(typeof(MenuPage));
                await Navigation.PushAsync(Payments.BasePage.CreateVipPage());
                return;
            }

            var result = await AccountModel.SetVipSetting(item.Data.Action, item.Data.Enabled);
            await Notify(result, item.Data.Text);

            if (Settings.IsDbCacheEnabled)
            {
                await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.Navigation);
            }
        }

        /// <summary>
        /// The language is already switched; the main page is rebuilt on the menu tab so every
        /// text is created again in the new language.
        /// </summary>
        private async Task _LocaleChanged()
        {
            if (Settings.IsDbCacheEnabled)
            {
                await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.Navigation);
            }

            await App.Instance.DisplayMainPage(typeof(MenuPage));
        }

        private async Task _UpdateApp()
        {
            if (!Connectivity.IsConnected)
            {
                await DisplayNoInternetAlert();
                return;
            }

            // With no store address configured the button does nothing.
            if (string.IsNullOrEmpty(Settings.MarketPlaceUrl))
            {
                return;
            }

            try
            {
                await Browser.OpenAsync(new Uri(Settings.MarketPlaceUrl), BrowserLaunchMode.External);
            }
            catch (Exception)
            {
            }
        }
    }
}
