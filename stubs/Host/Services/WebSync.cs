// Stands in for the Android head's IWebSync (the live channel from the site's servers): it
// connects to nothing, so the action never receives a string.
using System;
using Common.Services;

namespace Host.Services
{
    public class WebSync : IWebSync
    {
        public void Connect(string url, string channel, Action<string> action)
        {
        }

        public void Disconnect()
        {
        }
    }
}
