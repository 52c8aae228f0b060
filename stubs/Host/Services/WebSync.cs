// Stands in for the Android head's IWebSync (the live channel from the site's servers): it
// subscribes to the channel at the address (stubs/Server streams one message a line) and hands
// each line to the action on the phone's main loop, until Disconnect.
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Common.Services;
using Host.Platform;

namespace Host.Services
{
    public class WebSync : IWebSync
    {
        private static readonly HttpClient Http = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

        private CancellationTokenSource _connection;

        public void Connect(string url, string channel, Action<string> action)
        {
            Disconnect();
            var connection = _connection = new CancellationTokenSource();
            var loop = MainLoop.Instance;
            Task.Run(async () =>
            {
                try
                {
                    using var stream = await Http.GetStreamAsync(url + "?channel=" + Uri.EscapeDataString(channel), connection.Token);
                    using var reader = new StreamReader(stream);
                    string line;
                    while ((line = await reader.ReadLineAsync(connection.Token)) != null)
                    {
                        var message = line;
                        loop.Post(_ => action(message), null);
                    }
                }
                catch (OperationCanceledException)
                {
                }
                catch (HttpRequestException e)
                {
                    Console.WriteLine("host: live channel: " + e.Message);
                }
            });
        }

        public void Disconnect()
        {
            _connection?.Cancel();
            _connection = null;
        }
    }
}
