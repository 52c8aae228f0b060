/*
 * A round, opaque icon sized as a square of the given size, aligned to the start, with its
 * visibility passed in by the caller. Apart from the assertion, the item is not used, and
 * construction continues even when it is null.
 */
using Common.DataModels;
using Common.Helpers;
using Xamarin.Forms;

namespace Common.Models.Views.Thread
{
    public class LikeView : CircleImage
    {
        public LikeView(ThreadListItem item, int size, bool visible, string icon = "ico_heart_bg.png") : base(30,StyleKit.ThreadBackgroundColor)
        { 
            Reports.Assert(item != null, typeof(LikeView), nameof(LikeView), "item == null");

            HeightRequest = size;
            WidthRequest = size;
            IsVisible = visible;
            IsOpaque = true;
            Source  = icon;
            HorizontalOptions = LayoutOptions.Start;
        }
    }
}
