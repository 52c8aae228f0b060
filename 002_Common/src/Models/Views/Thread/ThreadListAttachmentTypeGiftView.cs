/*
 * Shows a virtual gift in a thread. The attachment JSON supplies an image address, which is passed
 * through FixSchema and loaded into a square image, with a bold caption and the optional message
 * beneath it. Long-press and double-tap handlers on the cell forward to the callbacks passed in.
 * These handlers are attached inside the same branch that sets Content, so they exist only when
 * parsing succeeds.
 */
using System;

using Newtonsoft.Json;
using Xamarin.Forms;


using Common.DataModels;
using Common.Models.Locale;
using Common.Helpers;

namespace Common.Models.Views.Thread
{
	internal class ThreadListAttachmentTypeGiftView: BaseThreadListView
	{
		public ThreadListAttachmentTypeGiftView(ThreadListItem item, bool isMe, bool quoted, Action longPressedCallback, Action doubleClickCallback, double ratio = 1.0) : base(isMe, quoted, false)
        {
            Reports.Assert(item != null, typeof(ThreadListAttachmentTypeGiftView), nameof(ThreadListAttachmentTypeGiftView), "item == null");
            if (item == null) { return; }
            
            if (string.IsNullOrEmpty(item.Attachment)) { return; }

            ThreadAttachmentTypeGift json = JsonConvert.DeserializeObject<ThreadAttachmentTypeGift>(item.Attachment);

            Color cell_text_color = CellTextColor(isMe);

            if (json != null)
            {
                Image gift_image = new AppImage
                {
                    Aspect = Aspect.AspectFit,
                    HeightRequest = 160 * ratio,
                    WidthRequest = 160 * ratio,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    BackgroundColor = Color.Transparent,
                    Source = ImageSource.FromUri(new Uri(StringHelpers.FixSchema(json.Image, "http"))),
                };

                StackLayout layout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand, Children =
                    {
                        gift_image,
                        new Label { Text = Translation.T("Siunčiu tau virtualią dovaną!"), HorizontalOptions = LayoutOptions.CenterAndExpand, FontAttributes = FontAttributes.Bold, TextColor = cell_text_color, Style = StyleKit.ContentLabelStyle(), FontSize = 16, },
                    },
                };
                if (!string.IsNullOrEmpty(item.Message))
                {
                    layout.Children.Add(TextLabel(Media.Message(item.Message), cell_text_color));
                }

                if (longPressedCallback != null)
                {
                    // Each callback is checked for null once, so a handler is subscribed only for
                    // a callback that was supplied.
                    LongPressing += (sender, args) =>
                    {
                        longPressedCallback.Invoke();
                    };
                }
                if (doubleClickCallback != null)
                {
                    DoubleTapped += (sender, args) =>
                    {
                        doubleClickCallback.Invoke();
                    };
                }

                Content = layout;
            }
            
        }
	}
}
