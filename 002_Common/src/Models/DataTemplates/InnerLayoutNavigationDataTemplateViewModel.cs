/*
 * Builds one navigation menu row: an icon, a title and a badge in a grid, bound by name to the
 * IconSource, Title and BadgeValue properties of the row's binding context. A tap dispatches to
 * the main thread and passes the row's current NavigationListItem to the callback given at
 * construction. The row uses the navigation background color and a scaled fixed height.
 */
using Common.DataModels;
using Common.Helpers;
using Common.Models.Views;
using FFImageLoading.Forms;
using System;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace Common.Models.DataTemplates
{
    public class InnerLayoutNavigationDataTemplateViewModel : BaseDataTemplateViewModel
    {
        private const int PaddingValue = 3;

        public InnerLayoutNavigationDataTemplateViewModel(Action<NavigationListItem> itemClickedCallback) : base(StyleKit.NavigationBackgroundColor)
        {
            // Must be set before the grid is created, because the grid copies this height.
            HeightRequest = ScaleHelper.Scaled(34);

            var badgeView = new BadgeView();
            var iconView = new AppImage
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.Start,
                WidthRequest = 22,
                HeightRequest = 22
            };
            iconView.SetBinding(CachedImage.SourceProperty, "IconSource");

            var label = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 17,
                TextColor = StyleKit.NavigationTextColor,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            label.SetBinding(Label.TextProperty, "Title");

            // Columns are 5-unit gaps around a 27-unit icon column and a star column that takes
            // the remaining width for the label.
            var grid = new Grid
            {
                Padding = new Thickness(PaddingValue, PaddingValue, 10, PaddingValue),
                HeightRequest = HeightRequest,
                BackgroundColor = StyleKit.NavigationBackgroundColor,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions =
                {
                    new ColumnDefinition {Width = 5},
                    new ColumnDefinition {Width = 27},
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition {Width = 5}
                },
                RowDefinitions =
                {
                    new RowDefinition {Height = new GridLength(1, GridUnitType.Star)}
                }
            };

            grid.Children.Add(iconView, 1, 0);
            grid.Children.Add(label, 2, 0);
            // The badge shares the label's cell and is laid over it rather than getting a column
            // of its own.
            grid.Children.Add(badgeView, 2, 0);

            badgeView.SetBinding(BadgeView.ValueProperty, "BadgeValue");

            var tapGestureRecognizer = new TapGestureRecognizer
            {
                Command = SingleRunCommand.Create(() => ExtendedMainThread.BeginInvokeOnMainThread(() =>
                {
                    // grid.Parent is this row, so the item is read at tap time and follows the
                    // row's rebinding; a null callback or a different context type does nothing.
                    if (grid.Parent.BindingContext is NavigationListItem navigationListItem && itemClickedCallback != null)
                    {
                        itemClickedCallback(navigationListItem);
                    }
                }), 1000)
            };

            grid.GestureRecognizers.Add(tapGestureRecognizer);
            Children.Add(grid);
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null) => base.OnPropertyChanged(propertyName);
    }
}
