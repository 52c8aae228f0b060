/*
 * Shows a "kiss" message cell as a vertical stack with an image loaded from the attachment URL
 * above a bold translated caption whose color depends on whether the sender is the current user. A
 * null item or an empty attachment leaves Content unset.
 */
using Common.DataModels;
using Common.Helpers;
using Common.Models.Locale;
using System;
using Xamarin.Forms;

namespace Common.Models.Views.Thread
{
    internal class ThreadListAttachmentTypeKissView : BaseThreadListView
    {
        public ThreadListAttachmentTypeKissView(ThreadListItem item, bool isMe, bool quoted) : base(isMe, quoted, false, 12)
        {
            Reports.Assert(item != null, typeof(ThreadListAttachmentTypeKissView), nameof(ThreadListAttachmentTypeKissView), "item == null");
            if (item == null) return;

            if (string.IsNullOrEmpty(item.Attachment)) return;

            var content = new StackLayout();
            content.Children.Add(new AppImage
            {
                Aspect = Aspect.AspectFit,
                BackgroundColor = Color.Transparent,
                Source = ImageSource.FromUri(new Uri(StringHelpers.FixSchema(item.Attachment, "http")))
            });
            content.Children.Add(new Label
            {
                Style = StyleKit.ContentLabelStyle(),
                Text = Translation.T("Siunčiu tau bučkį!"),
                FontAttributes = FontAttributes.Bold,
                TextColor = CellTextColor(isMe),
                FontSize = 16
            });
            Content = content;
        }
    }
}
