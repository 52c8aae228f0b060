using Xamarin.Forms;


using Common.Models.Locale;
using Common.DataModels;
using Common.Pages.Gallery;

namespace Common.Models.Views.Thread
{
	/// <summary>
	/// Shows only a running white spinner; PhotoSize and PhotoSizeSmall are declared here but this
	/// constructor never reads them.
	/// </summary>
	internal class ThreadListAttachmentTypePhotoView : BaseThreadListView
    {
        const int PhotoSize = 280;
        const int PhotoSizeSmall = 50;

		public ThreadListAttachmentTypePhotoView(bool isMe, bool quoted) : base(isMe, quoted, false, 12)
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
    }
}
