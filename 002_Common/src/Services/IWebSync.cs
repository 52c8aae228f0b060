/*
 * Connects to a URL channel with a string callback action, and disconnects again.
 */
using System;

namespace Common.Services
{
    public interface IWebSync
    {
        void Connect(string url, string channel, Action<string> action);
        void Disconnect();
    }
}
