/*
 * Shows a game vote notice in a thread as one tappable formatted label. The attachment JSON is
 * parsed into a vote object whose Number picks one of two sentence templates. A tag name,
 * personalised by the sender's sex, is inserted into the last span. Tapping the label runs open
 * once through SingleRunCommand. Unlike its neighbours, this view builds and assigns the label
 * even when parsing yields null or Number is neither 1 nor 2, which leaves an empty label.
 */
using System;
using Xamarin.Forms;
using Common.Models;
using Newtonsoft.Json;
using Common.DataModels;
using Common.Models.Locale;
using Common.Helpers;

namespace Common.Models.Views.Thread
{
	internal class ThreadListAttachmentTypeBeMineMutualVote: BaseThreadListView
	{
		public ThreadListAttachmentTypeBeMineMutualVote(ThreadListItem item, bool isMe, bool quoted, Action open) : base(isMe, quoted)
        {
            Reports.Assert(item != null, typeof(ThreadListAttachmentTypeBeMineMutualVote), nameof(ThreadListAttachmentTypeBeMineMutualVote), "item == null");
            if (item == null) { return; }

            Color cell_text_color = CellTextColor(isMe);

            // No empty-attachment guard comes before this call, so item.Attachment goes straight
            // to the deserializer, which throws when given a null string.
            BeMineVoteAttachment beMine = JsonConvert.DeserializeObject<BeMineVoteAttachment>(item.Attachment);

            FormattedString formattedText = new FormattedString();
            if (beMine != null)
            {
                // The argument is 2 when item.User.Sex is 1 and 1 for any other value, including
                // 0. For example, Sex 1 leads to GetPersonalizedTagName(2).
                string tag = beMine.GetPersonalizedTagName(item.User.Sex == 1 ? 2 : 1);

                // In both cases the middle span is styled the same way. Only the wording around it
                // differs, and the tag is formatted into the final span through {0}.
                switch (beMine.Number)
                {
                    case 1:
                        formattedText.Spans.Add(new Span { Text = Translation.T("Žaidime "), ForegroundColor = cell_text_color, });
                        formattedText.Spans.Add(new Span { Text = "\"" + Translation.T("Būk mano...") + "\"", FontAttributes = FontAttributes.Bold, FontSize = 16, ForegroundColor = StyleKit.PrimaryBackgroundColor, });
                        formattedText.Spans.Add(new Span { Text = string.Format(Translation.T(" pavadinau tave {0}!"), tag), ForegroundColor = cell_text_color, });
                        break;
                    case 2:
                        formattedText.Spans.Add(new Span { Text = Translation.T("Kaip smagu, nes ir aš tave pavadinau žaidime "), ForegroundColor = cell_text_color, });
                        formattedText.Spans.Add(new Span { Text = "\"" + Translation.T("Būk mano...") + "\"", FontAttributes = FontAttributes.Bold, FontSize = 16, ForegroundColor = StyleKit.PrimaryBackgroundColor, });
                        formattedText.Spans.Add(new Span { Text = string.Format(Translation.T(". Aš tave pavadinau {0}!"), tag), ForegroundColor = cell_text_color, });
                        break;
                }
            }

            Label title_label = new Label { FormattedText = formattedText, TextColor = cell_text_color, Style = StyleKit.ContentLabelStyle(), FontSize = 16, };
            TapGestureRecognizer tap_gesture = new TapGestureRecognizer { Command = SingleRunCommand.Create(() => { open?.Invoke(); }), };
            title_label.GestureRecognizers.Add(tap_gesture);

            Content = title_label;
        }
	}
}
