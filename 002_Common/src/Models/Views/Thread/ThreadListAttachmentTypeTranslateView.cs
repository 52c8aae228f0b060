/*
 * Renders a text message together with its translation. In the default locale, only item.Message
 * is shown. Otherwise the main label shows item.Attachment, and unless the message is quoted, a
 * translate icon beside it toggles a hidden bubble holding item.Message. Gesture callbacks and
 * padding are applied last, so the quoted non-default path, which returns early, gets neither.
 */
using System;
using Common.DataModels;
using Common.Extensions;
using Common.Models.Locale;
using Xamarin.Forms;
using Common.Helpers;

namespace Common.Models.Views.Thread
{
    class ThreadListAttachmentTypeTranslateView : BaseThreadListView
    {
        public ThreadListAttachmentTypeTranslateView(ThreadListItem item, bool isMe, bool quoted,
            Action longPressedCallback, Action doubleClickCallback) : base(isMe, quoted, false)
        {
            Helpers.Reports.Assert(item != null, typeof(ThreadListAttachmentTypeTranslateView), nameof(ThreadListAttachmentTypeTranslateView), "item == null");
            if (item == null)
                return;

            // Only Message is checked here. In a non-default locale the main label takes its text
            // from Attachment instead.
            if (string.IsNullOrEmpty(item.Message))
                return;

            var textColor = CellTextColor(isMe);
            // Picks the text for the main label: item.Message in the default locale,
            // item.Attachment otherwise.
            var messageLabel = TextLabel(Common.Helpers.Media.Message(Translation.IsLocaleDefault ? item.Message : item.Attachment), textColor, quoted);

            if (Translation.IsLocaleDefault)
            {
                var stack = new StackLayout { HorizontalOptions = LayoutOptions.Start };
                stack.Children.Add(messageLabel);

                Content = stack;
            }
            else
            {
                // IsLocaleDefault was false at the branch above, so this normally takes
                // item.Message, the counterpart to whatever messageLabel shows.
                var translationLabel = TextLabel(Common.Helpers.Media.Message(Translation.IsLocaleDefault ? item.Attachment : item.Message), textColor, quoted);

                if (quoted)
                {
                    var stack = new StackLayout { HorizontalOptions = LayoutOptions.Start };
                    stack.Children.Add(messageLabel);

                    Content = stack;
                    return;
                }
                else
                {
                    // Gives the hidden bubble the opposite side's text color; the Frame below uses
                    // the opposite background, so the alternate text reads as a separate bubble.
                    translationLabel.TextColor = CellTextColor(!isMe);

                    // Starts hidden; only the translate icon's handler changes IsVisible.
                    var placeholder = new Frame
                    {
                        IsVisible = false,
                        HasShadow = false,
                        Padding = 12,
                        BorderColor = Color.Transparent,
                        CornerRadius = 6,
                        HorizontalOptions = LayoutOptions.Start,
                        BackgroundColor = CellBackgroundColor(!isMe),
                        Content = translationLabel
                    };

                    // Two Auto columns size the message label and the icon to their content and
                    // keep them side by side on a single row.
                    var grid = new Grid
                    {
                        HorizontalOptions = LayoutOptions.Start,
                        ColumnSpacing = 10,
                        RowSpacing = 0,
                        RowDefinitions = { new RowDefinition { Height = GridLength.Star } },
                        ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Auto }, new ColumnDefinition { Width = GridLength.Auto } }
                    };

                    // Uses the white icon on the sender's own cells. Each tap flips the
                    // placeholder's visibility, so a second tap hides it again.
                    var image = AppButton.Image(isMe ? "ico_translate_white.png" : "ico_translate.png", (sender, args) => { placeholder.IsVisible = !placeholder.IsVisible; }, 20, 20);

                    grid.Children.Add(messageLabel, 0, 0);
                    grid.Children.Add(image, 1, 0);

                    var stack = new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.Start,
                        Children = { grid, placeholder }
                    };

                    Content = stack;
                }
            }

            // Null callbacks are left unsubscribed, so those gestures have no effect on this view.
            if (longPressedCallback != null)
                LongPressing += (sender, args) => { longPressedCallback(); };

            if (doubleClickCallback != null)
                DoubleTapped += (sender, args) => { doubleClickCallback(); };


            Padding = new Thickness(12, 8, 12, 10);

        }
    }
}
