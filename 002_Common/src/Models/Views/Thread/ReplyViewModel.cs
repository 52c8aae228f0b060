/*
 * Shows the "replying to" preview above the message composer. Reset empties the view. Callback
 * first resets, then builds a padded block that holds a header and the quoted message rendered by
 * MessageBoxView.Layout. The header's cancel button passes this view to the caller's callback, and
 * the caller decides whether to hide or reset it.
 */
using System;
using System.Linq;
using Common.DataModels;
using Common.Models.Locale;
using Xamarin.Forms;

namespace Common.Models.Views.Thread
{
    public class ReplyViewModel : StackLayout
    {
        public void Reset()
        {
            // Clear runs only when children exist, so calling Reset on an empty view does nothing.
            if (Children.Any())
            {
                Children.Clear();
            }
        }

        public void Callback(ThreadListItem item, Action<StackLayout> callback)
        {
            // Resetting first makes each call show only the newest quoted item.
            Reset();

            var quoteStackLayout = new StackLayout
            {
                Padding = 10,
                Background = StyleKit.SecondaryBackgroundColor
            };

            // The star column takes the reply icon and label and fills the leftover width. The
            // auto column fits the cancel button at the right edge.
            var headerStackLayout = new Grid
            {
                ColumnSpacing = 0,
                RowDefinitions = { new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) } },
                ColumnDefinitions = { new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) }, new ColumnDefinition() { Width = GridLength.Auto } },
                Children =
                {
                    {
                        new StackLayout
                        {
                            Spacing = 1,
                            VerticalOptions = LayoutOptions.Center,
                            Orientation = StackOrientation.Horizontal,
                            Children =
                            {
                                new AppImage
                                {
                                    // Icon choices follow dark mode when the view is built, so a
                                    // theme change needs another Callback call to update them.
                                    Source = PropertyStorage.IsDarkModeEnabled ? "ico_mail_reply_white.png" : "ico_mail_reply.png", HeightRequest = 10
                                },
                                new Label
                                {
                                    Text = Translation.T("Atsakinėju"), Style = StyleKit.ContentLabelStyleH5(),
                                    TextColor = PropertyStorage.IsDarkModeEnabled ? ColorPalette.White.Background : ColorPalette.Grey700.Background
                                }
                            }
                        }, 0, 0
                    },
                    
                    {
                        AppButton.Image(PropertyStorage.IsDarkModeEnabled ? "ico_cancel_white.png" : "ico_cancel.png", (sender, args) => callback?.Invoke(this), 20, 20), 1, 0
                    }
                }
            };

            // The view that MessageBoxView.Layout returns is restyled below with a transparent
            // background and zero padding, so it blends into the quote block's own background.
            var itemView = MessageBoxView.Layout(item, null,false, true, false);
            itemView.HorizontalOptions = LayoutOptions.StartAndExpand;
            itemView.BackgroundColor = Color.Transparent;
            itemView.Padding = new Thickness(0);

            quoteStackLayout.Children.Add(headerStackLayout);
            quoteStackLayout.Children.Add(itemView);

            Children.Add(quoteStackLayout);
        }
    }
}
