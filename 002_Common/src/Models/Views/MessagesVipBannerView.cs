/*
 * Renders a VIP upsell banner, hidden until Update is called with a visible stage. The constructor
 * only stores the callbacks. Each Update that is not Hidden rebuilds the whole grid, picking the
 * text by banner stage and, for the first stage, by the member's Sex. The layout has three rows:
 * the text, the actions and a divider. Android places a close icon beside the text, while other
 * platforms add a dismiss button next to the VIP button. Both dismiss paths hand the banner itself
 * to the close callback.
 */
using System;
using System.Linq;
using Common.DataModels;
using Common.Models;
using Common.Models.Locale;
using Xamarin.Forms;

namespace Common.Models.Views
{
    public class MessagesVipBannerView : Grid
    {
        private const double PaddingValue = 20;

        /// <summary>
        /// _callback fires from the VIP button, and _closeCallback receives this instance from
        /// either dismiss control.
        /// </summary>
        private readonly Action _callback;
        private readonly Action<MessagesVipBannerView> _closeCallback;

        public MessagesVipBannerView(Action callback, Action<MessagesVipBannerView> closeCallback)
        {
            IsVisible = false;
            _callback = callback;
            _closeCallback = closeCallback;
        }


        public void Update(MessagesVipBanner type, MemberListItem user)
        {
            // Hidden returns without touching visibility, so it does not hide a banner already
            // shown; Hide does that.
            if (type == MessagesVipBanner.Hidden) return;

            RowSpacing = 15;
            BackgroundColor = StyleKit.ContentBackgroundColor;
            IsVisible = true;

            // Stays null for any stage other than First and Second, which leaves the label without
            // text.
            FormattedString text = null;

            switch (type) {
                case MessagesVipBanner.First:
                    FormattedString vip1Male = new FormattedString {
                        Spans = {
                            new Span { Text = Translation.T("Deja, bet tavo išsiųsta žinutė liks neperskaityta ir nesulauksi atsakymo."), FontAttributes = FontAttributes.Bold },
                            new Span { Text = " " },
                            new Span { Text = Translation.T("Ši narė gauna labai daug žinučių, todėl tavo žinutė gali pasimesti ilgame žinučių sąraše tarp kitų vaikinų, kadangi pirmiausiai yra rodomos žinutės nuo VIP narių. Tapk VIP nariu ir tavo žinutė bus pastebėta!") }
                        }
                    };
                    FormattedString vip1Female = new FormattedString {
                        Spans = {
                            new Span { Text = Translation.T("Deja, bet tavo išsiųsta žinutė liks neperskaityta ir nesulauksi atsakymo."), FontAttributes = FontAttributes.Bold },
                            new Span { Text = " " },
                            new Span { Text = Translation.T("Šis narys gauna labai daug žinučių, todėl tavo žinutė gali pasimesti ilgame žinučių sąraše tarp kitų merginų, kadangi pirmiausiai yra rodomos žinutės nuo VIP narių. Tapk VIP nariu ir tavo žinutė bus pastebėta!") }
                        }
                    };

                    // A Sex of 1 picks vip1Male, and every other value, including 0, picks
                    // vip1Female.
                    text = user.Sex == 1 ? vip1Male : vip1Female;
                    break;
                case MessagesVipBanner.Second:
                    text = new FormattedString {
                        Spans = {
                            new Span { Text = Translation.T("Deja, tavo žinutės vis dar neperskaitė."), FontAttributes = FontAttributes.Bold },
                            new Span { Text = " " },
                            new Span { Text = Translation.T("Tapk VIP ir pakelk savo žinutę į aukščiausias pozicijas, tokiu būdu ji bus pastebėta.") }
                        }
                    };
                    break;
            }

            // Children and the row and column definitions are cleared so that repeated Update
            // calls replace the layout instead of stacking it.
            if (Children.Any()) Children.Clear();
            RowDefinitions.Clear();
            ColumnDefinitions.Clear();

            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            if (Device.RuntimePlatform == Device.Android) {
                // The nested grid gives the text a star column and the close icon an auto column,
                // so the icon sits at the right edge.
                var label = new Grid {
                    Margin = new Thickness(PaddingValue, PaddingValue, PaddingValue, 0),
                    RowDefinitions = { new RowDefinition { Height = GridLength.Auto } },
                    ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Star }, new ColumnDefinition { Width = GridLength.Auto } }
                };
                var closeButton = AppButton.Image("ico_cancel.png", (sender, args) => _closeCallback?.Invoke(this), 25, 25, "ImageButton", null, null, 1000);
                closeButton.VerticalOptions = LayoutOptions.Start;
                label.Children.Add(new Label { FormattedText = text, TextColor = StyleKit.ContentTextColor }, 0, 0);
                label.Children.Add(closeButton, 1, 0);
                Children.Add(label);

                SetRow(label, 0);

                var button = AppButton.Danger(Translation.T("Tapk VIP nariu!"), (s, e) => _callback?.Invoke());
                button.Margin = new Thickness(PaddingValue, 0);
                Children.Add(button);
                SetRow(button, 1);
            }
            else {
                var label = new Label { FormattedText = text, TextColor = StyleKit.ContentTextColor, Margin = new Thickness(PaddingValue, PaddingValue, PaddingValue, 0) };
                Children.Add(label);
                SetRow(label, 0);

                var button = AppButton.Danger(Translation.T("Tapk VIP nariu!"), (s, e) => _callback?.Invoke());
                var cancelButton = AppButton.Default(Translation.T("Nedomina"), (sender, args) => _closeCallback?.Invoke(this));
                // The dismiss button is placed before the VIP button in the horizontal row.
                var stackLayout = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { cancelButton, button }, Margin = new Thickness(PaddingValue, 0) };
                Children.Add(stackLayout);
                SetRow(stackLayout, 1);
            }

            // The 1-unit light grey line in the third row separates the banner from the content
            // below.
            BoxView boxView = new BoxView { HeightRequest = 1, BackgroundColor = Color.LightGray };
            Children.Add(boxView);
            SetRow(boxView, 2);
        }

        /// <summary>
        /// Only visibility changes here, and the built content stays in place until the next Update
        /// replaces it.
        /// </summary>
        public void Hide()
        {
            IsVisible = false;
        }
    }
}
