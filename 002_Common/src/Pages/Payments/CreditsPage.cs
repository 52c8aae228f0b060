/*
 * Lets the user buy credits with native in-app purchases. The base page loads a dictionary of
 * products and calls ContentCallback, which refreshes the credits and then builds the layout. The
 * layout shows the credit features, the current balance, a product list and a purchase button that
 * share one container, and a link to the web payment page except for external testers. A
 * first-purchase promo sits above everything when PropertyStorage.CreditsShare is positive.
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
using Common.Models.Views;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;

namespace Common.Pages.Payments
{
    internal class CreditsPage : BasePage
    {
        public const string RouterRequestPath = "payments/credits";

        public const string RouterRequestServicePath = "vip/credits";
        #region Constructor

        public CreditsPage(RouterNavigation nav = null)
        {
            _Constructor();
        }

        public CreditsPage()
        {
            _Constructor();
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
            // Awaited before _Layout, so the page is built only after the credit refresh finishes.
            await UpdateCredits();
            _Layout(data);
        }
        #region Init

        /// <summary>
        /// Shared by both constructors to set the title and report the view.
        /// </summary>
        private void _Constructor()
        {
            // Set title
            Title = Translation.T("Pirkti kreditų");
            Helpers.Reports.Page(GetType(), TitleReports = "Kreditai mokėjimai (native)");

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
                Padding = 20,
                Spacing = 15
            };

            // Adjusts the main stack for tablet screens before children are added.
            ContentPageHelper.UpdateForTablet(mainLayout);

            mainLayout.Children.Add(Features(
                new string[]
                {
                    Translation.T("versti pažinčių žaidimų korteles"),
                    Translation.T("dovanoti dovanas"),
                    Translation.T("atrakinti fotogalerijų albumus")
                },
                Translation.T("Už kreditus gali:")));
            mainLayout.Children.Add(BoxView(Text(Translation.T("Tavo kreditai"), PropertyStorage.Credits)));

            // The same stack goes to CreditsLayout and ButtonLayout, so the product list and the
            // purchase button work on one container.
            var credits = new StackLayout();

            mainLayout.Children.Add(CreditsLayout(credits, data));

            mainLayout.Children.Add(ButtonLayout(credits));
            if (!IsExternalTester)
            {
                // Opens the web payment page with this page's title.
                mainLayout.Children.Add(MoreLayout(() => Navigation.PushAsync(new CreditsOtherPage(Title))));
            }

            var layout = new StackLayout();

            // For example, a CreditsShare of 20 fills the promo text as "20%"; a value of zero or
            // less shows no promo.
            if (PropertyStorage.CreditsShare > 0)
            {
                layout.Children.Add(PromoView(Translation.T("Super pasiūlymas tik pirmam pirkimui!"), string.Format(Translation.T("Pirk kreditus ir gauk net {0}% daugiau kreditų!"), PropertyStorage.CreditsShare), "ico_gift_white.png"));
            }

            // Added after the promo so the promo appears above the main content.
            layout.Children.Add(mainLayout);
            LayoutContent(layout);
        }
    }
}
