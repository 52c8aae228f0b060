/*
 * Builds an album tile: a rounded PhotoView that combines a placeholder image, the photo and an
 * overlay line, sized from the base class's calculated width and height. Each time the binding
 * context becomes an AlbumListItem, the image sources are reset from the item's photo and the
 * overlay line is rebuilt from scratch. The overlay takes one of four layouts: a title block, a
 * counter block, a comments-and-like row, or whatever the ActionSheetBlock hook returns.
 * Subclasses supply the buttons through the ActionSheet and ActionSheetBlock hooks, which return
 * empty layouts here.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Common.DataModels;
using Common.Helpers;
using Common.Models.Locale;
using Common.Models.Views;
using Xamarin.Forms;

namespace Common.Models.DataTemplates
{
    public class AlbumListItemDataTemplateViewModel : BaseDataTemplateViewModel
    {
        /// <summary>
        /// Fixed in the constructor and also passed to Media.Gallery and Media.GalleryPlaceholder
        /// when image URLs are built.
        /// </summary>
        private readonly int _width;
        private readonly int _height;

        private readonly string _icon;
        private readonly bool _isMe;
        private readonly bool _hideTitle;
        private readonly bool _hideIcons;
        /// <summary>
        /// The caller's dictionary is held by reference and handed to every Like button this tile
        /// builds.
        /// </summary>
        private readonly Dictionary<long, string> _totalLikesCache;
        private readonly Action<AlbumListItem> _commentsCallback;
        private readonly bool _translateTitle;

        /// <summary>
        /// Both images are created once per tile and reused on every rebinding; only their Source
        /// changes.
        /// </summary>
        private readonly AppImage _photo = new AppImage()
        {
            BackgroundColor = Color.Transparent,
            Aspect = Aspect.AspectFill,
            IsOpaque = true
        };

        private readonly AppImage _photoPlaceholder = new AppImage()
        {
            BackgroundColor = StyleKit.NavigationBackgroundColor,
            Aspect = Aspect.AspectFill,
            IsOpaque = true
        };

        /// <summary>
        /// Overlay container handed to PhotoView; its children are cleared and rebuilt on every
        /// binding change.
        /// </summary>
        private readonly StackLayout _line = new StackLayout();

        public AlbumListItemDataTemplateViewModel(Size screenSize, int size, string icon, bool isMe,
            bool hideTitle, bool hideIcons, Dictionary<long, string> totalLikesCache, Action<AlbumListItem> commentsCallback, bool translateTitle = true) : base(StyleKit.ContentBackgroundColor, screenSize, size, 1)
        {
            _icon = icon;
            _isMe = isMe;
            _hideTitle = hideTitle;
            _hideIcons = hideIcons;
            _totalLikesCache = totalLikesCache;
            _commentsCallback = commentsCallback;
            _translateTitle = translateTitle;

            // Convert.ToInt32 rounds a double to the nearest integer, with halves going to the
            // even neighbour, so 120.5 becomes 120 and 121.5 becomes 122.
            _width = Convert.ToInt32(CalculatedWidth);
            _height = Convert.ToInt32(CalculatedHeight);

            var photo = new PhotoView(_photo, _photoPlaceholder,_line,
                0.6, 0.4)
            {
                WidthRequest = _width,
                HeightRequest = _height
            };

            Children.Add(Rounded(photo));
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // A null or non-AlbumListItem context returns early and leaves the previous image and
            // overlay in place.
            if (!(BindingContext is AlbumListItem item))
                return;

            _PhotoBindingContextChanged(item);
            _LineBindingContextChanged(item);
        }

        private void _PhotoBindingContextChanged(AlbumListItem item)
        {
            // Both sources are cleared first, so a reused tile does not keep showing the previous
            // item's image while the new one loads.
            _photoPlaceholder.Source = _photo.Source = null!;

            // For locked albums the item's own Photo is overwritten with a lock image chosen by
            // Sex. Because the item object itself is changed, later readers of item.Photo see the
            // lock image.
            if (
                item.Type == AlbumPermissionType.NeedPermission ||
                item.Type == AlbumPermissionType.RequestSent ||
                item.Type == AlbumPermissionType.RequestDenied
            )
            {
                item.Photo = Media.AlbumLockedImg(item.Sex);
            }
             else if (item.Type == AlbumPermissionType.NeedToPay)
            {
                item.Photo = Media.AlbumLockedPayImg(item.Sex);
            }

            // A relative photo is expanded through Media.Gallery at tile size with "profile". An
            // absolute one is used after FixSchema, and the placeholder follows the same rule
            // through GalleryPlaceholder.
            var url = !Media.IsAbsolute(StringHelpers.FixSchema(item.Photo)) ? Media.Gallery(item.Photo, _width, _height, "profile") : StringHelpers.FixSchema(item.Photo);
            var urlPlaceholder = Media.IsAbsolute(StringHelpers.FixSchema(item.Photo))
                ? StringHelpers.FixSchema(item.Photo)
                : Media.GalleryPlaceholder(item.Photo, _width, _height);

            _photoPlaceholder.Source = ImageSource.FromUri(new Uri(urlPlaceholder));
            _photo.Source = ImageSource.FromUri(new Uri(url));
        }

        private void _LineBindingContextChanged(AlbumListItem item)
        {
            if (_line.Children.Any())
            {
                _line.Children.Clear();
            }

            // Title layout, for a non-empty title that is not hidden: a row with an optional total
            // counter, a privacy icon on the owner's albums that are not Allowed, and the
            // ActionSheet hook, with the title label below. The return keeps the other layouts
            // from being added.
            if (!string.IsNullOrEmpty(item.Title) && !_hideTitle)
            {
                var text = new Label()
                {
                    Text = _translateTitle ? Translation.T(item.Title) : item.Title,
                    Style = StyleKit.ContentLabelStyleH5(),
                    TextColor = ColorPalette.White.Background,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    LineBreakMode = LineBreakMode.WordWrap,
                };

                var info = new StackLayout()
                {
                    Margin = new Thickness(5, 0, 5, 5)
                };

                var container = new StackLayout()
                {
                    Spacing = 5,
                    Orientation = StackOrientation.Horizontal,
                };

                if (item.Total.HasValue)
                {
                    container.Children.Add(AlbumListButton.Block(_icon, item.Total.ToString()));
                }

                if (_isMe && item.Type != AlbumPermissionType.Allowed)
                {
                    container.Children.Add(RoundedDarker(new AppImage()
                        {
                            WidthRequest = 15,
                            Source = ImageSource.FromFile(Media.GalleryPrivacyImg(item.Type)),
                            BackgroundColor = Color.Transparent,
                            HorizontalOptions = LayoutOptions.End,
                            VerticalOptions = LayoutOptions.Center
                        }
                    ));
                }

                container.Children.Add(ActionSheet(item));

                info.Children.Add(container);

                if (!string.IsNullOrEmpty(item.Title))
                {
                    info.Children.Add(RoundedDarker(text));
                }

                _line.Children.Add(info);

                return;
            }

            // Counter layout, used when there is no shown title: the total next to the
            // ActionSheetBlock hook, unless icons are hidden.
            if (item.Total.HasValue && !_hideIcons)
            {
                var block = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Margin = new Thickness(5, 0, 5, 5),
                    Spacing = 0
                };

                block.Children.Add(AlbumListButton.Block(_icon, item.Total.ToString()));
                block.Children.Add(ActionSheetBlock(item));

                _line.Children.Add(block);

                return;
            }

            // Comments-and-like row, only for another user's album that has a like or comment
            // count and icons shown. A null _commentsCallback makes the comments tap do nothing.
            if (!_isMe)
            {
                if (item.TotalLikes.HasValue || item.TotalComments.HasValue)
                {
                    if (!_hideIcons)
                    {
                        var container = new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            Margin = new Thickness(5, 0, 5, 5)
                        };

                        container.Children.Add(new StackLayout
                        {
                            HorizontalOptions = LayoutOptions.Start,
                            Children =
                            {
                                AlbumListButton.Comments(item, () =>
                                {
                                    _commentsCallback?.Invoke(item);
                                })
                            }
                        });

                        container.Children.Add(new StackLayout
                        {
                            HorizontalOptions = LayoutOptions.EndAndExpand,
                            Children =
                            {
                                AlbumListButton.Like(item, AlbumListButton.ButtonSize.Normal, _totalLikesCache)
                            }
                        });

                        _line.Children.Add(container);

                        return;
                    }
                }
            }

            // Fallback, also reached whenever _hideIcons stops the earlier layouts: only the
            // ActionSheetBlock hook, which is empty unless a subclass overrides it.
            _line.Children.Add(ActionSheetBlock(item));
        }

        /// <summary>
        /// Hook for the counter and fallback layouts; returning an empty layout here leaves that
        /// part of the overlay blank.
        /// </summary>
        protected virtual StackLayout ActionSheetBlock(AlbumListItem item)
        {
            return new StackLayout();
        }

        /// <summary>
        /// Hook for the button row of the title layout; empty by default.
        /// </summary>
        protected virtual StackLayout ActionSheet(AlbumListItem item)
        {
            return new StackLayout();
        }
    }
}
