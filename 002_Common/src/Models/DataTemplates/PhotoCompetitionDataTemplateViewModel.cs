/*
 * Builds Xamarin.Forms cell views for photo lists. It makes a competition photo tile with rating
 * stars, a title, a count and an action button, plus two variants that differ only in that button.
 * It also makes a profile or album photo frame with tap halves and a top strip of buttons or
 * badges, and a selector that picks a thread list template by item type. Each view creates its
 * fixed controls once in the constructor and refills them in OnBindingContextChanged, because the
 * list reuses one cell for many items. The competition tile rebuilds its overlay on each binding
 * and asks the virtual ActionButton for the bottom control, so subclasses supply only that part.
 */
using System;
using System.Linq;
using Common.DataModels;
using Common.Models.Locale;
using Common.Models.Views;
using Common.Models.Views.Profile;
using Common.Pages.Gallery;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Xamarin.Forms;

namespace Common.Models.DataTemplates
{
    public class PhotoCompetitionDataTemplateViewModel : BaseDataTemplateViewModel
    {
        /// <summary>
        /// Pixel size of the photo, fixed in the constructor from the base class's calculated size
        /// and reused to request gallery URLs at that size.
        /// </summary>
        private readonly int _width;
        private readonly int _height;
        /// <summary>
        /// Image source for the counter shown next to Total; a null or empty value leaves only the
        /// number.
        /// </summary>
        private readonly string _icon;

        /// <summary>
        /// Main image, transparent so the placeholder behind it shows until it loads.
        /// </summary>
        private readonly AppImage _photo = new AppImage
        {
            BackgroundColor = Color.Transparent, Aspect = Aspect.AspectFill, IsOpaque = true
        };

        private readonly AppImage _photoPlaceholder = new AppImage
        {
            BackgroundColor = StyleKit.NavigationBackgroundColor, Aspect = Aspect.AspectFill, IsOpaque = true
        };


        /// <summary>
        /// Overlay container handed to PhotoView once and refilled by _LineBindingContextChanged on
        /// each binding, so the same instance stays in the tree.
        /// </summary>
        private readonly StackLayout _line = new StackLayout();

        public PhotoCompetitionDataTemplateViewModel(Size screenSize, int size, string icon) :
            base(StyleKit.ContentBackgroundColor, screenSize, size, 1.0)
        {
            _icon = icon;
            // The width and height fields are assigned inside the initializer, so the requested
            // view size and the size later used for URL building always match.
            var photo = new PhotoView(_photo, _photoPlaceholder, _line, 0.6, 0.4)
                {WidthRequest = _width = Convert.ToInt32(CalculatedWidth), HeightRequest = _height = Convert.ToInt32(CalculatedHeight)};
            Children.Add(Rounded(photo));
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Any other kind of binding context leaves the previous content in place.
            if (!(BindingContext is PhotoCompetitionItem item))
            {
                return;
            }

            _PhotoBindingContextChanged(item);
            _LineBindingContextChanged(item);
        }

        private void _PhotoBindingContextChanged(PhotoCompetitionItem item)
        {
            // Sources are cleared first so a reused cell does not show the previous item's image
            // while the new one loads.
            _photoPlaceholder.Source = _photo.Source = null;

            // An absolute URL (after FixSchema with http) is used as is; otherwise a gallery URL
            // sized to this cell is built.
            string photo = Helpers.Media.IsAbsolute(Helpers.StringHelpers.FixSchema(item.Photo, "http")) ?
                Helpers.StringHelpers.FixSchema(item.Photo, "http") :
                Helpers.Media.Gallery(item.Photo, _width, _height);

            // The placeholder gets the same absolute URL, or a gallery placeholder URL built with
            // the extra argument 30, and is set before the main image.
            string photoPlaceholder = Helpers.Media.IsAbsolute(Helpers.StringHelpers.FixSchema(item.Photo, "http")) ?
                Helpers.StringHelpers.FixSchema(item.Photo, "http") :
                Helpers.Media.GalleryPlaceholder(item.Photo, _width, _height, 30);
            _photoPlaceholder.Source = ImageSource.FromUri(new Uri(photoPlaceholder));
            _photo.Source = ImageSource.FromUri(new Uri(photo));
        }

        private void _LineBindingContextChanged(PhotoCompetitionItem item)
        {
            // Cleared on every binding because the cell is reused; without it, overlays from
            // earlier items would pile up.
            if (_line.Children.Any())
            {
                _line.Children.Clear();
            }

            // With no title and a zero rating the overlay stays empty, so no action button is
            // shown either.
            if (string.IsNullOrEmpty(item.Title) && item.Rating.Equals(0))
            {
                return;
            }

            int ratingStarSize = 14, ratingStarHeight = 14;

            // UWP gets larger stars, 25 instead of 14.
            if (Device.RuntimePlatform == Device.UWP)
            {
                ratingStarSize = 25;
                ratingStarHeight = 25;
            }
            
            var content = new StackLayout {Padding = new Thickness(5, 0, 5, 5), Spacing = 5, Orientation = StackOrientation.Horizontal};

            var rating = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };
            // Adds Ceiling(Rating) - 1 full stars, and the last star is added below as full or
            // half. For 3.0 the loop adds 2 and the whole-rating branch adds the third. For 3.5
            // the loop adds 3 and a half star follows. For 3.2 the loop adds 3 and the 0.2
            // remainder adds nothing.
            for (var number = 1; number < Math.Ceiling(item.Rating); number++)
            {
                rating.Children.Add(
                    new AppImage
                    {
                        WidthRequest = ratingStarSize,
                        HeightRequest = ratingStarHeight,
                        Source = "ico_star_white.png",
                        VerticalOptions = LayoutOptions.Center,
                        BackgroundColor = Color.Transparent
                    }
                );
            }

            // Fractional part of the rating, 0 for whole numbers.
            double ratingDouble = item.Rating - Math.Floor(item.Rating);
            // A zero rating does not count as whole here, so a rating of 0 shows no stars at all.
            var isWholeRating = item.Rating > 0 && Math.Abs(ratingDouble) < double.Epsilon;
            if (isWholeRating)
            {
                rating.Children.Add(
                    new AppImage
                    {
                        WidthRequest = ratingStarSize,
                        HeightRequest = ratingStarHeight,
                        Source = "ico_star_white.png",
                        VerticalOptions = LayoutOptions.Center,
                        BackgroundColor = Color.Transparent
                    }
                );
            }
            else if (ratingDouble > 0.35)
            {
                // A remainder above 0.35 becomes a half star, and 0.35 or less is dropped; 4.3
                // shows 4 full stars.
                rating.Children.Add(
                    new AppImage
                    {
                        WidthRequest = ratingStarSize,
                        HeightRequest = ratingStarHeight,
                        Source = "ico_star_half_white.png",
                        VerticalOptions = LayoutOptions.Center,
                        BackgroundColor = Color.Transparent
                    }
                );
            }

            // StartAndExpand takes the spare width, so the count block added later sits at the
            // right end of the row.
            var titleContent = new StackLayout
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Spacing = 0
            };
            // The star row is wrapped and added only when at least one star was produced.
            if (rating.Children.Any())
            {
                titleContent.Children.Add(RoundedDarker(rating));
            }

            if (!string.IsNullOrEmpty(item.Title))
            {
                titleContent.Children.Add(RoundedDarker(new Label
                {
                    Text = item.Title,
                    TextColor = ColorPalette.White.Background,
                    Style = StyleKit.ContentLabelStyleH5(),
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Start,
                    LineBreakMode = LineBreakMode.WordWrap
                }));
            }

            content.Children.Add(titleContent);

            // The count block appears only for a positive Total.
            if (item.Total > 0)
            {
                var like = new StackLayout {Orientation = StackOrientation.Horizontal};
                like.HorizontalOptions = LayoutOptions.End;
                if (!string.IsNullOrEmpty(_icon))
                {
                    like.Children.Add(
                        new AppImage
                        {
                            WidthRequest = 15,
                            HeightRequest = 15,
                            Source = _icon,
                            BackgroundColor = Color.Transparent,
                            VerticalOptions = LayoutOptions.Center
                        }
                    );
                }

                like.Children.Add(new Label {Text = item.Total.ToString(), Style = StyleKit.ContentLabelStyleH6(), TextColor = ColorPalette.White.Background, VerticalTextAlignment = TextAlignment.Center});

                content.Children.Add(RoundedDarker(like));
            }

            // The overlay stacks the info row above whatever ActionButton returns for this item.
            _line.Children.Add(new StackLayout
            {
                Spacing = 0,
                Children =
                {
                    content, 
                    ActionButton(item)
                }
            });
        }

        /// <summary>
        /// Hook for subclasses; the base tile returns an empty layout. It runs on each binding, so
        /// the returned view can capture the current item.
        /// </summary>
        protected virtual View ActionButton(PhotoCompetitionItem item)
        {
            return new StackLayout();
        }
    }

    /// <summary>
    /// Competition tile whose action button passes the bound item to a caller-supplied callback.
    /// </summary>
    public class PhotoCompetitionGoingDataTemplateViewModel : PhotoCompetitionDataTemplateViewModel
    {
        private readonly Action<PhotoCompetitionItem> _callback;
        
        public PhotoCompetitionGoingDataTemplateViewModel(Size screenSize, int size, string icon, Action<PhotoCompetitionItem> callback) : 
            base(screenSize, size, icon)
        {
            _callback = callback;
        }

        protected override View ActionButton(PhotoCompetitionItem item)
        {
            // The lambda captures the item from this binding, so a tap reports the item the button
            // was built for; a null callback makes the tap do nothing.
            var button = AppButton.Primary(Translation.T("Balsuok"), (sender, args) =>
            {
                _callback?.Invoke(item);
            }, 13, FontAttributes.None, "ButtonPrimary", GetType(), "Balsuok");

            return new StackLayout {Padding = new Thickness(5, 0, 5, 5), VerticalOptions = LayoutOptions.CenterAndExpand, Children = {button}};
        }
    }

    /// <summary>
    /// Competition tile with two button states, chosen by whether the item has MyPhoto.
    /// </summary>
    public class PhotoCompetitionNewestDataTemplateViewModel : PhotoCompetitionDataTemplateViewModel
    {
        private readonly Action<PhotoCompetitionItem> _participatingCallback;
        private readonly Action<PhotoCompetitionItem> _participateCallback;
        
        public PhotoCompetitionNewestDataTemplateViewModel(Size screenSize, int size, string icon, Action<PhotoCompetitionItem> participatingCallback, 
            Action<PhotoCompetitionItem> participateCallback) :
            base(screenSize, size, icon)
        {
            _participatingCallback = participatingCallback;
            _participateCallback = participateCallback;
        }

        protected override View ActionButton(PhotoCompetitionItem item)
        {
            // A non-empty MyPhoto gives the default-styled button wired to the participating
            // callback; otherwise the primary-styled button is wired to the participate callback.
            if (!string.IsNullOrEmpty(item.MyPhoto))
            {
                var button = AppButton.Default(Translation.T("Dalyvauji"), (sender, args) => { _participatingCallback?.Invoke(item); },
                    13, FontAttributes.None, "ButtonDefault", GetType(), "Dalyvauji");

                return new StackLayout { Padding = new Thickness(5, 0, 5, 5), VerticalOptions = LayoutOptions.CenterAndExpand, Children = { button } };
            }
            else
            {
                var button = AppButton.Primary(Translation.T("Dalyvauk"), (sender, args) => { _participateCallback?.Invoke(item); },
                    13, FontAttributes.None, "ButtonPrimary", GetType(), "Dalyvauk");

                return new StackLayout { Padding = new Thickness(5, 0, 5, 5), VerticalOptions = LayoutOptions.CenterAndExpand, Children = { button } };
            }
        }
    }

    /// <summary>
    /// Frame showing an album or profile photo at a scaled height, with invisible left and right
    /// halves for tap navigation and a top strip of buttons or badges.
    /// </summary>
    public class ProfilePhotoDataTemplateViewModel : Frame
    {
        private readonly AppImage _photo;
        private readonly AppImage _photoPlaceholder;
        private readonly StackLayout _line;
        private readonly StackLayout _leftSide;
        private readonly StackLayout _rightSide;
        private readonly Action<AlbumListItem> _callbackComments;
        private readonly Size _size;
        private readonly bool _isVipDiamond;
        private readonly bool _isVipGold;
        private readonly bool _isVipSilver;
        private readonly bool _isAdmin;
        private readonly bool _verified;
        /// <summary>
        /// Height factor applied to the frame and images; 1 means the unscaled size.
        /// </summary>
        private readonly double _scale;

        /// <summary>
        /// Item from the latest binding; the tap handlers read it when tapped, not when they are
        /// created.
        /// </summary>
        public AlbumListItem Current { get; set; }

        public ProfilePhotoDataTemplateViewModel(Size size, Action<AlbumListItem> tapLeftCallback, Action<AlbumListItem> tapRightCallback,
            Action<AlbumListItem> callbackComments, bool isVipDiamond, bool isVipGold, bool isVipSilver,
            bool isAdmin, bool verified, double scale = 1)
        {
            _photo = new AppImage
            {
                BackgroundColor = System.Drawing.Color.Transparent, HorizontalOptions = LayoutOptions.CenterAndExpand, IsOpaque = true
            };

            _photoPlaceholder = new AppImage
            {
                BackgroundColor = StyleKit.NavigationBackgroundColor, Aspect = Aspect.AspectFill, IsOpaque = true
            };

            _line = new StackLayout {Padding = 10, Orientation = StackOrientation.Horizontal};

            _leftSide = new StackLayout {BackgroundColor = System.Drawing.Color.Transparent};
            _rightSide = new StackLayout {BackgroundColor = System.Drawing.Color.Transparent};
            _isVipDiamond = isVipDiamond;
            _isVipGold = isVipGold;
            _isVipSilver = isVipSilver;
            _isAdmin = isAdmin;
            _verified = verified;
            _callbackComments = callbackComments;
            _size = size;
            _scale = scale;
            // Applies the scaled size before any image loads; the Success handler may switch it
            // afterwards.
            _UpdateSize(_size, _scale);
            Padding = 0;
            CornerRadius = 0;
            HasShadow = false;
            BackgroundColor = ColorPalette.Grey400.Background;
            // After the photo loads, the unscaled size is used only when the scale differs from 1
            // and the image is at least as wide as it is tall. Portrait images and missing image
            // info keep the scaled size. For size 300x400 and scale 0.5, the frame starts at
            // 300x200 with a 150x200 photo, and a landscape image changes this to 300x400 with a
            // 300x400 photo.
            _photo.Success += (sender, args) =>
            {
                if (_scale.Equals(1))
                {
                    _RestoreSize();
                    return;
                }

                if (args?.ImageInformation == null)
                {
                    _RestoreSize();
                    return;
                }

                int width = args.ImageInformation.OriginalWidth;
                int height = args.ImageInformation.OriginalHeight;
                if (height > width)
                {
                    _RestoreSize();
                    return;
                }

                _UpdateSize(_size, 1);
            };
            var tapLeftGesture = new TapGestureRecognizer
            {
                Command = SingleRunCommand.Create(() =>
                {
                    // Reads Current at tap time, so a reused frame reports its present item.
                    tapLeftCallback?.Invoke(Current);
                })
            };
            var tapRightGesture = new TapGestureRecognizer
            {
                Command = SingleRunCommand.Create(() =>
                {
                    tapRightCallback?.Invoke(Current);
                })
            };
            _leftSide.GestureRecognizers.Add(tapLeftGesture);
            _rightSide.GestureRecognizers.Add(tapRightGesture);
            // The two halves sit over the photo, so taps on the image land on them.
            Content = _Layout(_photo, _photoPlaceholder, _line, _leftSide, _rightSide);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (!(BindingContext is AlbumListItem item))
            {
                return;
            }

            Current = item;
            // Both sources are cleared for the reused frame before the new item is applied.
            _photoPlaceholder.Source = _photo.Source = null;

            // An empty Photo leaves both images blank.
            if (string.IsNullOrEmpty(item.Photo))
            {
                return;
            }

            // NoPhoto replaces the placeholder image with a flat grey background; otherwise a
            // given PlaceholderPhoto is loaded behind the main photo.
            if (item.NoPhoto)
            {
                _photoPlaceholder.Source = null;
                _photoPlaceholder.BackgroundColor = ColorPalette.Grey450.Background;
            }
            else if (!string.IsNullOrEmpty(item.PlaceholderPhoto))
            {
                _photoPlaceholder.Source = ImageSource.FromUri(new Uri(item.PlaceholderPhoto));
            }

            _photo.Source = ImageSource.FromUri(new Uri(item.Photo));

            if (_line.Children.Any())
            {
                _line.Children.Clear();
            }

            // Items with an AlbumId get album buttons, and all others get profile badges built
            // from the constructor flags.
            if (item.AlbumId != null)
            {
                // The zoom button is added only when IsVersionOptimized is true and the platform
                // is not UWP. It opens PhotoZoomPage modally with the item's title and photo.
                if (Helpers.DeviceInfo.IsVersionOptimized() && Device.RuntimePlatform != Device.UWP)
                {
                    _line.Children.Add(AlbumListButton.ZoomIn(async () =>
                    {
                        await Navigation.PushModalAsync(new PhotoZoomPage(item.Title, item.Photo));
                    }));
                }

                _line.Children.Add(AlbumListButton.Comments(item, () =>
                {
                    _callbackComments?.Invoke(item);
                }));
                
                _line.Children.Add(AlbumListButton.Like(item, AlbumListButton.ButtonSize.Normal, new System.Collections.Generic.Dictionary<long, string>()));
            }
            else
            {
                // A badge view is added when any of the four role flags is set.
                if (_isVipDiamond || _isVipGold || _isVipSilver || _isAdmin)
                {
                    _line.Children.Add(new VipView(_isVipDiamond, _isVipGold, _isAdmin, false));
                }

                if (_verified)
                {
                    _line.Children.Add(new VerifiedView());
                }
            }
        }

        /// <summary>
        /// Places every view with proportional bounds (AbsoluteLayoutFlags.All). Placeholder and
        /// photo fill the frame, left and right each cover half the width at full height, and the
        /// strip spans the top tenth.
        /// </summary>
        private static AbsoluteLayout _Layout(AppImage photo, AppImage photoPlaceholder, View line, StackLayout left, StackLayout right)
        {
            var form = new AbsoluteLayout
            {
                Padding = 0,
                Margin = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            AbsoluteLayout.SetLayoutBounds(left, new Rectangle(0, 1, 0.5, 1));
            AbsoluteLayout.SetLayoutFlags(left, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(right, new Rectangle(1, 1, 0.5, 1));
            AbsoluteLayout.SetLayoutFlags(right, AbsoluteLayoutFlags.All);

            AbsoluteLayout.SetLayoutBounds(photoPlaceholder, new Rectangle(1, 1, 1, 1));
            AbsoluteLayout.SetLayoutFlags(photoPlaceholder, AbsoluteLayoutFlags.All);

            AbsoluteLayout.SetLayoutBounds(photo, new Rectangle(1, 1, 1, 1));
            AbsoluteLayout.SetLayoutFlags(photo, AbsoluteLayoutFlags.All);

            AbsoluteLayout.SetLayoutBounds(line, new Rectangle(1, 0, 1, 0.1));
            AbsoluteLayout.SetLayoutFlags(line, AbsoluteLayoutFlags.All);

            // Children added later draw on top: the photo over its placeholder, the tap halves
            // over the photo, and the strip last so its buttons get taps before the halves.
            form.Children.Add(photoPlaceholder);
            form.Children.Add(photo);
            form.Children.Add(left);
            form.Children.Add(right);
            form.Children.Add(line);
            return form;
        }

        private void _RestoreSize()
        {
            _UpdateSize(_size, _scale);
        }

        /// <summary>
        /// The frame keeps the full width but scales its height, while both images scale both
        /// sides; at scale 1, frame and images all take the given size.
        /// </summary>
        private void _UpdateSize(Size size, double scale)
        {
            WidthRequest = size.Width;
            HeightRequest = size.Height * scale;
            _photo.WidthRequest = _photoPlaceholder.WidthRequest = size.Width * scale;
            _photo.HeightRequest = _photoPlaceholder.HeightRequest = size.Height * scale;
        }
    }
    
    /// <summary>
    /// Chooses a thread list template by the item's runtime type.
    /// </summary>
    public class ThreadListItemDataTemplateSelector : DataTemplateSelector
    {
        private readonly DataTemplate _defaultTemplate;
        private readonly DataTemplate _eroClubTemplate;
        private readonly DataTemplate _customSuggestionTemplate;
        private readonly DataTemplate _adBannerTemplate;

        public ThreadListItemDataTemplateSelector(DataTemplate standardTemplate, DataTemplate eroClubMessageTemplate, DataTemplate customSuggestionTemplate, DataTemplate adBannerTemplate)
        {
            _defaultTemplate = standardTemplate;
            _eroClubTemplate = eroClubMessageTemplate;
            _customSuggestionTemplate = customSuggestionTemplate;
            _adBannerTemplate = adBannerTemplate;
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // Checks run in this order and the first match wins; any other item, null included,
            // gets the standard template.
            if (item is ThreadEroClubMessageListItem)
            {
                return _eroClubTemplate;
            }

            if (item is ThreadCustomSuggestionListItem)
            {
                return _customSuggestionTemplate;
            }

            if (item is ThreadAdBannerListItem)
            {
                return _adBannerTemplate;
            }

            return _defaultTemplate;
        }
    }
}
