/*
 * Renders a chat-thread summary card from the JSON in item.Attachment, parsed as
 * ThreadAttachmentTypeSummary. _Content builds a header and the summary text, and the constructor
 * appends one underlined button per question, which sends that question through callbackMessage.
 * When Rate is set, it also appends a rating block. That block is a single StackLayout that the
 * button handlers rewrite in place. A "no" answer swaps in three reason buttons, while "yes" or
 * any reason swaps in a thank-you label. Each choice is reported to callbackRate as the translated
 * text of the button pressed.
 */
using Common.DataModels;
using Common.Models.Locale;
using Newtonsoft.Json;
using System;
using System.Linq;
using Xamarin.Forms;

namespace Common.Models.Views.Thread
{
    class ThreadListAttachmentTypeSummaryView : BaseThreadListView
    {
        /// <summary>
        /// Parameterless form renders only the header and a fixed translated line of text, with no
        /// questions or rating block.
        /// </summary>
        public ThreadListAttachmentTypeSummaryView()
            : base(false, false, false)
        {

            Content = _Content(Translation.T("Prašome palaukti..."));
        }

        public ThreadListAttachmentTypeSummaryView(ThreadListItem item, Action<string> callbackMessage = null, Action<string> callbackRate = null)
            : base(false, false, false)
        {
            // An empty attachment returns before Content is assigned, so the view shows nothing.
            if (string.IsNullOrEmpty(item.Attachment))
                return;

            // A JSON literal null yields a null object, which skips the whole block and again
            // leaves Content unset.
            var attachment = JsonConvert.DeserializeObject<ThreadAttachmentTypeSummary>(item.Attachment);
            if (attachment != null)
            {
                var stack = _Content(attachment.Summary);

                if (attachment.Questions != null && attachment.Questions.Any())
                {
                    stack.Children.Add(new Label
                    {
                        Text = Translation.T("Spausk ant klausimo, kurį norėtum užduoti:"),
                        Style = StyleKit.ContentLabelStyle(),
                        FontAttributes = FontAttributes.Bold,
                        Margin = new Thickness(0, 10, 0, 5)
                    });

                    var stackRates = new StackLayout { Spacing = 10 };

                    // Each handler captures its own sub, so tapping a button sends exactly that
                    // question's text. When callbackMessage is null, taps do nothing.
                    foreach (var sub in attachment.Questions)
                        stackRates.Children.Add(AppButton.Text(
                            title: sub,
                            handler: (sender, args) => callbackMessage?.Invoke(sub),
                            color: PropertyStorage.IsDarkModeEnabled ? Color.White : StyleKit.PrimaryBackgroundColor,
                            decoration: TextDecorations.Underline
                        ));

                    stack.Children.Add(stackRates);
                }


                if (attachment.Rate)
                    stack.Children.Add(_RateButtons(callbackRate));

                Content = stack;
            }
        }

        private static View _Header()
        {
            var stack = new StackLayout { Orientation = StackOrientation.Horizontal };

            stack.Children.Add(new AppImage
            {
                HeightRequest = 18,
                WidthRequest = 18,
                Source = "ico_notebook.png"
            });

            stack.Children.Add(new Label
            {
                Text = Translation.T("Pokalbio santrauka"),
                Style = StyleKit.ContentLabelStyle(),
                FontSize = 16,
                FontAttributes = FontAttributes.Bold
            });

            return stack;
        }

        /// <summary>
        /// Returns the StackLayout rather than a View so the constructor can keep appending
        /// question and rating children below the header and text.
        /// </summary>
        private static StackLayout _Content(string text)
        {
            var stack = new StackLayout();
            stack.Children.Add(_Header());

            stack.Children.Add(new Label
            {
                Text = text,
                Style = StyleKit.ContentLabelStyle(),
                FontSize = 16
            });

            return stack;
        }

        /// <summary>
        /// Both handlers capture layout, so pressing a button rebuilds this same container instead
        /// of adding a new one.
        /// </summary>
        private static StackLayout _RateButtons(Action<string> callback)
        {
            var textYes = Translation.T("Taip");
            var textNo = Translation.T("Ne");

            var layout = new StackLayout
            {
                Margin = new Thickness(0, 10, 0, 0),
                Children =
                {
                    _RateButtonTitle(),
                }
            };

            layout.Children.Add(
                new HorizontalButtonsView(buttons: new System.Collections.Generic.List<Button> {
                    AppButton.Default(
                        title: textNo,
                        handler: (sender, args) =>
                        {
                            // The callback runs before the swap, so pressing "no" reports textNo
                            // first. A chosen reason is later reported as a second call on the
                            // same callback.
                            callback?.Invoke(textNo);
                            _UpdateRateLayoutButtons(layout, callback);
                        }
                    ),
                    AppButton.Primary(
                        title: textYes,
                        handler: (sender, args) =>
                        {
                            callback?.Invoke(textYes);
                            _UpdateRateLayoutSuccess(layout);
                        }
                    ),
                }, bottomMargin: 30)
            );

            return layout;
        }

        /// <summary>
        /// Replaces the yes/no row with a fresh title and three reason buttons. Each reason reports
        /// its own translated text and then moves to the success state.
        /// </summary>
        private static void _UpdateRateLayoutButtons(StackLayout layout, Action<string> callback)
        {
            // Clear is skipped only when the layout is already empty. The title is added again in
            // either case.
            if (layout.Children.Any())
            {
                layout.Children.Clear();
            }

            layout.Children.Add(_RateButtonTitle());

            // Select captures each string as text, so every button reports its own label, e.g. the
            // second button sends the second translated reason.
            var buttons = new string[] { Translation.T("Neteisingi faktai"), Translation.T("Nereikšmingi faktai"), Translation.T("Nesklandus tekstas") }
                .Select(text => AppButton.Primary(
                    title: text,
                    handler: (sender, args) =>
                    {
                        callback?.Invoke(text);
                        _UpdateRateLayoutSuccess(layout);
                    }
                ))
                .ToList();

            layout.Children.Add(new HorizontalButtonsView(buttons, bottomMargin: 30));
        }

        /// <summary>
        /// Final state: clearing removes every button, so no further rating can be sent from this
        /// card.
        /// </summary>
        private static void _UpdateRateLayoutSuccess(StackLayout layout)
        {
            if (layout.Children.Any())
            {
                layout.Children.Clear();
            }

            layout.Children.Add(new Label
            {
                Text = Translation.T("Ačiū už įvertinimą!"),
                Style = StyleKit.ContentLabelStyle(),
                FontAttributes = FontAttributes.Bold
            });
        }

        /// <summary>
        /// Builds a new Label on each call because both the initial block and the reason block need
        /// a title after the previous one was cleared.
        /// </summary>
        private static Label _RateButtonTitle()
        {
            return new Label
            {
                Text = Translation.T("Ar santrauka tau buvo naudinga?"),
                Style = StyleKit.ContentLabelStyle(),
                FontAttributes = FontAttributes.Bold
            };
        }

    }
}
