/*
 * Builds a tappable chat bubble that announces a mutual answer in the question game from three
 * translated text spans, and runs the open action when tapped.
 */
using System;

using Xamarin.Forms;

using Common.Models.Locale;

namespace Common.Models.Views.Thread
{
    internal class ThreadListAttachmentTypeQuestionGameMutualVote : BaseThreadListView
    {
        public ThreadListAttachmentTypeQuestionGameMutualVote(bool isMe, bool quoted, Action open, double? margin = null)
            : base(isMe, quoted, true, 12, margin)
        {
            // The three spans share one label so the game's title sits inline between the plain
            // lead-in and the trailing text. The title is quoted, in the primary colour, bold at
            // size 16, while the other two spans take the sender-dependent cell text colour.
            FormattedString text = new FormattedString();
            text.Spans.Add(new Span { ForegroundColor = CellTextColor(isMe), Text = Common.Models.Locale.Translation.T("Žaidime ") });
            text.Spans.Add(new Span { ForegroundColor = StyleKit.PrimaryBackgroundColor, FontSize = 16, FontAttributes = FontAttributes.Bold, Text = "\"" + Common.Models.Locale.Translation.T("Ar norėtum susitikti?") + "\"" });
            text.Spans.Add(new Span { ForegroundColor = CellTextColor(isMe), Text = Common.Models.Locale.Translation.T(" abu pasakėme \"Taip!\" – dabar puiki proga dar geriau vienas kitą pažinti ir sužinoti, kur tai nuves.") });
            Content = new Label
            {
                FormattedText = text,
                Style = StyleKit.ContentLabelStyle(),
                TextColor = CellTextColor(isMe),
                FontSize = 16,
                GestureRecognizers =
                {
                    new TapGestureRecognizer
                    {
                        Command = SingleRunCommand.Create(() =>
                        {
                            // A null open action makes the tap do nothing rather than throw.
                            open?.Invoke();
                        }, 1000)
                    }
                }
            };
        }
    }
}
