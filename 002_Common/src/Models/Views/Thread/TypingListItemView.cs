/*
 * Builds a hidden row pairing a sender's photo with a typing indicator bubble. Both columns size
 * to their content, with the photo in column 0 and the bubble in column 1.
 */
using Common.DataModels;
using Common.Helpers;
using Common.Models.Views;
using Xamarin.Forms;

namespace Common.Models.Views.Thread
{
    public class TypingListItemView : Grid
    {
        public TypingListItemView(MemberListItem user, AppImage photo)
        {
            Reports.Assert(user != null, typeof(TypingListItemView), nameof(TypingListItemView), "user == null");
            Reports.Assert(photo != null, typeof(TypingListItemView), nameof(TypingListItemView), "photo == null");
            // The row is laid out only when both the user and the photo are present.
            if (user == null || photo == null) return;
            RowSpacing = 0;
            Padding = new Thickness(10, 3, 10, 4);
            HorizontalOptions = LayoutOptions.FillAndExpand;

            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // The typing bubble is wrapped in a stack so it can carry the automation id.
            var progress = new ThreadListTypingView(user);
            var body = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.Start, AutomationId = "ThreadListItemTypingContent" };
            body.Children.Add(progress);

            Children.Add(photo, 0, 0);
            Children.Add(body, 1, 0);

            // The row starts hidden, so something else must set IsVisible to show it while the
            // user is typing.
            IsVisible = false;
        }
    }
}
