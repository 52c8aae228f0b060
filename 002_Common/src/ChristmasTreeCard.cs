/*
 * Builds a rounded card prompting the user to decorate a Christmas tree: a toy image beside a
 * column with a translated message and a green button-like frame. The isMine flag picks the
 * message and the outer margins, and tapping anywhere in the row runs the callback.
 */
using System;
using Common.Models;
using Common.Models.Locale;
using Common.Models.Views;
using Xamarin.Forms;

namespace Common
{
    public class ChristmasTreeCard : Frame
    {
        public ChristmasTreeCard(bool isMine, Action callback)
        {
            var content = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = 0,
                Spacing = 0,
            };

            content.Children.Add(new AppImage
            {
                WidthRequest = 70,
                HeightRequest = 70,
                Source = "christmas_toy.png",
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Start,
            });
            content.Children.Add(new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = 0,
                Spacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    new Label
                    {
                        // isMine selects which of two translated prompts appears above the button.
                        Text = isMine
                            ? Translation.T("Nepamiršk papuošti Kalėdų eglutės!")
                            : Translation.T("Papuošk šio nario Kalėdų eglutę!"),
                        Style = StyleKit.ContentLabelStyle(),
                        Margin = new Thickness(0, 0, 0, 20),
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                    },
                    new Frame
                    {
                        HasShadow = false,
                        IsClippedToBounds = true,
                        CornerRadius = 6,
                        Padding = new Thickness(10, 8),
                        BackgroundColor = Color.FromRgb(68,157,68),
                        HorizontalOptions = LayoutOptions.EndAndExpand,
                        Content = new Label
                        {
                            Text = Translation.T("Puošti"),
                            TextColor = StyleKit.DangerTextColor,
                            FontSize = 13,
                        },
                    }
                }
            });

            // The tap is attached to the inner row rather than the frame; SingleRunCommand wraps
            // the call and a null callback is ignored.
            content.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = SingleRunCommand.Create(() => callback?.Invoke()),
            });

            BorderColor = Color.Transparent;
            // Dark mode is read once here, so the card keeps this colour if the mode changes
            // later.
            BackgroundColor = PropertyStorage.IsDarkModeEnabled ? StyleKit.NavigationHeaderBackgroundColor : StyleKit.NavigationBackgroundColor;
            HasShadow = false;
            IsClippedToBounds = true;
            CornerRadius = 10;
            Padding = new Thickness(15, 15);
            // The user's own card has no side margins and extra bottom space; other cards are
            // inset 20 on each side.
            Margin = isMine ? new Thickness(0, 10, 0, 20) : new Thickness(20, 10, 20, 10);
            Content = content;
        }
    }
}
