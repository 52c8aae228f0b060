/*
 * Builds custom navigation-bar title views and narrows layouts on wide screens.
 * UpdateNavigationPage puts an optional round icon, a bold title and an optional grey subtitle
 * into a horizontal StackLayout. It installs that layout with NavigationPage.SetTitleView and
 * keeps the title label in step with later changes to the page's Title property. The member
 * overload takes the title, status text and profile image from a GenericContainer<MemberItem> and
 * passes them to the general overload.
 */
using Common.DataModels;
using Common.Models;
using Common.Models.Views;
using Xamarin.Forms;
using System;

namespace Common.Helpers
{
    public static class ContentPageHelper
    {
        public const int IconSize = 200;
        private const string Icon = "icon_transparent.png";
     
        public static void UpdateForTablet(this StackLayout layout)
        {
            // Any main page wider than 500 units counts as a tablet, and the layout is then
            // centred and limited to 500 units. For example, a 768-wide page gets a centred
            // 500-wide layout, while a 400-wide one is left as is.
            var isTablet = Application.Current.MainPage.Width > 500;
            if (!isTablet)
                return;

            layout.HorizontalOptions = LayoutOptions.Center;
            layout.WidthRequest = 500;
        }
        
        public static void UpdateNavigationPage(this Page page, GenericContainer<MemberItem> item)
        {
            if (item?.Data == null)
                return;
            
            // The icon comes from Media.Profile for the member's photo and sex at IconSize by
            // IconSize. Nothing changes when the container or its Data is null.
            var sizes = Media.Profile(item.Data.Photo, item.Data.Sex, IconSize, IconSize);
            page.UpdateNavigationPage(item.Data.Title, item.Data.StatusText, sizes);
        }
        public static void UpdateNavigationPage(this Page page, string title = null, string subTitle = null, string icon = Icon, Action callback = null)
        {
            // The icon is 30 units square on iOS and 40 elsewhere. The 20-unit left margin applies
            // only to iOS pages that show a back button.
            var size = Device.RuntimePlatform == Device.iOS ? 30 : 40;
            var margin = Device.RuntimePlatform == Device.iOS && NavigationPage.GetHasBackButton(page) ? 
                new Thickness(20,0,0,0) : (Thickness)0;
            
            var layout = new StackLayout
            {
                Spacing = 10,
                Margin = margin,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Horizontal
            };
            
            var titleLabel = new Label
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontAttributes = FontAttributes.Bold,
                Style = StyleKit.ContentLabelStyle(),
                Text = title
            };

            var subTitleLabel = new Label
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Style = StyleKit.ContentLabelStyleH6(),
                TextColor = Color.Gray,
                Text = subTitle
            };

            var image = new CircleImage
            {
                WidthRequest = size,
                HeightRequest = size,
                LoadingPlaceholder = PropertyStorage.IsDarkModeEnabled ? 
                    "ico_bg_grey_darker.png" : "ico_bg_grey.png"
            };

            // When Title changes later, the label is updated on the main thread and falls back to
            // the original title if the new value is not a string. The icon stays hidden while the
            // title is empty.
            page.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName != Page.TitleProperty.PropertyName)
                    return;

                ExtendedMainThread.BeginInvokeOnMainThread(() =>
                {
                    var newTitle = page.GetValue(Page.TitleProperty) as string ?? title;
                    titleLabel.Text = newTitle;

                    image.IsVisible = !string.IsNullOrEmpty(newTitle);
                }, nameof(UpdateNavigationPage));
            };
            
            if (!string.IsNullOrEmpty(icon))
            {
                image.Source = icon;
                image.IsVisible = !string.IsNullOrEmpty(title);
                layout.Children.Add(image);
            }

            // With a subtitle, the two labels are stacked with no spacing between them; without
            // one, the title label sits directly beside the icon.
            if (!string.IsNullOrEmpty(subTitle))
            {
                layout.Children.Add(new StackLayout
                {
                    Spacing = 0,
                    Children =
                    {
                        titleLabel,
                        subTitleLabel
                    }
                });
            }
            else
            {
                layout.Children.Add(titleLabel);
            }

            // A tap anywhere on the title view runs the callback through SingleRunCommand.Create.
            if (callback != null)
            {
                var gesture = new TapGestureRecognizer
                {
                    Command = SingleRunCommand.Create(callback)
                };

                layout.GestureRecognizers.Add(gesture);
            }

            NavigationPage.SetBackButtonTitle(page, "");
            NavigationPage.SetTitleView(page, layout);
        }
    }
}
