/*
 * Builds a horizontally scrolling strip of gift tiles, each an image with a title, followed by one
 * closing tile for giving a gift. _Content walks the list, and _Item builds the closing tile.
 * Every tile uses the same requested size and loading placeholder. Tapping a gift image passes
 * that gift to itemCallback, while tapping the closing tile calls callback.
 */
using System;
using System.Collections.Generic;
using Common.DataModels;
using Common.Helpers;
using Common.Models.Locale;
using Xamarin.Forms;

namespace Common.Models.Views
{
    public class MemberGiftsView : ScrollView
    {
        public MemberGiftsView(IEnumerable<MemberGiftsItem> list, Size size, Action<MemberGiftsItem> itemCallback, Action callback)
        {
            // A null list is reported and then leaves the view with no content and its default
            // layout settings, since the rest of the constructor is skipped.
            Reports.Assert(list != null, typeof(MemberGiftsView), nameof(MemberGiftsView), $"{nameof(list)} == null");
            if (list == null)
                return;
            
            Margin = 0;
            Padding = 0;
            Orientation = ScrollOrientation.Horizontal;
            HorizontalOptions = LayoutOptions.FillAndExpand;
            Content = _Content(list, size, itemCallback, callback);
        }

        private static StackLayout _Content(IEnumerable<MemberGiftsItem> list, Size size, Action<MemberGiftsItem> itemCallback, Action callback)
        {
            var response = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Padding = 0
            };

            foreach (var sub in list)
            {
                Reports.Assert(sub != null, typeof(MemberGiftsView), nameof(_Content), $"{nameof(sub)} == null");
                // Null entries are reported and skipped, so the strip shows one tile per non-null
                // gift plus the closing tile.
                if (sub == null)
                    continue;
                
                // new Uri throws for a null or malformed sub.Url. The placeholder is shown while
                // the remote image loads.
                var image = new AppImage
                {
                    Aspect = Aspect.AspectFill,
                    IsOpaque = true,
                    WidthRequest = size.Width,
                    HeightRequest = size.Height,
                    Source = ImageSource.FromUri(new Uri(sub.Url)),
                    LoadingPlaceholder = Media.PlaceholderImg(size.Width, size.Height, "crop")
                };

                TapGestureRecognizer tap = new TapGestureRecognizer();
                // The command closure and the title label below both read this copy of the current
                // gift.
                var actionSub = sub;
                tap.Command = SingleRunCommand.Create(() =>
                {
                    // When itemCallback is null, a tap does nothing.
                    itemCallback?.Invoke(actionSub);
                });

                image.GestureRecognizers.Add(tap);

                response.Children.Add(new StackLayout
                {
                    Spacing = 0,
                    Margin = new Thickness(0, 5),

                    Children =
                    {
                        image,
                        new Label
                        {
                            Text = actionSub.Title,
                            HorizontalTextAlignment = TextAlignment.Center,
                            Style = StyleKit.ContentLabelStyleH5()
                        }
                    }
                });
            }

            // The closing tile is added after the loop, so it is always last and appears even when
            // the list is empty.
            response.Children.Add(_Item(size, callback));

            return response;
        }

        /// <summary>
        /// Uses a bundled image with the same size and placeholder as the gift tiles so the strip
        /// lines up.
        /// </summary>
        private static StackLayout _Item(Size size, Action callback)
        {
            var image = new AppImage
            {
                Aspect = Aspect.AspectFill,
                IsOpaque = true,
                WidthRequest = size.Width,
                HeightRequest = size.Height,
                Source = "profile_gift.png",
                LoadingPlaceholder = Media.PlaceholderImg(size.Width, size.Height, "crop")
            };

            TapGestureRecognizer tap = new TapGestureRecognizer()
            {
                Command = SingleRunCommand.Create(() =>
                {
                    callback?.Invoke();
                })
            };

            image.GestureRecognizers.Add(tap);

            var response = new StackLayout
            {
                Spacing = 0,
                Margin = new Thickness(0, 5),
                Children =
                {
                    image,
                    new Label
                    {
                        Text = Translation.T("Padovanok!"),
                        HorizontalTextAlignment = TextAlignment.Center,
                        Style = StyleKit.ContentLabelStyleH5()
                    }
                }
            };

            return response;
        }
    }
}
