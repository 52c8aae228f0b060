// Stand-in for the device's build of Xamarin.Essentials: Clipboard. The host prints the text
// it would copy.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Clipboard
    {
        public static Task SetTextAsync(string text)
        {
            Console.WriteLine($"[device] clipboard: {text}");
            return Task.CompletedTask;
        }
    }
}
