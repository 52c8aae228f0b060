using System;

using Xamarin.Forms;

using Common.Models.Locale;

namespace Common.Models.Views.Thread
{
    internal class ThreadListAttachmentTypeRateConversationButtonsView : BaseThreadListView
    {
        /// <summary>
        /// Every button shares the danger colours, a 32×32 image and a margin with no bottom gap,
        /// so a row of them differs only in image, text and handler.
        /// </summary>
        static View Button(string imageName, string text, EventHandler clicked)
        {
            return AppButton.ImageText(
                imageName,
                text,
                new Size(32, 32),
                clicked,
                StyleKit.DangerBackgroundColor,
                StyleKit.DangerTextColor,
                null,
                "ButtonImageText",
                margin: new Thickness(10, 10, 10, 0));
        }
    }
}
