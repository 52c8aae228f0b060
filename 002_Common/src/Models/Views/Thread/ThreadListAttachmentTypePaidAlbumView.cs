/*
 * Shows a paid-album notice as a single formatted label with translated lead text, the album title
 * in bold quotes and a translated credits phrase. Tapping it passes the album id to the open
 * callback. Content is set only when the attachment deserializes to a non-null value.
 */
using Common.DataModels;
using Common.Helpers;
using Common.Models.Locale;
using Common.Pages;
using Newtonsoft.Json;
using System;
using Xamarin.Forms;

namespace Common.Models.Views.Thread
{
    internal class ThreadListAttachmentTypePaidAlbumView : BaseThreadListView
    {
        public ThreadListAttachmentTypePaidAlbumView(ThreadListItem item, bool isMe, bool quoted,
            Action<int> open) : base(isMe, quoted, true, 12)
        {
            Reports.Assert(item != null, typeof(ThreadListAttachmentTypePaidAlbumView), nameof(ThreadListAttachmentTypePaidAlbumView), "item == null");
            if (item == null) return;

            if (string.IsNullOrEmpty(item.Attachment)) return;

            var att = JsonConvert.DeserializeObject<ThreadAttachmentTypePaidAlbum>(item.Attachment);
            var color = CellTextColor(isMe);

            var str = new FormattedString();
            str.Spans.Add(new Span {Text = Translation.T("Peržiūrėjau tavo albumą"), ForegroundColor = color});
            if (att != null)
            {
                // Quotes and surrounding spaces separate the title from the neighbouring spans;
                // the next span puts att.Credits into {0}, so 50 credits produces the translated
                // phrase containing 50.
                str.Spans.Add(new Span {Text = " \"" + att.Title + "\" ", FontAttributes = FontAttributes.Bold, ForegroundColor = StyleKit.PrimaryBackgroundColor});
                str.Spans.Add(new Span
                    {Text = string.Format(Translation.T("už {0} kreditų!"), att.Credits), ForegroundColor = color});

                var label = new Label
                {
                    Style = StyleKit.ContentLabelStyle(),
                    FormattedText = str,
                    TextColor = color,
                    FontSize = 16
                };
                // The tap runs through SingleRunCommand.Create, and open may be null because it is
                // invoked with ?.
                var tapGestureRecognizer = new TapGestureRecognizer {Command = SingleRunCommand.Create(() => { open?.Invoke(att.AlbumId); })};
                label.GestureRecognizers.Add(tapGestureRecognizer);
                Content = label;
            }
        }
    }
}
