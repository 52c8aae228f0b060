/*
 * Shows a gift image, an offer message and one button that starts a trial subscription through
 * billing. On success, the handler re-reads VIP status from the account model. If the user is now
 * VIP, it drops the cached account profile and navigation entries, sets the default photo and
 * flags navigation for reload. After the billing call, the button reports the popup as closed to
 * the account model and closes it. The close hook makes that same report.
 */
using System;
using System.Threading.Tasks;
using Common.Models.Db;
using Common.Models.Payments;
using Common.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Common.Models.Views.Popup
{
    public class VipSilver3Popup : BasePopup
    {
        public VipSilver3Popup(INavigation navigation) : base(navigation)
        {
            var content = new StackLayout
            {
                BackgroundColor = StyleKit.ContentBackgroundColor,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            
            var gift = new AppImage
            {
                Source = "gift.png",
                HeightRequest = 150
            };

            var message = new Label
            {
                Text = Locale.Translation.T("Dovanojame 3 dienas VIP SILVER narystės!"),
                TextColor = StyleKit.DangerBackgroundColor,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = 23,
                Margin = new Thickness(0, 0, 0, 20)
            };

            var button = AppButton.Primary(Locale.Translation.T("Gauti nemokamą VIP"), async (sender, args) =>
            {
                // Passed to billing as the success callback. Because it is async void, billing
                // cannot await it, and its steps may finish after the popup has closed.
                async void OnSuccess()
                {
                    PropertyStorage.IsVip = await Service.AccountModel.IsVip();
                    // All follow-up work is skipped unless the fresh server check confirms VIP, so
                    // a success callback alone does not change cached data.
                    if (PropertyStorage.IsVip)
                    {
                        if (Settings.IsDbCacheEnabled)
                        {
                            // Dropping these two cache keys forces the profile and navigation to
                            // be fetched again, so they show the new membership instead of stale
                            // cached data. This step is skipped when the database cache is off.
                            await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.AccountProfile);
                            await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.Navigation);
                        }
                        await Service.AccountModel.SetDefaultPhoto();
                        Messaging.SetNavigationReload();
                    }
                }

                void OnStatusChange(PurchaseStatus status)
                {
                }

                var silver3TrialProductId = "com.example.app.vips1mtrial3";

                // Awaited before the close report and the close, so the popup stays open until
                // billing returns.
                await Billing.Subscription(silver3TrialProductId, OnSuccess, OnStatusChange);
                await Service.AccountModel.CloseVipSilverPopup();
                await CloseAsync(navigation);
            }, cornerRadius: CommonSettings.MaxCornerRadius);

            content.Children.Add(gift);
            content.Children.Add(message);
            content.Children.Add(button);

            var scrollView = new ScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = content
            };
            
            AddContent(scrollView);
        }

        /// <summary>
        /// Override of the base popup's close hook. It makes the same account-model call as the
        /// button path, so the popup is also reported as closed when it is dismissed without
        /// pressing the button.
        /// </summary>
        public override async Task BeforeCloseAsync()
        {
            await Service.AccountModel.CloseVipSilverPopup();
        }
    }
}
