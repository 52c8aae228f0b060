/*
 * Stacks a quoted message above its reply. The quote is offset by 40 units, plus the avatar width
 * for other users, so it lines up with the message bubble.
 */
using Xamarin.Forms;

namespace Common.Models.Views.Thread
{
    public class ReplyThreadListView : StackLayout
    {
        private const int PaddingValue = 40;

        public ReplyThreadListView(View content, View contentQuoted, bool isMe)
        {
            Spacing = 0;

            // The -4 top margin pulls the reply up against the quote, while the other margins stay
            // as they were.
            content.Margin = new Thickness(content.Margin.Left, -4, content.Margin.Right, content.Margin.Bottom);

            // For other users the left inset adds ThreadProfileImageSize, which skips past the
            // avatar column.
            contentQuoted.Margin = isMe ? new Thickness(0, 0, PaddingValue, 0) : new Thickness(StyleKit.ThreadProfileImageSize + PaddingValue, 0, 0, 0);
            contentQuoted.HorizontalOptions = isMe ? LayoutOptions.StartAndExpand : LayoutOptions.EndAndExpand;

            Children.Add(contentQuoted);
            Children.Add(content);
        }
    }
}
