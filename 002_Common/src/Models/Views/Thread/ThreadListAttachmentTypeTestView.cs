/*
 * Renders a test-result attachment. item.Attachment is shown unparsed with " %" appended, inside a
 * red banner placed between two fixed translated sentences. Those sentences are colored by
 * CellTextColor(isMe) so they match the sender's side of the thread.
 */
using Common.DataModels;
using Common.Models.Locale;
using Xamarin.Forms;

namespace Common.Models.Views.Thread
{
    class ThreadListAttachmentTypeTestView : BaseThreadListView
    {
        public ThreadListAttachmentTypeTestView(ThreadListItem item, bool isMe, bool quoted) : base(isMe, quoted, true)
        {
            // Reports a null item before the guard, and the guard then returns with Content unset.
            Helpers.Reports.Assert(item != null, typeof(ThreadListAttachmentTypeTestView), nameof(ThreadListAttachmentTypeTestView), "item == null");
            if (item == null)
                return;

            if (string.IsNullOrEmpty(item.Attachment))
                return;

            var textColor = CellTextColor(isMe);

            // The banner is not tinted by isMe; it always uses the red palette background and text
            // colors.
            var title = new StackLayout
            {
                Padding = 5,
                BackgroundColor = ColorPalette.Red.Background,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    new Label
                    {
                        // The attachment string is displayed as-is, e.g. "87" shows as "87 %".
                        Style = StyleKit.ContentLabelStyle(),
                        FontSize = 16,
                        TextColor = ColorPalette.Red.Text,
                        HorizontalTextAlignment = TextAlignment.Center,
                        Text = item.Attachment + " %"
                    }
                }
            };

            var stack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                     TextLabel(Translation.T("Tavo sudarytas testas mane sudomino, todėl aš atsakiau į visus užduotus klausimus! Ar žinai, kad mūsų požiūriai sutampa net:"), textColor),
                     title,
                     TextLabel(Translation.T("Esame panašūs, tai gal susipažinkime?"), textColor)
                }
            };

            Content = stack;
        }

    }
}
