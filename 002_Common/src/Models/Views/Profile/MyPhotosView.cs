/*
 * Builds a vertically scrolling photo gallery for a member. It shows one full-width card per entry
 * in item.Photos, or a single placeholder card when there are none. Each card is a grid made by
 * _Photo, with the member's VIP and verified badges overlaid at the top and an action bar at the
 * bottom. The crop and add buttons disable themselves and pass the callback the photo position
 * plus an action that re-enables them, so the caller decides when the button works again. Whether
 * the face-photo alert or the verify button appears depends on the viewing user in me, not on the
 * displayed item.
 */
using FFImageLoading.Cache;
using Common.DataModels;
using Common.Helpers;
using Common.Models.Locale;
using Common.Pages.Verify;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Common.Models.Views.Profile
{
    public class MyPhotosView : ScrollView
    {
        /// <summary>
        /// Screens wider than this get the smaller 0.65 height scale for every card.
        /// </summary>
        const double WidthLimit = 550.0;

        /// <summary>
        /// Set once from App.ScreenSize and shared by the constructor and _Photo, so every card and
        /// the scroll viewport have the same size.
        /// </summary>
        readonly double _dimensionScale;
        readonly double _dimensionWidth;
        readonly double _dimensionHeight;

        public MyPhotosView(
            MemberItem item,
            NavigationUserItem me,
            Action<int, Action> callback)
        {
            // Example: a screen width of 600 gives cards 600 wide and 600 × 1.5 × 0.65 = 585 high;
            // a width of 400 gives 400 × 1.5 × 1 = 600 high.
            _dimensionScale = App.ScreenSize.Width > WidthLimit ? 0.65 : 1;
            _dimensionWidth = App.ScreenSize.Width;
            _dimensionHeight = App.ScreenSize.Width * 1.5;

            // Each bar gets its own alert frame, since a Xamarin.Forms view can have only one
            // parent.
            Frame Alert() => new Frame
            {
                Padding = 10,
                CornerRadius = 10,
                HasShadow = false,
                BorderColor = Color.Transparent,
                BackgroundColor = Color.FromRgba(0, 0, 0, 0.4),
                Content = new Label
                {
                    Text = Translation.T("Įkelk nuotrauką, kurioje gerai matosi tavo veidas, ir būsi rodomas aukščiau klubo narių sąrašuose."),
                    TextColor = ColorPalette.Black.Text,
                    HorizontalTextAlignment = TextAlignment.Center
                }
            };

            // A null item is reported, and the constructor then returns early, leaving the view
            // with no content and no size requests.
            Reports.Assert(item != null, typeof(MyPhotosView), nameof(MyPhotosView), "item == null");

            if (item == null)
            {
                return;
            }

            StackLayout root = new StackLayout
            {
                Spacing = 5,
                Orientation = StackOrientation.Vertical
            };

            // Each photo slot gets its own badges layout, like the alert.
            StackLayout Badges()
            {
                StackLayout badges = new StackLayout
                {
                    Padding = 10,
                    Orientation = StackOrientation.Vertical
                };

                // The VIP pill appears for any VIP tier or admin and is drawn non-bold here. The
                // IsVipSilver check matters because VipView falls back to the silver style when
                // none of its own flags is set.
                if (item.IsVipDiamond || item.IsVipGold || item.IsVipSilver || item.IsAdmin)
                {
                    badges.Children.Add(new VipView(item.IsVipDiamond, item.IsVipGold, item.IsAdmin, false));
                }

                if (item.IsPhotoVerified)
                {
                    badges.Children.Add(new VerifiedView());
                }

                return badges;
            }

            if (item.Photos != null && item.Photos.Any())
            {
                foreach (KeyValuePair<int, string> pair in item.Photos)
                {
                    // A relative photo value is resolved into a profile URL using the member's
                    // sex; an absolute one is used unchanged.
                    string url = Media.IsAbsolute(pair.Value) ? pair.Value : Media.Profile(pair.Value, item.Sex);
                    // The dictionary key is the photo position that the callback receives.
                    int position = pair.Key;

                    AppImage more = AppButton.Image("ico_crop_circle_white.png", (sender, args) =>
                    {
                        if (sender is AppImage button)
                        {
                            // The button stays disabled until the callback runs the action it was
                            // handed; with no callback it remains disabled.
                            button.IsEnabled = false;

                            callback?.Invoke(position, () =>
                            {
                                button.IsEnabled = true;
                            });
                        }
                    }, 70, 70, nameof(ImageButton), GetType(), "Kirpti", 1000);

                    AppImage verify = AppButton.Image(item.IsPhotoVerified ? "ico_verify_circle.png" : "ico_verify_circle_white.png", async (sender, args) =>
                    {
                        // Verified members get no navigation; otherwise the tap pushes the
                        // verification MainPage onto this view's navigation stack.
                        if (item.IsPhotoVerified)
                        {
                            return;
                        }

                        await Navigation.PushAsync(new MainPage());
                    }, 70, 70, nameof(ImageButton), GetType(), "Patvirtinti nuotrauką", 1000);

                    StackLayout bar = new StackLayout
                    {
                        Spacing = 30,
                        Margin = new Thickness(20, 0)
                    };

                    // A viewer without a face photo sees the upload alert and no verify button; a
                    // viewer with one sees only the verify button.
                    if (!me.HasPhotoWithFace)
                    {
                        bar.Children.Add(Alert());
                    }

                    verify.IsVisible = me.HasPhotoWithFace;

                    // Starts with one star column for the crop button; a second equal column is
                    // added only when the verify button is shown.
                    Grid options = new Grid
                    {
                        ColumnSpacing = 25,
                        Margin = new Thickness(0, 0, 0, 10),
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        ColumnDefinitions =
                        {
                            new ColumnDefinition
                            {
                                Width = new GridLength(1, GridUnitType.Star)
                            }
                        },
                        RowDefinitions =
                        {
                            new RowDefinition
                            {
                                Height = new GridLength(1, GridUnitType.Star)
                            }
                        }
                    };

                    if (verify.IsVisible)
                    {
                        options.ColumnDefinitions.Add(new ColumnDefinition
                        {
                            Width = new GridLength(1, GridUnitType.Star)
                        });
                    }

                    // On its own, the crop button is centred. When verify sits beside it, crop
                    // hugs the end of column 0 and verify the start of column 1, so the pair meets
                    // near the middle.
                    more.HorizontalOptions = LayoutOptions.CenterAndExpand;

                    options.Children.Add(more, 0, 0);

                    if (verify.IsVisible)
                    {
                        more.HorizontalOptions = LayoutOptions.EndAndExpand;
                        verify.HorizontalOptions = LayoutOptions.StartAndExpand;

                        options.Children.Add(verify, 1, 0);
                    }

                    bar.Children.Add(options);

                    // Badges() is called once per card because a view can have only one parent.
                    root.Children.Add(_Photo(url, Badges(), bar));
                }
            }

            // count is 0 when Photos is null or empty.
            int count = item.Photos != null && item.Photos.Any() ? item.Photos.Count : 0;
            // Trace: with count 0 the loop runs once with i = 1; with one or more photos, 1 -
            // count is 0 or less and no placeholder card is added.
            for (int i = 1; i <= 1 - count; i++)
            {
                // With an empty gallery this is position 1, the first slot.
                int position = count + 1;

                StackLayout bar = new StackLayout
                {
                    Spacing = 30,
                    Margin = new Thickness(20, 0)
                };

                if (!me.HasPhotoWithFace)
                {
                    bar.Children.Add(Alert());
                }

                // The empty gallery gets an add-photo button wired like the crop button: disabled
                // on tap and re-enabled by the callback's action.
                if (0.Equals(count))
                {
                    Button cancel = AppButton.Primary(Translation.T("Pridėti nuotrauką"), (sender, args) =>
                    {
                        if (sender is Button button)
                        {
                            button.IsEnabled = false;

                            callback?.Invoke(position, () =>
                            {
                                button.IsEnabled = true;
                            });
                        }
                    }, automationId: "ButtonPrimary", reportsType: GetType(), reportsText: "Pridėti nuotrauką", milliseconds: 1000);

                    cancel.Margin = new Thickness(0, 0, 0, 15);

                    bar.Children.Add(cancel);
                }

                // The loop index goes to DefaultImg along with the member's sex to pick the
                // placeholder image.
                root.Children.Add(_Photo(Media.DefaultImg(item.Sex, null, null, null, i.ToString()), Badges(), bar));
            }

            // The scroll viewport is exactly one card in size, so each photo fills it and further
            // photos are reached by scrolling.
            WidthRequest = _dimensionWidth;
            HeightRequest = _dimensionHeight * _dimensionScale;

            Orientation = ScrollOrientation.Vertical;

            Content = root;
        }

        /// <summary>
        /// Builds one card: a grid sized like the viewport, with the image spanning all three rows,
        /// the prepend view in the top row and the append view in the bottom row. The rows are 0.1
        /// and 0.5 star plus an auto row that sizes to the append content, so the bar sits at the
        /// bottom and the badges at the top.
        /// </summary>
        Grid _Photo(
            string url,
            View prepend = null,
            View append = null)
        {
            // layout holds the badges and box holds the action bar; a null prepend or append
            // leaves its container empty but still placed.
            StackLayout layout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(10, 10, 10, 0)
            };

            StackLayout box = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(10, 0, 10, 10)
            };

            if (prepend != null)
            {
                layout.Children.Add(prepend);
            }

            if (append != null)
            {
                box.Children.Add(append);
            }

            // Caching is off, so each card loads its image again, with a crop placeholder shown
            // while it loads. The URL passes through FixSchema with "http" before the Uri is
            // built.
            AppImage image = new AppImage
            {
                CacheType = CacheType.None,
                WidthRequest = _dimensionWidth,
                HeightRequest = _dimensionHeight * _dimensionScale,
                IsOpaque = true,
                Source = new UriImageSource
                {
                    Uri = new Uri(StringHelpers.FixSchema(url, "http"))
                },
                LoadingPlaceholder = Media.PlaceholderImg(500, 750, "crop")
            };

            if ("Android".Equals(Device.RuntimePlatform))
            {
                image.CacheType = CacheType.None;
            }

            Grid root = new Grid
            {
                WidthRequest = _dimensionWidth,
                HeightRequest = _dimensionHeight * _dimensionScale,
                BackgroundColor = ColorPalette.Grey450.Background,
                RowSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition
                    {
                        Width = new GridLength(1, GridUnitType.Star)
                    }
                },
                RowDefinitions =
                {
                    new RowDefinition
                    {
                        Height = new GridLength(0.1, GridUnitType.Star)
                    },
                    new RowDefinition
                    {
                        Height = new GridLength(0.5, GridUnitType.Star)
                    },
                    new RowDefinition
                    {
                        Height = new GridLength(0.4, GridUnitType.Auto)
                    }
                }
            };

            // The image is added first, so the badges and bar added after it draw above it in the
            // shared cells.
            root.Children.Add(image, 0, 0);
            root.Children.Add(layout, 0, 0);
            root.Children.Add(box, 0, 2);

            // Spanning all three rows makes the image fill the whole card behind both overlays.
            Grid.SetRowSpan(image, 3);

            return root;
        }
    }
}
