/*
 * Builds a rounded navigation button from a NavigationListItem. A fixed icon column, a truncating
 * title and a badge sit in one grid row. Tapping it hands the item to the callback on the main
 * thread. The badge starts from the item's BadgeValue and is then kept current through a
 * BadgeStorage subscription keyed by the item's BadgeType.
 */
using System;
using Common.DataModels;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;

namespace Common.Models.Views
{
    public class FeaturedButtonViewModel : PancakeView
    {
        private const int PaddingValue = 3;
        
        public FeaturedButtonViewModel(NavigationListItem item, Action<NavigationListItem> callback)
        { 
            var topPanel = new Grid
            {
                Padding = new Thickness(PaddingValue, PaddingValue, 10, PaddingValue),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = 27 },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = GridLength.Auto },
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
                },
                Children =
                {
                    new AppImage
                    {
                        // The icon is added in the initializer without coordinates, so it lands in
                        // column 0, which is fixed at 27 wide, and is drawn at 22 by 22.
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        HorizontalOptions = LayoutOptions.Start,
                        WidthRequest = 22,
                        HeightRequest = 22,
                        Source = item.IconSource,
                    }
                }
            };
            
            // The title goes in the star column and takes the space left between the icon and the
            // badge, truncating at the tail when it does not fit.
            topPanel.Children.Add(new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 17,
                TextColor = PropertyStorage.IsDarkModeEnabled ? StyleKit.NavigationHeaderTextColor : StyleKit.NavigationTextColor,
                LineBreakMode = LineBreakMode.TailTruncation,
                Text = item.Title
            }, 1, 0);
            
            var badge = new BadgeView
            {
                Margin = new Thickness(5, 0, 0, 0)
            };
            
            // This sets the initial value, so the badge is correct before the storage reports any
            // change.
            badge.Update(item.BadgeValue);

            topPanel.Children.Add(badge, 2, 0);
            
            var recognizer = new TapGestureRecognizer
            {
                Command = SingleRunCommand.Create(() =>
                {
                    // The callback always runs on the main thread, whichever thread raised the tap
                    // command.
                    ExtendedMainThread.BeginInvokeOnMainThread(() =>
                    {
                        callback?.Invoke(item);
                    });
                })
            };

            // The recognizer is on the inner grid, so taps register across the grid's area rather
            // than being attached to the PancakeView itself.
            topPanel.GestureRecognizers.Add(recognizer);

            Padding = new Thickness(10, 5);
            BackgroundColor = StyleKit.NavigationHeaderBackgroundColor;
            CornerRadius = 5;
            Content = topPanel;
            
            // The storage holds the badge weakly, so the buttons of a rebuilt menu are not kept
            // alive and updated.
            BadgeStorage.Instance.SubscribeWhileAlive(badge, (view, badges) =>
            {
                // If the update does not contain this item's badge type, the badge keeps its
                // current value.
                if (!badges.TryGetValue(item.BadgeType, out var value)) return;
                
                view.Update(new BadgeValue(value));
            });
        }
    }
}
