// Stand-in for the Xamarin.CommunityToolkit package: what a toast or snackbar shows.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views.Options
{
    /// <summary>
    /// A toast: a message shown for a while over the page.
    /// </summary>
    public class ToastOptions
    {
        public MessageOptions MessageOptions { get; set; }

        public Color BackgroundColor { get; set; }

        public TimeSpan Duration { get; set; }
    }

    /// <summary>
    /// A snackbar: a toast with buttons.
    /// </summary>
    public class SnackBarOptions : ToastOptions
    {
        public IEnumerable<SnackBarActionOptions> Actions { get; set; }
    }

    public class MessageOptions
    {
        public string Message { get; set; }

        public Color Foreground { get; set; }

        public Font Font { get; set; }

        public Thickness Padding { get; set; }
    }

    /// <summary>
    /// A snackbar's button: its text and what tapping it runs.
    /// </summary>
    public class SnackBarActionOptions
    {
        public string Text { get; set; }

        public Color ForegroundColor { get; set; }

        public Color BackgroundColor { get; set; }

        public Func<Task> Action { get; set; }
    }
}
