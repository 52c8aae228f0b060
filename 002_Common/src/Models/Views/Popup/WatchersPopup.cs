/*
 * Shows a teaser telling the user how many people viewed their profile, with an image and wording
 * picked from the stored sex, age and city id. The button records a popup impression with true,
 * closes the popup and opens the stats main page. The close hook records an impression with false.
 */
using System;
using System.Threading.Tasks;
using Common.Extensions;
using Common.Services;
using Xamarin.Forms;
using Page = Common.Pages.Stats.MainPage;

namespace Common.Models.Views.Popup
{
    /// <summary>
    /// Carries the viewer count into the popup. Only WatchersCount is read, and it is inserted into
    /// the message unchanged.
    /// </summary>
    public class ShowWatchersPopupArgs
    {
        public int WatchersCount { get; set; }
    }
    
    public class WatchersPopup : BasePopup
    {
        public WatchersPopup(INavigation navigation, ShowWatchersPopupArgs args) : base(navigation)
        {
            var content = new StackLayout
            {
                BackgroundColor = StyleKit.ContentBackgroundColor,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            
            // For example, Sex 1 with Age 45 gives "watchers_for_women40.png", and Sex 2 with Age
            // 30 gives "watchers_for_men.png". Any Sex value other than 1 picks the men image, and
            // the age suffix starts at 40 inclusive.
            var imageName = "watchers_for_" + (PropertyStorage.Sex == 1 ? "women" : "men") + (PropertyStorage.Age >= 40 ? "40" : string.Empty) + ".png";

            var img = new AppImage
            {
                Source = imageName,
                HeightRequest = 100
            };

            // CityId values 51 through 73 inclusive pick the second location word. Every value
            // below 51 or above 73 picks the first. For example, 51 and 73 pick the second word,
            // and 50 and 74 pick the first.
            var location = PropertyStorage.CityId < 51 || PropertyStorage.CityId > 73
                ? Locale.Translation.T("miesto")
                : Locale.Translation.T("šalies");
            
            // Sex 1 selects one sentence and every other value selects the other. Both take the
            // count as {0} and the location word as {1}.
            var text = PropertyStorage.Sex == 1
                ? string.Format(Locale.Translation.T("Ar žinai, kad tavo anketą peržiūrėjo {0} paslaptingi vaikinai iš tavo {1}."), args.WatchersCount, location)
                : string.Format(Locale.Translation.T("Ar žinai, kad tavo anketą peržiūrėjo {0} paslaptingos merginos iš tavo {1}."), args.WatchersCount, location);

            var label = new Label
            {
                Style = StyleKit.ContentLabelStyle(),
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = 23,
                Margin = new Thickness(0, 5, 0, 10),
                Text = text
            };

            // The handler parameter is named args2 so it does not hide the constructor's args,
            // which the label text has already read.
            var button = AppButton.Primary(Locale.Translation.T("Sužinok, kas tave peržiūrėjo!"), async (sender, args2) =>
            {
                // Records the impression with true before closing, and the page opens only after
                // the popup has closed.
                await Service.WatchersModel.UpdatePopupImpressionTime(true);
                await CloseAsync(navigation);
                await navigation.OpenPage(typeof(Page));
            }, cornerRadius: CommonSettings.MaxCornerRadius);

            content.Children.Add(img);
            content.Children.Add(label);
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
        /// The close hook records the impression with false, the opposite of the value the button
        /// path sends.
        /// </summary>
        public override async Task BeforeCloseAsync()
        {
            await Service.WatchersModel.UpdatePopupImpressionTime(false);
        }
    }
}
