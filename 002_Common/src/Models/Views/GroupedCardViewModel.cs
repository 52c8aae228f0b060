/*
 * Draws a rounded card whose content row pairs a check icon with the caller's view, optionally
 * topped by a coloured header tab that holds the title. Colours are applied through Update. Select
 * and Reset call Update to switch between a danger-coloured, red-checked state and the colours
 * given at construction.
 */
using PancakeView = Xamarin.Forms.PancakeView.PancakeView;
using Xamarin.Forms;

namespace Common.Models.Views
{
    internal sealed class GroupedCardViewModel : AbsoluteLayout
    {
        public const double RadiusValue = 6;
        
        private const string DefaultImage = "ico_check_empty.png";
        
        private readonly Color _bgColor;
        private readonly Color _textColor;
        private readonly AppImage _image;
        private readonly Label _headerLabel;
        private readonly PancakeView _header;
        private readonly PancakeView _content;

        public GroupedCardViewModel(string title, View view, Color bgColor, Color textColor)
        {
            _image = new AppImage { Source = DefaultImage, WidthRequest = 25, HeightRequest = 25 };
            _headerLabel = new Label { Style = StyleKit.ContentLabelStyleH5(), HorizontalTextAlignment = TextAlignment.Center, };
            _header = new PancakeView { CornerRadius = new CornerRadius(RadiusValue, RadiusValue, 0, 0), Padding = new Thickness(0, 5), VerticalOptions = LayoutOptions.CenterAndExpand };
            _content = new PancakeView { CornerRadius = RadiusValue, Padding = 15, BackgroundColor = ColorPalette.White.Background, Border = new Xamarin.Forms.PancakeView.Border { Thickness = Device.RuntimePlatform == Device.iOS ? 3 : 6 } };
            
            _bgColor = bgColor;
            _textColor = textColor;

            // A null or empty title hides the tab and gives the card four rounded corners with no
            // top margin.
            var hasHeader = !string.IsNullOrEmpty(title);

            _headerLabel.Text = title;

            _header.Content = _headerLabel;
            _header.IsVisible = hasHeader;

            // With a header, the top-left corner is square so the card joins the tab above it.
            _content.CornerRadius = hasHeader ? new CornerRadius(0, RadiusValue, RadiusValue, RadiusValue) : new CornerRadius(RadiusValue);
            // Pushes the card down by slightly less than the 30-unit tab height, so the tab
            // overlaps the card's top border.
            _content.Margin = new Thickness(0, !hasHeader ? 0 : 30 - (Device.RuntimePlatform == Device.iOS ? 3 : 4), 0, 0);
            _content.Content = _Content(view);
            
            Update(bgColor, textColor, DefaultImage);

            // The tab is 150 by 30 at proportional position 0,0, the top-left corner. The card
            // fills the whole layout, offset by its margin.
            SetLayoutBounds(_header, new Rectangle(0, 0, 150, 30));
            SetLayoutFlags(_header, AbsoluteLayoutFlags.PositionProportional);
            SetLayoutBounds(_content, new Rectangle(1, 1, 1, 1));
            SetLayoutFlags(_content, AbsoluteLayoutFlags.All);

            // The card is added first so the tab draws on top of it.
            Children.Add(_content);
            Children.Add(_header);
        }

        /// <summary>
        /// The border colour matches the header background, so the tab and the card outline look
        /// like one piece.
        /// </summary>
        public void Update(Color bgColor, Color textColor, string image)
        {
            _headerLabel.TextColor = textColor;
            _header.BackgroundColor = bgColor;
            _content.Border.Color = bgColor;
            _image.Source = image;
        }
        
        public void Select()
        {
            Update(StyleKit.DangerBackgroundColor, StyleKit.DangerTextColor, "ico_check_red.png");
        }
        
        public void Reset()
        {
            Update(_bgColor, _textColor, DefaultImage);
        }

        /// <summary>
        /// The auto column keeps the icon at its 25-unit size, and the star column gives the rest
        /// of the width to the caller's view.
        /// </summary>
        private View _Content(View view)
        {
            var grid = new Grid { HorizontalOptions = LayoutOptions.FillAndExpand };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            grid.Children.Add(_image);
            grid.Children.Add(view, 1, 0);
            
            return grid;
        }
    }
}
