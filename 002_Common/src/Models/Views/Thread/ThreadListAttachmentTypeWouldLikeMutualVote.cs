/*
 * Renders a notice about a mutual vote in the game. The constructor parses item.Attachment as a
 * WouldLikeVoteAttachment and builds a FormattedString whose wording depends on item.User.Sex. A
 * tappable label then runs the open callback when pressed.
 */
using Common.DataModels;
using Common.Helpers;
using Common.Models.Locale;
using Newtonsoft.Json;
using System;
using Xamarin.Forms;

namespace Common.Models.Views.Thread
{
    class ThreadListAttachmentTypeWouldLikeMutualVote : BaseThreadListView
    {
        public ThreadListAttachmentTypeWouldLikeMutualVote(ThreadListItem item, bool isMe, bool quoted, Action open) : base(isMe, quoted, true)
        {
            Reports.Assert(item != null, typeof(ThreadListAttachmentTypeWouldLikeMutualVote), nameof(ThreadListAttachmentTypeWouldLikeMutualVote), "item == null");
            if (item == null)
                return;

            var textColor = CellTextColor(isMe);
            // A null parse result skips the span building, leaving an empty label that still
            // reacts to taps.
            var voteAttachment = JsonConvert.DeserializeObject<WouldLikeVoteAttachment>(item.Attachment);

            var formattedString = new FormattedString();

            if (voteAttachment != null)
            {
                // The chosen wish name is personalized for the sender's sex value and inserted
                // into the final span below.
                var text = voteAttachment.GetPersonalizedName(item.User.Sex);
                // Only the values 1 and 2 add spans. Any other value leaves the label empty.
                switch (item.User.Sex)
                {
                    case 1:
                        formattedString.Spans.Add(new Span { Text = Translation.T("Žaidime "), ForegroundColor = textColor });
                        // The quoted game name stands out in bold, in the primary color and at
                        // size 16, between the two plain-colored spans.
                        formattedString.Spans.Add(new Span
                        {
                            Text = "\"" + Translation.T("Norėčiau...") + "\"",
                            FontAttributes = FontAttributes.Bold,
                            ForegroundColor = StyleKit.PrimaryBackgroundColor,
                            FontSize = 16
                        });
                        // The translated template's {0} receives text, so the wish appears in
                        // quotes at the end of the sentence.
                        formattedString.Spans.Add(new Span { Text = String.Format(Translation.T(" pamačiusi tave pasirinkau norą \"{0}\"."), text), ForegroundColor = textColor });
                        break;
                    case 2:
                        formattedString.Spans.Add(new Span { Text = Translation.T("Pastebėjęs tave žaidime "), ForegroundColor = textColor });
                        formattedString.Spans.Add(new Span
                        {
                            Text = "\"" + Translation.T("Norėčiau...") + "\"",
                            FontAttributes = FontAttributes.Bold,
                            ForegroundColor = StyleKit.PrimaryBackgroundColor,
                            FontSize = 16
                        });
                        formattedString.Spans.Add(new Span { Text = String.Format(Translation.T(" pasirinkau norą \"{0}\"."), text), ForegroundColor = textColor });
                        break;
                }
            }

            // TextColor is set on the label as well as ForegroundColor on every span, so text
            // matches the cell side either way.
            var label = new Label
            {
                FormattedText = formattedString,
                TextColor = textColor,
                Style = StyleKit.ContentLabelStyle(),
                FontSize = 16
            };

            // The tap is wrapped in SingleRunCommand.Create with the 1000 argument. When open is
            // null, a tap does nothing.
            var gR = new TapGestureRecognizer
            {
                Command = SingleRunCommand.Create(() => { open?.Invoke(); }, 1000)
            };
            label.GestureRecognizers.Add(gR);

            Content = label;
        }
    }
}
