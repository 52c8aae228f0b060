// Stand-in for the device's build of Xamarin.Essentials: Share. The host prints what it would
// hand to the share sheet.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public abstract class ShareRequestBase
    {
        public string Title { get; set; }
    }

    public class ShareTextRequest : ShareRequestBase
    {
        public string Text { get; set; }

        public string Uri { get; set; }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareTextRequest request)
        {
            Console.WriteLine($"[device] share: title={request.Title} text={request.Text} uri={request.Uri}");
            return Task.CompletedTask;
        }
    }
}
