/*
 * Provides the shared popup shell: a frame around a two-row grid with a close icon in the top row
 * and a stack in the bottom row that subclasses fill through AddContent. The close icon and
 * subclasses all dismiss through the virtual CloseAsync, so overriding it changes how every popup
 * built on this class closes.
 */
using Common.Extensions;
using Common.Models;
using Common.Models.Views.Popup;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Common.Models.Views.Popup
{
    public class BasePopup : Frame
    {
        private const double PaddingValue = 20;
        private readonly StackLayout _content = new StackLayout();

        protected BasePopup(INavigation navigation)
        {
            // Row 0 is sized to the close icon and row 1 takes all remaining height for the
            // subclass content.
            var grid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            grid.Children.Add(new StackLayout
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Margin = new Thickness(0, 0, 0, 2),
                Children = {
                    AppButton.Image("ico_cancel.png", async (object s, EventArgs e) =>
                    {
                        // Goes through the overridable CloseAsync rather than the navigation
                        // directly, so subclass overrides also apply to the close icon.
                        await CloseAsync(navigation);
                    }, 24, 24)
                }
            }, 0, 0);

            grid.Children.Add(_content, 0, 1);

            Content = grid;
            Padding = PaddingValue;
            Margin = 40;
            BorderColor = Color.LightGray;
            BackgroundColor = StyleKit.ContentBackgroundColor;
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.Center;
            HasShadow = false;
            CornerRadius = 4;
        }

        public virtual async Task CloseAsync(INavigation navigation)
        {
            await navigation.ClosePopupAsync();
        }

        public virtual Task BeforeCloseAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// With clear true (the default) any earlier content is removed first; with false the view
        /// is appended below what is already there.
        /// </summary>
        protected void AddContent(View view, bool clear = true)
        {
            if (clear && _content.Children.Any())
            {
                _content.Children.Clear();
            }

            _content.Children.Add(view);
        }
    }
}
