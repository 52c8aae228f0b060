/*
 * Uses the shared request logic with a 30-second timeout per request.
 */
using System;

namespace Common.Helpers.HttpClient
{
    public class HttpClientService : BaseHttpClientService
    {
        public HttpClientService() : base(TimeSpan.FromSeconds(30))
        {
        }
    }
}
