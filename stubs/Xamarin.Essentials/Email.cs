// Stand-in for the device's build of Xamarin.Essentials: Email. The host prints the message it
// would open in the mail app.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class EmailMessage
    {
        public string Subject { get; set; }

        public string Body { get; set; }

        public List<string> To { get; set; } = new List<string>();
    }

    public static class Email
    {
        public static Task ComposeAsync(EmailMessage message)
        {
            Console.WriteLine($"[device] email: to={string.Join(",", message.To ?? new List<string>())} subject={message.Subject} body={message.Body}");
            return Task.CompletedTask;
        }
    }
}
