/*
 * Uses the shared request logic with a 300-second timeout per request.
 */
using System;
namespace Common.Helpers.HttpClient
{
    public class HttpClientServiceStream : BaseHttpClientService
    {
        public HttpClientServiceStream() : base(TimeSpan.FromSeconds(300))
        {
        }
    }
}
