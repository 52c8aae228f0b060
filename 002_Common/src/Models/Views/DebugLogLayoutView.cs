/*
 * Wraps a page's content in a two-row grid and adds a red debug bar below it that shows how many
 * log lines there are and opens the log page when tapped. Building the view also closes the debug
 * log's entry for the given page type.
 */
using System;
using Common.Pages;
using Xamarin.Forms;

namespace Common.Models.Views
{
    internal class DebugLogLayoutView : Grid
    {
        public DebugLogLayoutView(View content, Type type)
        {
            DebugLog.Instance.EndPage(type);
            
            RowSpacing = 0;
            
            // There is one full-width column. Row 0 is a star row that takes the page content, and
            // row 1 is an auto row sized to the debug bar.
            ColumnDefinitions.Add(new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)});
            RowDefinitions.Add(new RowDefinition {Height = new GridLength(1, GridUnitType.Star)});
            RowDefinitions.Add(new RowDefinition{Height = GridLength.Auto});
            
            var lines = DebugLog.Instance.Read(false);
            
            var log = new StackLayout
            {
                Padding = new Thickness(10, 5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = ColorPalette.Red500.Background,
                Children =
                {
                    new Label
                    {
                        // The count is read once, at construction, and is not refreshed. A null
                        // result from Read shows as "DEBUG (0)".
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalTextAlignment = TextAlignment.Center,
                        TextColor = ColorPalette.Red500.Text,
                        Text = $"DEBUG ({lines?.Count ?? 0})"
                    }
                },
                GestureRecognizers =
                {
                    new TapGestureRecognizer
                    {
                        Command = SingleRunCommand.Create(async () =>
                        {
                            // The page is pushed through this grid's own Navigation, so it only
                            // works once the view is part of a page that has navigation.
                            await Navigation.PushModalAsync(new DebugLogPage());
                        })
                    }
                }
            };
            
            Children.Add(content, 0, 0);
            Children.Add(log, 0, 1);
        }
    }
}
