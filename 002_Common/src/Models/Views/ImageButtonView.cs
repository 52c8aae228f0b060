/*
 * Shows an icon and a title inside a rounded frame, stacked vertically or side by side, coloured
 * blue while active and grey otherwise. The public constructor builds the content once, with
 * Handler as its tap handler. A tap is passed to the main thread and reaches Handler, which acts
 * only while the button is active. It replaces the content with an inactive copy and then runs the
 * callback, so the callback fires at most once per instance and later taps do nothing.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Common.Models.Views
{
    internal class ImageButtonView : StackLayout
    {
        /// <summary>
        /// For subclasses: sets the default orientation but adds no children and leaves the
        /// callback null.
        /// </summary>
        protected ImageButtonView()
        {
            _contentOrientation = ImageButtonViewContentOrientation.Vertical;
        }

        public ImageButtonView(string title, string icon, bool active, Action callback = null,
            ImageButtonViewContentOrientation contentOrientation = ImageButtonViewContentOrientation.Vertical)
        {
            _callback = callback;

            // The assignments inside the call store the title, icon and state in fields so Handler
            // can rebuild the same content later.
            Children.Add(Content(_title = title, _icon = icon, _active = active, Handler, contentOrientation));

            // Content has already received the orientation as an argument; this field is read only
            // when Handler rebuilds the content.
            _contentOrientation = contentOrientation;
        }

        private void Handler(object sender, EventArgs eventArgs)
        {
            if (!_active)
            {
                return;
            }

            // Clearing first keeps a single frame as the only child; otherwise the inactive copy
            // would appear next to the old one.
            if (Children.Any())
            {
                Children.Clear();
            }

            // _active is set to false before Content runs, so the new frame uses the inactive
            // colours and the next tap returns early.
            Children.Add(Content(_title, _icon, _active = false, Handler, _contentOrientation));

            _callback?.Invoke();
        }

        /// <summary>
        /// Builds a new frame on every call; active picks the text and background colours, and
        /// handler is wired to a tap on the inner layout rather than on the frame.
        /// </summary>
        protected static View Content(string title, string icon, bool active, EventHandler handler,
            ImageButtonViewContentOrientation contentOrientation = ImageButtonViewContentOrientation.Vertical)
        {
            StackLayout itemLayout;

            if (contentOrientation == ImageButtonViewContentOrientation.Vertical)
            {
                itemLayout = new StackLayout
                {
                    Padding = 5,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };

                itemLayout.Children.Add(new AppImage
                {
                    WidthRequest = 40,
                    HeightRequest = 40,
                    Aspect = Aspect.AspectFit,
                    Source = icon,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    BackgroundColor = Color.Transparent
                });

                itemLayout.Children.Add(new Label
                {
                    Style = StyleKit.ContentLabelStyleH6(),
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    TextColor = active ? GameButtonActiveColor.Text : GameButtonInactiveColor.Text,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Text = title
                });
            }
            else
            {
                itemLayout = new StackLayout
                {
                    Padding = 15,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal
                };

                itemLayout.Children.Add(new AppImage
                {
                    WidthRequest = 40,
                    HeightRequest = 40,
                    Aspect = Aspect.AspectFit,
                    Source = icon,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    BackgroundColor = Color.Transparent
                });

                itemLayout.Children.Add(new Label
                {
                    Style = StyleKit.ContentLabelStyleH6(),
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    TextColor = active ? GameButtonActiveColor.Text : GameButtonInactiveColor.Text,
                    VerticalOptions = LayoutOptions.Center,
                    Text = title,
                    FontSize = 16
                });
            }

            // The handler is invoked with the inner layout as sender and empty event args.
            itemLayout.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = SingleRunCommand.Create(() => ExtendedMainThread.BeginInvokeOnMainThread(() => handler?.Invoke(itemLayout, EventArgs.Empty)))
            });

            var frameBackgroundColor = active ? GameButtonActiveColor.Background : GameButtonInactiveColor.Background;

            var frame = new Frame
            {
                Padding = 0,
                HasShadow = false,
                CornerRadius = 6,
                BackgroundColor = frameBackgroundColor,
                Content = itemLayout
            };

            return frame;
        }

        /// <summary>
        /// Colour pairs whose Text and Background members are used for the active and inactive
        /// states.
        /// </summary>
        private static readonly ColorPaletteColor GameButtonActiveColor = ColorPalette.Blue;
        private static readonly ColorPaletteColor GameButtonInactiveColor = ColorPalette.Grey400;

        private readonly Action _callback;
        private readonly string _icon;
        private readonly string _title;
        private bool _active;
        private readonly ImageButtonViewContentOrientation _contentOrientation;
    }
}
