/*
 * Lets the user buy VIP GOLD with native in-app purchases. ContentCallback refreshes the credits
 * and then builds the layout from the product dictionary. The layout holds store text or a share
 * promo, the gold products with a purchase button that shares their container, an optional pricing
 * promo, a link to the web page for non-external testers, the features, and store details for iOS
 * or Android.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.DataModels;
using Common.Helpers;
using Common.Models;
using Common.Models.Locale;
using Common.Models.Route;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Common.Pages.Payments
{
    internal class VipGoldPage : BasePage
    {
        public const string RouterRequestPath = "payments/vipgold";
        #region Constructor

        /// <summary>
        /// Uses the default translated title.
        /// </summary>
        public VipGoldPage(RouterNavigation nav = null)
        {
            _Constructor();
        }

        /// <summary>
        /// A null title falls back to the translated default in _Constructor.
        /// </summary>
        public VipGoldPage(string title = null)
        {
            _Constructor(title);
        }

        #endregion

        /// <summary>
        /// Returns false for every banner size.
        /// </summary>
        protected virtual bool IsAdsEnabled(AdBannerSizeType type)
        {
            return false;
        }
        protected override async Task ContentCallback(Dictionary<string, InAppBillProductItem> data, ContentCallbackType type = ContentCallbackType.Default)
        {
            await UpdateCredits();
            // Runs only after UpdateCredits has finished.
            _Layout(data);
        }
        #region Init

        /// <summary>
        /// Sets the title and reports the view for both constructors.
        /// </summary>
        private void _Constructor(string title = null)
        {
            // Set title
            Title = title ?? Translation.T("Tapk VIP GOLD nariu!");
            Helpers.Reports.Page(GetType(), TitleReports = "VIP GOLD mokėjimai (native)");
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
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(20, 10),
                Spacing = 20,
            };

            ContentPageHelper.UpdateForTablet(mainLayout);

            // The store text is shown only without VIP sharing; with sharing, VipSharePromo is
            // shown above the main layout instead.
            if (!PropertyStorage.IsVipShare)
            {
                AppendLayoutStoreText(mainLayout);
            }
            // Shared by GoldLayout and ButtonLayout so the purchase button works on the listed
            // gold products.
            var gold = new StackLayout();
            mainLayout.Children.Add(GoldLayout(gold, data));


            mainLayout.Children.Add(ButtonLayout(gold));

            // The promo text is added only when Pricing equals 1.
            if (PropertyStorage.Pricing == 1)
            {
                mainLayout.Children.Add(PromoText());
            }

            if (!IsExternalTester)
            {
                mainLayout.Children.Add(MoreLayout(() => Navigation.PushAsync(new VipGoldOtherPage())));
            }

            mainLayout.Children.Add(FeaturesLayout());

            // Empty 15-unit spacer before the platform details.
            mainLayout.Children.Add(new BoxView
            {
                HeightRequest = 15
            });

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

            // The outer stack holds the optional share promo above the main layout.
            var layout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 20
            };

            if (PropertyStorage.IsVipShare)
            {
                layout.Children.Add(VipSharePromo());
            }
            layout.Children.Add(mainLayout);
            LayoutContent(layout);
        }
    }
}
