/*
 * Shows a typing indicator bubble as an animated loading image, choosing the dark or light GIF
 * from PropertyStorage.IsDarkModeEnabled when constructed. The user is only checked for null; a
 * null user leaves the bubble without content.
 */
using Common.DataModels;
using Common.Helpers;
using Common.Models.Locale;
using Common.Models.Views;
using Common.Models.Views.Thread;
using Xamarin.Forms;

namespace Common.Models.Views.Thread
{
    internal class ThreadListTypingView : BaseThreadListView
    {
        public ThreadListTypingView(MemberListItem user) : base(false, false, false)
        {
            Reports.Assert(user != null, typeof(ThreadListTypingView), nameof(ThreadListTypingView), "user == null");
            if (user == null) return;
            Padding = new Thickness(10, 8, 10, 8);
            Content = new AppImage { IsOpaque = true, Aspect = Aspect.AspectFit, HeightRequest = 22, Source = PropertyStorage.IsDarkModeEnabled ? "loading_dark.gif" : "loading.gif" };
        }
    }
}
