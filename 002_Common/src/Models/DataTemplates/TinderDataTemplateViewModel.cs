/*
 * Builds one profile card: a photo inside a rounded, clipped frame, with overlays for name and
 * status, photo count, an optional message, and two rotated labels that start fully transparent.
 * The constructor builds the view tree once and keeps handles to the overlays in _nameView,
 * _photoCountView and _messageView through the private helpers. OnBindingContextChanged then fills
 * those handles from the bound data item, replaces the tap recognizers and sizes the photo from
 * the card's current Width and Height. The UpdatePhotoHeight overloads adjust only the photo
 * height later. The public static Create methods let other code build the same overlays without a
 * whole card.
 */
using System;
using System.Linq;
using Common.Models.Locale;
using Common.Models.Views;
using Common.Pages.Members;
using FFImageLoading.Cache;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Shapes;
using static Common.Models.StyleKit;
using AppImage = Common.Models.Views.AppImage;
using Color = Xamarin.Forms.Color;
using Rectangle = Xamarin.Forms.Rectangle;
using TinderView = Common.Models.Views.TinderView;
using RowDefinition = Xamarin.Forms.RowDefinition;

namespace Common.Models.DataTemplates
{
    public class TinderDataTemplateViewModel : BaseDataTemplateViewModel
    {
        /// <summary>
        /// These colors are mutable statics read only when _LikeView and _NopeView build their
        /// frames, so changing them affects only cards constructed afterwards.
        /// </summary>
        public static Color ColorLike = Xamarin.Forms.Color.White;
        public static Color ColorLikeText = Xamarin.Forms.Color.White;
        public static Color ColorNope = Xamarin.Forms.Color.WhiteSmoke;
        public static Color ColorNopeText = Xamarin.Forms.Color.WhiteSmoke;

        /// <summary>
        /// Both dimensions are computed once, when the type is initialized, from App.ScreenSize;
        /// the height is 1.5 times the width, so a 400-wide screen gives 600.
        /// </summary>
        public static readonly double DimensionWidth = App.ScreenSize.Width;
        public static readonly double DimensionHeight = App.ScreenSize.Width * 1.5;
        /// <summary>
        /// Inset on every side of the photo, which is why the photo size subtracts it twice.
        /// </summary>
        public static readonly int PhotoPadding = 10;

        private NameView _nameView;
        private PhotoCountView _photoCountView;
        private MessageView _messageView;

        /// <summary>
        /// Memory-only caching, with the fade turned off so a rebound card swaps its image without
        /// animating.
        /// </summary>
        private readonly CachedImage _photo = new AppImage { FadeAnimationEnabled = false, CacheType = CacheType.Memory };
        /// <summary>
        /// Extra vertical space taken off the photo height; fixed for the life of the card.
        /// </summary>
        private readonly double _photoHeightSubtraction;

        /// <summary>
        /// Photo height set at the last binding; UpdatePhotoHeight(delta) always offsets from this
        /// value rather than from the current request.
        /// </summary>
        private double _originalHeight;

        /// <summary>
        /// A null position gives the name overlay its default top-left placement, and null likeText
        /// or nopeText fall back to translated default strings.
        /// </summary>
        public TinderDataTemplateViewModel(Point? position, double heightSubtraction, string likeText = null, string nopeText = null) : base(Xamarin.Forms.Color.Transparent)
        {
            _photoHeightSubtraction = heightSubtraction;

            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.FillAndExpand;

            // Children added later to an AbsoluteLayout draw on top, so this order keeps the
            // overlays above the photo and the two rotated labels above everything else.
            Children.Add(new AbsoluteLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    new Frame
                    {
                        // The inner frame clips the photo to 18-unit rounded corners, and the
                        // outer frame supplies the PhotoPadding inset.
                        Content = new Frame
                        {
                            HasShadow = false,
                            IsClippedToBounds = true,
                            CornerRadius = 18,
                            BackgroundColor = Color.Transparent,
                            Padding = 0,
                            Content = _photo
                        },
                        Padding = new Thickness(PhotoPadding),
                        Margin = 0,
                        HasShadow = false,
                        BackgroundColor = Color.Transparent
                    },

                    _NameView(position),
                    _PhotoCountView(),
                    _MessageView(),

                    _LikeView(likeText),
                    _NopeView(nopeText)
                }
            });
        }

        /// <summary>
        /// Runs whenever the card is bound to a new item, so every overlay state set below must
        /// also be reset for items that lack that data.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            var bindingContext = BindingContext;

            // Any context that is not the expected item type, null included, hides the direct
            // children, which include the layout built in the constructor.
            if (!(bindingContext is TinderView.TinderViewData item))
            {
                Children.ForEach(x => x.IsVisible = false);
                return;
            }

            Children.ForEach(x => x.IsVisible = true);

            // Distance is shown in km only when it is strictly between 0 and 51000, rounded up;
            // for example, 12300 gives 12.3 and then "(~ 13 km)", while 0 or 51000 gives just name
            // and age.
            _nameView.NameLabel.Text = item.Distance > 0 && item.Distance < 51000
                ? $"{item.Name}, {item.Age} (~ {Math.Ceiling(item.Distance / 1000f)} km)"
                : $"{item.Name}, {item.Age}";

            // Reset first because the card is reused; otherwise a previous item's location would
            // stay visible when the new item has none.
            _nameView.LocationLabel.IsVisible = false;

            if (!string.IsNullOrEmpty(item.Location))
            {
                _nameView.LocationLabel.Text = item.Location;
                _nameView.LocationLabel.IsVisible = true;
            }

            // A null Photos list leaves the label text null, and the frame shows only when there
            // is more than one photo.
            _photoCountView.Label.Text = item.Photos?.Count.ToString();

            _photoCountView.Frame.IsVisible = item.Photos != null && item.Photos.Count > 1;

            // Status 1 shows OnlineIndicator and 2 shows IdleIndicator; any other value hides
            // both.
            _nameView.OnlineIndicator.IsVisible = item.Status == 1;
            _nameView.IdleIndicator.IsVisible = item.Status == 2;
            _nameView.VerificationIndicator.IsVisible = item.PhotoVerified;

            // A new recognizer is built on each binding so that the command captures this item's
            // UserId rather than a previous one.
            var tapGestureName = new TapGestureRecognizer
            {
                Command = SingleRunCommand.Create(async () => {
                    await Navigation.PushAsync(new ProfilePage(item.UserId));
                }, 1000)
            };

            // Only the first recognizer is removed, so this keeps exactly one tap handler only
            // while the frame holds nothing but the one added here.
            if (_nameView.Frame.GestureRecognizers.ElementAtOrDefault(0) != null)
            {
                _nameView.Frame.GestureRecognizers.RemoveAt(0);
            }

            _nameView.Frame.GestureRecognizers.Add(tapGestureName);

            var tapGesturePhotoCount = new TapGestureRecognizer
            {
                Command = SingleRunCommand.Create(async () => {
                    // Checked when the tap happens; the carousel opens on the first photo and
                    // receives the whole list.
                    if (item == null || item.Photos == null || item.Photos.Count == 0)
                    {
                        return;
                    }

                    var photoCarouselPage = new Pages.Gallery.PhotoCarouselPage(item.Photos[0], item.Photos);

                    await Navigation.PushAsync(photoCarouselPage);
                }, 1000)
            };

            if (_photoCountView.Frame.GestureRecognizers.ElementAtOrDefault(0) != null)
            {
                _photoCountView.Frame.GestureRecognizers.RemoveAt(0);
            }

            _photoCountView.Frame.GestureRecognizers.Add(tapGesturePhotoCount);

            // The assignment sets the label text inside the test, so the frame hides whenever the
            // message is null or empty.
            _messageView.Frame.IsVisible = !string.IsNullOrEmpty(_messageView.Label.Text = item.Message);

            // PhotoUrl must be a non-null absolute URI string, since the Uri constructor throws
            // otherwise.
            _photo.Source = ImageSource.FromUri(new Uri(item.PhotoUrl));
            // Sizes come from the card's size at the time of binding; for example, Width 400 and
            // Height 600 with a subtraction of 50 give a photo of 380 by 530.
            _photo.WidthRequest = Width - PhotoPadding * 2;
            _originalHeight = Height - PhotoPadding * 2 - _photoHeightSubtraction;
            _photo.HeightRequest = _originalHeight;
            _photo.Aspect = Aspect.AspectFill;
            _photo.IsOpaque = true;
        }

        /// <summary>
        /// Recomputes the height from the current Height without changing _originalHeight, so a
        /// later delta update still starts from the bound height.
        /// </summary>
        public void UpdatePhotoHeight()
        {
            _photo.HeightRequest = Height - PhotoPadding * 2 - _photoHeightSubtraction;
        }

        /// <summary>
        /// Not cumulative: with _originalHeight at 530, a delta of 30 gives 500, and then a delta
        /// of 10 gives 520.
        /// </summary>
        public void UpdatePhotoHeight(double delta)
        {
            _photo.HeightRequest = _originalHeight - delta;
        }

        /// <summary>
        /// Proportional X places the fixed 150 by 50 box at (parentWidth - 150) * 0.1, which is 25
        /// for a 400-wide card; it is tilted -20 degrees and starts at opacity 0.
        /// </summary>
        private Frame _LikeView(string text)
        {
            var frame = new Frame
            {
                BorderColor = ColorLike,
                BackgroundColor = Color.Transparent,
                Padding = new Thickness(10, 0),
                CornerRadius = 10,
                Rotation = -20,
                Opacity = 0,
            };

            var label = new Label
            {
                Text = text ?? Translation.T("Susitikim!"),
                TextColor = ColorLikeText,
                BackgroundColor = Color.Transparent,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 27,
            };

            frame.Content = label;

            AbsoluteLayout.SetLayoutBounds(frame, new Rectangle(.1, .2, 150, 50));
            AbsoluteLayout.SetLayoutFlags(frame, AbsoluteLayoutFlags.PositionProportional);

            return frame;
        }

        /// <summary>
        /// This mirrors the like label: at X 0.9 a 400-wide card puts it at (400 - 150) * 0.9 =
        /// 225, tilted +20 degrees and also starting at opacity 0.
        /// </summary>
        private Frame _NopeView(string text)
        {
            var frame = new Frame
            {
                BorderColor = ColorNope,
                BackgroundColor = Color.Transparent,
                Padding = new Thickness(10, 0),
                CornerRadius = 10,
                Rotation = 20,
                Opacity = 0,
            };

            var label = new Label
            {
                Text = text ?? Translation.T("Ne"),
                TextColor = ColorNopeText,
                BackgroundColor = Color.Transparent,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 27,
            };

            frame.Content = label;

            AbsoluteLayout.SetLayoutBounds(frame, new Rectangle(.9, .2, 150, 50));
            AbsoluteLayout.SetLayoutFlags(frame, AbsoluteLayoutFlags.PositionProportional);

            return frame;
        }

        /// <summary>
        /// Stores the handle that OnBindingContextChanged dereferences, so this must run in the
        /// constructor before any binding happens.
        /// </summary>
        private View _PhotoCountView()
        {
            _photoCountView = CreatePhotoCountView();
            return _photoCountView.Frame;
        }

        private View _MessageView()
        {
            _messageView = CreateMessageView();
            return _messageView.Frame;
        }

        /// <summary>
        /// The frame is centered near the bottom (Y 0.99) at 90% of the parent width with auto
        /// height; the 122-unit bottom margin lifts it, and the background is black at 0.4 alpha.
        /// </summary>
        public static MessageView CreateMessageView()
        {
            var label = new Label()
            {
                Style = ContentLabelStyle(),
                Margin = 0,
                FontAttributes = FontAttributes.None,
                TextColor = Xamarin.Forms.Color.White
            };

            var frame = new Frame
            {
                HasShadow = false,
                Margin = new Thickness(30, 0, 30, 122),
                CornerRadius = 6,
                Padding = 15,
                BackgroundColor = Xamarin.Forms.Color.FromRgba(0, 0, 0, .4),
                Content = new StackLayout { Children = { label } },
                HorizontalOptions = LayoutOptions.Center,
                BorderColor = Color.Transparent,
            };

            AbsoluteLayout.SetLayoutBounds(frame, new Rectangle(.5, .99, .9, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(frame, AbsoluteLayoutFlags.WidthProportional | AbsoluteLayoutFlags.PositionProportional);

            return new MessageView
            {
                Frame = frame,
                Label = label,
            };
        }

        /// <summary>
        /// Placed near the top-right corner (0.95, 0.03) and sized to its content: a 20 by 20 photo
        /// icon followed by the count label.
        /// </summary>
        public static PhotoCountView CreatePhotoCountView()
        {
            var label = new Label
            {
                Style = ContentLabelStyleH4(),
                FontAttributes = FontAttributes.None,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Xamarin.Forms.Color.White
            };

            var frame = new Frame
            {
                HasShadow = false,
                CornerRadius = 12,
                Padding = 12,
                BackgroundColor = Xamarin.Forms.Color.FromRgba(0, 0, 0, .4),
                Content =
                    new StackLayout
                    {
                        Spacing = 2,
                        VerticalOptions = LayoutOptions.Center,
                        Orientation = StackOrientation.Horizontal,
                        Children =
                        {
                            {
                                new AppImage
                                {
                                    WidthRequest = 20, HeightRequest = 20, Source = "ico_photo_white.png",
                                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                                    VerticalOptions = LayoutOptions.CenterAndExpand,
                                    BackgroundColor = Color.Transparent
                                }
                            },
                            label
                        }
                    },
                BorderColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Center
            };

            AbsoluteLayout.SetLayoutBounds(frame, new Rectangle(.95, .03, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(frame, AbsoluteLayoutFlags.PositionProportional);

            return new PhotoCountView
            {
                Frame = frame,
                Label = label,
            };
        }

        /// <summary>
        /// A null position defaults to (0.06, 0.03) as proportional coordinates. The status
        /// indicators and the verification badge all start hidden, so the caller decides which to
        /// show.
        /// </summary>
        public static NameView CreateNameView(Point? titlePosition)
        {
            if (!titlePosition.HasValue)
            {
                titlePosition = new Point(0.06, 0.03);
            }

            var onlineIndicator = new Ellipse
            {
                WidthRequest = 10,
                HeightRequest = 10,
                Fill = new SolidColorBrush(StatusIndicatorOnline),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                IsVisible = false,
                Margin = new Thickness(0, 6, 0, 0)
            };

            var idleIndicator = new Ellipse
            {
                WidthRequest = 10,
                HeightRequest = 10,
                Fill = new SolidColorBrush(StatusIndicatorSleeping),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                IsVisible = false,
                Margin = new Thickness(0, 6, 0, 0)
            };

            var verifyIndicator = new AppImage
            {
                Aspect = Aspect.AspectFill,
                IsOpaque = true,
                WidthRequest = 18,
                HeightRequest = 18,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 1, 0, 0),
                Source = "ico_verify.png",
                IsVisible = false,
            };

            var nameLabel = new Label()
            {
                Style = ContentLabelStyleH4(),
                FontAttributes = FontAttributes.None,
                TextColor = Xamarin.Forms.Color.White,
                LineHeight = 1,
            };

            var locationLabel = new Label
            {
                Style = ContentLabelStyleH5(),
                FontAttributes = FontAttributes.None,
                TextColor = Xamarin.Forms.Color.White,
                LineHeight = 1,
            };

            // The horizontal row holds the idle dot, the online dot, the stacked name and location
            // labels, and then the badge; hidden dots take no space, so the text shifts left when
            // neither is shown.
            var frame = new Frame
            {
                HasShadow = false,
                CornerRadius = 12,
                Padding = 12,
                BackgroundColor = Xamarin.Forms.Color.FromRgba(0, 0, 0, .4),
                Content = new StackLayout
                {
                    VerticalOptions = LayoutOptions.Start,
                    Orientation = StackOrientation.Horizontal,
                    Children =
                    {
                        idleIndicator,
                        onlineIndicator,

                        new StackLayout
                        {
                            Children =
                            {
                                nameLabel,
                                locationLabel,
                            },
                            Orientation = StackOrientation.Vertical,
                            Spacing = 0,
                        },

                        verifyIndicator,
                    }
                },
                BorderColor = Color.Transparent,
            };

            AbsoluteLayout.SetLayoutBounds(frame, new Rectangle(titlePosition.Value.X, titlePosition.Value.Y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(frame, AbsoluteLayoutFlags.PositionProportional);

            return new NameView
            {
                Frame = frame,
                NameLabel = nameLabel,
                LocationLabel = locationLabel,
                OnlineIndicator = onlineIndicator,
                IdleIndicator = idleIndicator,
                VerificationIndicator = verifyIndicator
            };
        }

        /// <summary>
        /// The default is applied here before CreateNameView is called, and the returned handle is
        /// kept in _nameView for binding.
        /// </summary>
        private View _NameView(Point? titlePosition)
        {
            if (!titlePosition.HasValue)
            {
                titlePosition = new Point(0.06, 0.03);
            }

            _nameView = CreateNameView(titlePosition);
            return _nameView.Frame;
        }

        /// <summary>
        /// Pairs the frame placed in the layout with the label that binding updates.
        /// </summary>
        public class PhotoCountView
        {
            public Frame Frame { get; set; }

            public Label Label { get; set; }
        }

        /// <summary>
        /// Pairs the message frame, whose visibility binding toggles, with its label.
        /// </summary>
        public class MessageView
        {
            public Frame Frame { get; set; }

            public Label Label { get; set; }
        }

        /// <summary>
        /// Holds every element of the name overlay that OnBindingContextChanged reaches into, along
        /// with the frame that receives the profile tap recognizer.
        /// </summary>
        public class NameView
        {
            public Frame Frame { get; set; }

            public Label NameLabel { get; set; }

            public Label LocationLabel { get; set; }

            public Ellipse OnlineIndicator { get; set; }

            public Ellipse IdleIndicator { get; set; }

            public AppImage VerificationIndicator { get; set; }
        }
    }
}
