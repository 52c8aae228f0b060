using System;
using System.Collections.Generic;
using Common.Helpers;
using Newtonsoft.Json;
using Xamarin.Forms;


using Common.Models.Locale;
using Common.DataModels;
using Common.Pages.Gallery;

namespace Common.Models.Views.Thread
{
	/// <summary>
	/// The preloader constructor shows only a running white spinner; the item constructor sizes
	/// the photo from PhotoSize and PhotoSizeSmall.
	/// </summary>
	internal class ThreadListAttachmentTypePhotoView : BaseThreadListView
    {
        const int PhotoSize = 280;
        const int PhotoSizeSmall = 50;

		public ThreadListAttachmentTypePhotoView(bool isMe, bool quoted = false) : base(isMe, quoted, false, 12)
		{
            Content = new StackLayout
            {
                Children =
                {
                    new ActivityIndicator
                    {
                        Color = Color.White,
                        IsRunning = true
                    }
                }, 
            };
		}

		/// <summary>
		/// The attachment is a PhotoAttachmentItem; the tile is PhotoSize wide (PhotoSizeSmall when
		/// quoted) times ratio, its height following the photo's own proportions, and a tap opens
		/// the photo in the carousel.
		/// </summary>
		public ThreadListAttachmentTypePhotoView(ThreadListItem item, bool isMe, bool quoted, Action longPressedCallback, Action doubleClickCallback, double ratio = 1) : base(isMe, quoted)
		{
			Reports.Assert(item != null, typeof(ThreadListAttachmentTypePhotoView), nameof(ThreadListAttachmentTypePhotoView), "item == null");
			if (item == null || string.IsNullOrEmpty(item.Attachment)) return;

			var photo = JsonConvert.DeserializeObject<PhotoAttachmentItem>(item.Attachment);
			if (photo == null || string.IsNullOrEmpty(photo.Name)) return;

			var width = (quoted ? PhotoSizeSmall : PhotoSize) * ratio;
			var height = photo.Width > 0 && photo.Height > 0 ? width * photo.Height / photo.Width : width;

			Content = new AlbumPhotoView(photo, new Size(width, height), async obj =>
				await Navigation.PushAsync(new PhotoCarouselPage(obj, new List<PhotoAttachmentItem> { obj })),
				longPressedCallback, doubleClickCallback);
		}
    }
}
