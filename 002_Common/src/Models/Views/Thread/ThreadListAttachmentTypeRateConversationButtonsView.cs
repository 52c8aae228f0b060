/*
 * Builds a system bubble that asks the user to rate the conversation, with one button for each
 * ConversationRating value. Both buttons sit in one shared horizontal row, so a single click hides
 * the whole row.
 */
using System;

using Xamarin.Forms;

using Common.DataModels;
using Common.Models.Locale;

namespace Common.Models.Views.Thread
{
    internal class ThreadListAttachmentTypeRateConversationButtonsView : BaseThreadListView
    {
        /// <summary>
        /// A system bubble asking for an anonymous rating, with a friendly and an unfriendly
        /// button; either one reports its rating through rateCallback and hides the buttons.
        /// </summary>
        public ThreadListAttachmentTypeRateConversationButtonsView(ThreadListItem item, Action<ConversationRating> rateCallback) : base(false, false, true)
        {
            // Both click handlers capture this row, so hiding it removes both buttons at once and
            // only one rating can be given from this view.
            var buttons = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Horizontal
            };

            buttons.Children.Add(Button("btn_thumb_up.png", Translation.T("Draugiškas"), (sender, args) =>
            {
                // The row is hidden before the callback runs, so it disappears even when
                // rateCallback is null.
                buttons.IsVisible = false;
                rateCallback?.Invoke(ConversationRating.Good);
            }));

            buttons.Children.Add(Button("btn_thumb_down.png", Translation.T("Nedraugiškas"), (sender, args) =>
            {
                buttons.IsVisible = false;
                rateCallback?.Invoke(ConversationRating.Bad);
            }));

            Content = new StackLayout
            {
                Children =
                {
                    TextLabel(Translation.T("Anonimiškai įvertink bendravimą su šiuo nariu:"), CellTextColor(false)),
                    buttons
                }
            };
        }

        /// <summary>
        /// Both rating buttons get the same 32 by 32 icon, the danger colours and a margin with no
        /// bottom spacing; only the image, text and handler differ.
        /// </summary>
        static View Button(string imageName, string text, EventHandler clicked)
        {
            return AppButton.ImageText(
                imageName,
                text,
                new Size(32, 32),
                clicked,
                StyleKit.DangerBackgroundColor,
                StyleKit.DangerTextColor,
                null,
                "ButtonImageText",
                margin: new Thickness(10, 10, 10, 0));
        }
    }
}
