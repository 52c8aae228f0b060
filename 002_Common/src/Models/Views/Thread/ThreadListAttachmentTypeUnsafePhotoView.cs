/*
 * Shows a photo attachment hidden behind a grey warning overlay. The constructor parses
 * item.Attachment as a PhotoAttachmentItem, computes a display size and builds the AlbumPhotoView
 * up front. _Overlay keeps that view detached until the overlay is tapped and then swaps it in.
 * After the swap, tapping the photo pushes a carousel page holding just that photo.
 */
using System;
using System.Collections.Generic;
using Common.DataModels;
using Newtonsoft.Json;
using Common.Models.Locale;
using Common.Pages.Gallery;
using Xamarin.Forms;
using Common.Helpers;

namespace Common.Models.Views.Thread
{
    class ThreadListAttachmentTypeUnsafePhotoView : BaseThreadListView
    {
        private const int PhotoSize = 200;
        private const int PhotoSizeSmall = 50;

        /// <summary>
        /// The attachment is a PhotoAttachmentItem, shown PhotoSize wide (PhotoSizeSmall when
        /// quoted) behind the warning overlay; once revealed, a tap opens it in the carousel.
        /// </summary>
        public ThreadListAttachmentTypeUnsafePhotoView(ThreadListItem item, bool isMe, bool quoted, Action longPressedCallback, Action doubleClickCallback) : base(isMe, quoted)
        {
            Reports.Assert(item != null, typeof(ThreadListAttachmentTypeUnsafePhotoView), nameof(ThreadListAttachmentTypeUnsafePhotoView), "item == null");
            // A null item or empty attachment returns with Content unset; the same happens below
            // for a photo with no Name.
            if (item == null || string.IsNullOrEmpty(item.Attachment)) return;

            var photo = JsonConvert.DeserializeObject<PhotoAttachmentItem>(item.Attachment);
            if (photo == null || string.IsNullOrEmpty(photo.Name)) return;

            var width = quoted ? PhotoSizeSmall : PhotoSize;
            // Keeps the photo's aspect ratio at a fixed width, e.g. 1000×500 at width 200 gives
            // height 100. A missing or zero dimension falls back to a square.
            var height = photo.Width > 0 && photo.Height > 0 ? (double) width * photo.Height / photo.Width : width;

            // The carousel receives a one-element list, so only the tapped photo can be browsed.
            var content = new AlbumPhotoView(photo, new Size(width, height), async obj =>
                await Navigation.PushAsync(new PhotoCarouselPage(obj, new List<PhotoAttachmentItem> { obj })),
                longPressedCallback, doubleClickCallback);

            Content = _Overlay(content);
        }

        /// <summary>
        /// Wraps the overlay in an outer StackLayout so the tap handler can replace the outer
        /// layout's children without touching the parent view.
        /// </summary>
        private View _Overlay(View content)
        {
            var overlay = new StackLayout
            {
                BackgroundColor = ColorPalette.Grey200.Background,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Padding = 20,
                Children =
                {
                    new Label
                    {
                        TextColor = ColorPalette.Grey200.Text,
                        Style = StyleKit.ContentLabelStyleH5(),
                        FontAttributes = FontAttributes.Italic,
                        Text = Translation.T("Dėmesio! Šioje nuotraukoje gali būti atvaizduotas seksualinio pobūdžio turinys. Norėdama peržiūrėti, spausk čia.")
                    }
                }
            };

            var layout = new StackLayout
            {
                Children =
                {
                    overlay
                }
            };

            // The reveal action is wrapped in SingleRunCommand.Create with the 1000 argument, the
            // same way the other thread views wrap their tap actions.
            overlay.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = SingleRunCommand.Create(() =>
                {
                    ExtendedMainThread.BeginInvokeOnMainThread(() =>
                    {
                        // Clearing removes the overlay itself, so the reveal happens once and the
                        // photo stays shown afterwards.
                        layout.Children.Clear();
                        layout.Children.Add(content);
                    });
                }, 1000)
            });

            return layout;
        }
    }
}
