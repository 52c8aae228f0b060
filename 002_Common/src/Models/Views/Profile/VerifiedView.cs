/*
 * Draws a small, half-transparent white rounded pill with a verify icon in an auto-width column
 * and the translated caption filling the rest. MyPhotosView places it among the badges of
 * photo-verified members.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Button = Xamarin.Forms.Button;
using Color = Xamarin.Forms.Color;
using Common.Models.Locale;

namespace Common.Models.Views.Profile
{
    public class VerifiedView : Frame
    {
        public VerifiedView()
        {
            Grid content = new Grid
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                ColumnDefinitions =
                {
                    new ColumnDefinition
                    {
                        Width = GridLength.Auto
                    },
                    new ColumnDefinition
                    {
                        Width = new GridLength(1, GridUnitType.Star),
                    }
                },
                RowDefinitions = { new RowDefinition { Height = GridLength.Auto } }
            };

            // The icon is fixed at 17 by 17 so the pill keeps a steady height.
            AppImage badge = new AppImage
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Source = "ico_verify.png",
                WidthRequest = 17,
                HeightRequest = 17,
            };

            Label text = new Label
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Text = Translation.T("Patvirtinta"),
                TextColor = Color.Black,
                FontSize = 13
            };

            content.Children.Add(badge, 0, 0);
            content.Children.Add(text, 1, 0);

            HasShadow = false;
            CornerRadius = 10;
            VerticalOptions = LayoutOptions.Start;
            // On iOS the pill has 2 more points of padding at the top than at the bottom and is 18
            // high; other platforms use even 3-point vertical padding and a height of 20.
            Padding = Device.RuntimePlatform.Equals(Device.iOS) ? new Thickness(10, 5, 10, 3) : new Thickness(10, 3);
            HeightRequest = Device.RuntimePlatform.Equals(Device.iOS) ? 18 : 20;
            // White at 50% alpha, so the photo behind shows through.
            BackgroundColor = new Color(1, 1, 1, 0.5);
            Content = content;
        }
    }
}
