/*
 * Shows an album item as a square cell sized from the screen width and a span, with a photo, a
 * placeholder and an overlay line held inside a PhotoView. Content is filled in only when the
 * binding context becomes an AlbumListItem: the photo source is set, and the line is rebuilt from
 * the item's title and type. The action controls come from two virtual hooks that return empty
 * layouts here, so subclasses supply the real buttons.
 */
using Common.DataModels;
using Common.Helpers;
using Common.Models.DataTemplates;
using Common.Models.Locale;
using Common.Models.Views;
using System.Linq;
using Xamarin.Forms;

namespace Common.Models.DataTemplates
{
    public class GiftDataTemplateViewModel : BaseDataTemplateViewModel
    {
        /// <summary>
        /// Holds the item's photo; its Source is replaced on each binding context change.
        /// </summary>
        private readonly AppImage _photo = new AppImage
        {
            BackgroundColor = Color.Transparent,
            Aspect = Aspect.AspectFill,
            IsOpaque = true,
        };

        private readonly AppImage _photoPlaceholder = new AppImage
        {
            BackgroundColor = StyleKit.NavigationBackgroundColor,
            Aspect = Aspect.AspectFill,
            IsOpaque = true,
        };

        /// <summary>
        /// Container handed to PhotoView and refilled for every item, so it must be cleared before
        /// new children go in.
        /// </summary>
        private readonly StackLayout _line = new StackLayout();

        /// <summary>
        /// The ratio is left at its default of 1, so the cell height equals its width; for example,
        /// 375 wide with size 3 gives 125 × 125.
        /// </summary>
        public GiftDataTemplateViewModel(Size screenSize, int size) : base(StyleKit.ContentBackgroundColor, screenSize, size)
        {
            // Both calculated sizes were already rounded up with Math.Ceiling, so converting them
            // to integers does not change their values.
            var view = new PhotoView(_photo, _photoPlaceholder, _line, 0.6, 0.4, false)
            {
                WidthRequest = System.Convert.ToInt32(CalculatedWidth),
                HeightRequest = System.Convert.ToInt32(CalculatedHeight)
            };

            Children.Add(view);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Any other context returns early, so the photo and line from the previous item stay
            // on screen.
            if (!(BindingContext is AlbumListItem item))
                return;

            _PhotoBindingContextChanged(item);
            _LineBindingContextChanged(item);
        }

        /// <summary>
        /// Passes the photo URL through FixSchema with "http" before using it as the image source.
        /// </summary>
        private void _PhotoBindingContextChanged(AlbumListItem item) => _photo.Source = StringHelpers.FixSchema(item.Photo, "http");

        private void _LineBindingContextChanged(AlbumListItem item)
        {
            // Without clearing, a view that is bound to a new item would stack another line under
            // the old one.
            if (_line.Children.Any())
            {
                _line.Children.Clear();
            }

            // A titled item gets a colored bar with the title and the ActionSheet controls; an
            // untitled one gets only the ActionSheetBlock layout.
            if (!string.IsNullOrEmpty(item.Title))
            {
                // Special albums use red at half opacity; other albums use a darker grey in dark
                // mode and a lighter grey otherwise.
                var bgColor = item.AlbumType == AlbumType.Special
                    ? ColorPalette.Red.Background.MultiplyAlpha(AlphaValue)
                    : PropertyStorage.IsDarkModeEnabled ? ColorPalette.Grey600.Background : ColorPalette.Grey400.Background;

                var line = new StackLayout
                {
                    Spacing = 2,
                    Padding = new Thickness(10, 5),
                    BackgroundColor = bgColor,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };

                var right = new StackLayout
                {
                    Spacing = 5,
                    Orientation = StackOrientation.Horizontal
                };

                if (!string.IsNullOrEmpty(item.Title))
                {
                    line.Children.Add(
                        new Label
                        {
                            Text = Translation.T(item.Title),
                            TextColor = ColorPalette.White.Background,
                            Style = StyleKit.ContentLabelStyleH5(),
                            VerticalTextAlignment = TextAlignment.Center,
                            HorizontalTextAlignment = TextAlignment.Center,
                            LineBreakMode = LineBreakMode.TailTruncation,
                            HorizontalOptions = LayoutOptions.FillAndExpand
                        }
                    );
                }

                right.Children.Add(ActionSheet(item));
                line.Children.Add(right);
                _line.Children.Add(line);
            }
            else
            {
                _line.Children.Add(ActionSheetBlock(item));
            }
        }

        /// <summary>
        /// Hook for the line of an untitled item; it is empty unless a subclass overrides it.
        /// </summary>
        protected virtual StackLayout ActionSheetBlock(AlbumListItem item)
        {
            return new StackLayout();
        }

        /// <summary>
        /// Hook for the controls placed beside the title; it is empty unless a subclass overrides
        /// it.
        /// </summary>
        protected virtual StackLayout ActionSheet(AlbumListItem item)
        {
            return new StackLayout();
        }
    }
}
