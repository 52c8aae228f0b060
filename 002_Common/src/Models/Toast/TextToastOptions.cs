using System;
using Xamarin.CommunityToolkit.UI.Views.Options;

namespace Common.Models.Toast
{
    /// <summary>
    /// Toast options for a plain text message shown for a number of seconds.
    /// </summary>
    public class TextToastOptions : ToastOptions
    {
        public TextToastOptions(string message, ToastDuration duration) : this(message, (int)duration)
        {
        }

        public TextToastOptions(string message, int seconds)
        {
            MessageOptions = new MessageOptions { Message = message };
            Duration = TimeSpan.FromSeconds(seconds);
        }
    }
}
