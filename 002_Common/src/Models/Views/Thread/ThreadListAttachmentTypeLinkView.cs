/*
 * Renders a link-preview cell from a JSON NewsfeedAttachmentTypeLink: a thumbnail sits on the left
 * and three stacked text lines sit on the right. A single tap pushes a WebPage for the link onto
 * this view's Navigation, and long press and double tap forward to the caller's callbacks only
 * when those are given. A null item, an empty attachment or an attachment that deserializes to
 * null leaves the view empty and unsubscribed.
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
    internal class ThreadListAttachmentTypeLinkView : BaseThreadListView
    {
        /// <summary>
        /// The attachment is a NewsfeedAttachmentTypeLink; a tap opens the link in a web page.
        /// </summary>
        public ThreadListAttachmentTypeLinkView(ThreadListItem item, bool isMe, bool quoted, Action longPressedCallback, Action doubleClickCallback) : base(isMe, quoted)
        {
            Reports.Assert(item != null, typeof(ThreadListAttachmentTypeLinkView), nameof(ThreadListAttachmentTypeLinkView), "item == null");
            if (item == null || string.IsNullOrEmpty(item.Attachment)) return;

            // No try/catch surrounds this call, unlike the Giphy view, so malformed JSON
            // propagates out of the constructor.
            var link = JsonConvert.DeserializeObject<NewsfeedAttachmentTypeLink>(item.Attachment);
            if (link == null) return;

            if (longPressedCallback != null)
            {
                LongPressing += (sender, args) => longPressedCallback.Invoke();
            }

            if (doubleClickCallback != null)
            {
                DoubleTapped += (sender, args) => doubleClickCallback.Invoke();
            }

            // The handler captures link, so the title and URL used for navigation are the ones
            // deserialized here.
            Tapped += async (sender, args) => await Navigation.PushAsync(new WebPage(link.Link, link.Title));

            Content = _TextWithPhoto(link);
        }

        /// <summary>
        /// One row with two auto-width columns: a thumbnail 70 wide in column 0 and the text stack
        /// in column 1, with padding of 10 on the sides, 3 on top and 4 below.
        /// </summary>
        private View _TextWithPhoto(NewsfeedAttachmentTypeLink item)
        {
            var grid = new Grid {RowSpacing = 0};
            grid.Padding = new Thickness(10, 3, 10, 4);
            grid.HorizontalOptions = LayoutOptions.FillAndExpand;
            grid.ColumnDefinitions.Add(new ColumnDefinition {Width = GridLength.Auto});
            grid.ColumnDefinitions.Add(new ColumnDefinition {Width = GridLength.Auto});
            grid.RowDefinitions.Add(new RowDefinition {Height = GridLength.Auto});

            var image = new AppImage
            {
                WidthRequest = 70,
                Aspect = Aspect.AspectFit,
                IsOpaque = true,
                Source = ImageSource.FromUri(new Uri(Media.Gallery(item.Image, action: "profile")))
            };
            grid.Children.Add(image, 0, 0);

            grid.Children.Add(_Text(item), 1, 0);
            return grid;
        }

        /// <summary>
        /// Stacks three labels with no spacing and tail truncation: the title in bold primary
        /// color, then the link and the description in the smaller grey H5 style.
        /// </summary>
        private static View _Text(NewsfeedAttachmentTypeLink item)
        {
            var label = new StackLayout {Spacing = 0};
            label.HorizontalOptions = LayoutOptions.FillAndExpand;

            label.Children.Add(new Label
            {
                Style = StyleKit.ContentLabelStyle(),
                FontAttributes = FontAttributes.Bold,
                TextColor = StyleKit.PrimaryBackgroundColor,
                LineBreakMode = LineBreakMode.TailTruncation,
                Text = item.Title
            });

            label.Children.Add(new Label
            {
                Style = StyleKit.ContentLabelStyleH5(),
                TextColor = ColorPalette.Grey.Background,
                LineBreakMode = LineBreakMode.TailTruncation,
                Text = item.Link
            });

            label.Children.Add(new Label
            {
                Style = StyleKit.ContentLabelStyleH5(),
                TextColor = ColorPalette.Grey.Background,
                LineBreakMode = LineBreakMode.TailTruncation,
                Text = item.Description
            });

            return label;
        }
    }
}
