/*
 * Lets the user buy VIP with native in-app purchases, with both gold and silver product lists.
 * ContentCallback refreshes the credits, loads owned products on Huawei devices, builds the
 * layout, and then flags VipSettingsPage to reload. The layout follows VipGoldPage, adding a
 * silver product list and a members section after the features. External testers also get a
 * toolbar button that opens the credits page.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.DataModels;
using Common.Helpers;
using Common.Models;
using Common.Models.Locale;
using Common.Models.Route;
using Common.Models.Service;
using Common.Pages.Account;
using Common.Services;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace Common.Pages.Payments
{
    public class VipPage : BasePage
    {
        public const string RouterRequestPath = "payments/vip";
        #region Constructor

        public VipPage()
        {
            _Constructor();
        }

        public VipPage(RouterNavigation nav = null)
        {
            _Constructor();
        }

        public VipPage(string title = null)
        {
            _Constructor(title);
        }

        #endregion

        protected virtual bool IsAdsEnabled(AdBannerSizeType type)
        {
            return false;
        }
        /// <summary>
        /// On the Huawei sub-platform, OwnedProducts is filled before _Layout runs. VipSettingsPage
        /// is flagged for reload after each content load.
        /// </summary>
        protected override async Task ContentCallback(Dictionary<string, InAppBillProductItem> data, ContentCallbackType type = ContentCallbackType.Default)
        {
            await UpdateCredits();
            if (Settings.IsHuaweiRuntimeSubPlatform)
            {
                OwnedProducts = await DependencyService.Get<IHuaweiInAppBilling>().GetOwnedProducts();
            }
            _Layout(data);

            PropertyStorage.SetShouldReloadPage(typeof(VipSettingsPage));
        }
        #region Init

        /// <summary>
        /// Sets the title, falling back to a translated default, reports the view and, for external
        /// testers only, replaces the toolbar with a credits button.
        /// </summary>
        private void _Constructor(string title = null)
        {
            // Set title
            Title = title ?? Translation.T("Tapk VIP nariu!");
            Helpers.Reports.Page(GetType(), TitleReports = "VIP mokėjimai (native)");

            if (IsExternalTester)
            {
                // The toolbar is cleared first so that only the credits button remains.
                ToolbarItems.Clear();
                ToolbarItems.Add(
                    new ToolbarItem(Translation.T("Kreditai"), null, () =>
                    {
                        Helpers.Reports.Click(GetType(), "Kreditai");
                        // Pushed on the main thread; CreateCreditsPage receives true.
                        ExtendedMainThread.BeginInvokeOnMainThread(() => { Navigation.PushAsync(BasePage.CreateCreditsPage(true)); });
                    })
                );
            }
        }

        #endregion

        private void _Layout(Dictionary<string, InAppBillProductItem> data)
        {
            // A null product dictionary leaves the current content unchanged.
            if (data == null)
            {
                return;
            }

            var mainLayout = new StackLayout
            {
                Spacing = 15,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(20, 10)
            };

            ContentPageHelper.UpdateForTablet(mainLayout);

            // The store text is shown only without VIP sharing; with sharing, VipSharePromo is
            // shown above the main layout instead.
            if (!PropertyStorage.IsVipShare)
            {
                AppendLayoutStoreText(mainLayout);
            }

            // GoldLayout, SilverLayout and ButtonLayout all use this one stack, so the single
            // purchase button covers both product lists.
            var gold = new StackLayout();
            mainLayout.Children.Add(GoldLayout(gold, data));
            mainLayout.Children.Add(SilverLayout(gold, data));

            mainLayout.Children.Add(ButtonLayout(gold));

            // The promo text is added only when Pricing equals 1.
            if (PropertyStorage.Pricing == 1)
            {
                mainLayout.Children.Add(PromoText());
            }

            if (!IsExternalTester)
            {
                // Opens the VIP web payment page with its default title.
                mainLayout.Children.Add(MoreLayout(() => Navigation.PushAsync(new VipOtherPage())));
            }

            mainLayout.Children.Add(FeaturesLayout());
            // The members section appears after the features list.
            mainLayout.Children.Add(MembersLayout());

            // Adds store details for iOS or Android; other platforms get none.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    {
                        mainLayout.Children.Add(AppleDetails());
                        break;
                    }
                case Device.Android:
                    {
                        mainLayout.Children.Add(GoogleDetails());
                        break;
                    }
            }

            var layout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 20
            };

            // With VIP sharing, the share promo is placed above the main layout.
            if (PropertyStorage.IsVipShare)
            {
                layout.Children.Add(VipSharePromo());
            }
            layout.Children.Add(mainLayout);
            LayoutContent(layout);
        }
    }
}
