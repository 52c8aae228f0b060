/*
 * Wraps one HttpClient per instance for GET, multipart upload, JSON and form posts, keeping the
 * login cookies in step with Auth. Before each request, _BeforeRequest restores the CI and IDENT
 * cookies when they are missing and Auth is authenticated. After a successful response in an
 * unauthenticated session, _TryIdentifyUserFromCookies copies them into Auth. Redirects are not
 * followed automatically: each method retries up to a third attempt, then logs, resets Auth and
 * calls Messaging.SetRedirectToLogin. Any other non-success status throws HttpRequestException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Common.Models;
using Common.Models.Service;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace Common.Helpers.HttpClient
{
    public class BaseHttpClientService
    {
        #region === Private variables ===

        /// <summary>
        /// CI and IDENT carry the values of Auth.Id and Auth.Ident; cpa is written only by
        /// _AppendCPACookie.
        /// </summary>
        private const string KeyCookieCPA = "cpa";
        private const string KeyCookieId = "CI";
        private const string KeyCookieIdent = "IDENT";
        /// <summary>
        /// Timeout chosen by the subclass; it is reused each time _InitializeClient builds a new
        /// client.
        /// </summary>
        private readonly TimeSpan _timeout;
        // The identity cookies live under this address; with StringHelpers.ServerUrlVariable set it is
        // that server, the host every request goes to.
        private readonly Uri _baseAddress = new Uri("//community.example".FixSchema(Settings.SchemaHttp));
        /// <summary>
        /// These three are replaced together by _InitializeClient. The handler's CookieContainer is
        /// the same object as _cookieContainer, so cookies read from one are the ones the other
        /// sends.
        /// </summary>
        private System.Net.Http.HttpClient _httpClient;
        private HttpClientHandler _httpClientHandler;
        private CookieContainer _cookieContainer = new CookieContainer();

        #endregion

        /// <summary>
        /// The client is built first because _AppendIdentificationCookies writes into the handler's
        /// container.
        /// </summary>
        protected BaseHttpClientService(TimeSpan timeout)
        {
            _timeout = timeout;
            _InitializeClient();

            // _BeforeRequest would add these cookies on the first request anyway; adding them here
            // fills the container up front.
            if (Auth.IsAuthenticated)
            {
                _AppendIdentificationCookies();
            }
        }

        #region === Private methods ===

        /// <summary>
        /// Builds a fresh cookie container, handler and client, dropping all cookies held before;
        /// the next _BeforeRequest restores the identity cookies if Auth is still authenticated.
        /// </summary>
        private void _InitializeClient()
        {
            _cookieContainer = new CookieContainer();
            // Redirects are not followed, so a redirect status reaches _IsRedirectRequest in the
            // calling method instead of being followed to its target.
            _httpClientHandler = new HttpClientHandler
            {
                AllowAutoRedirect = false,
                CookieContainer = _cookieContainer
            };

            // Deflate and GZip decompression is turned on only when the platform handler reports
            // that it supports it.
            if (_httpClientHandler.SupportsAutomaticDecompression)
            {
                _httpClientHandler.AutomaticDecompression = DecompressionMethods.Deflate | DecompressionMethods.GZip;
            }

            // A buffered response body larger than 5,000,000 bytes makes HttpClient fail the
            // request.
            _httpClient = new System.Net.Http.HttpClient(_httpClientHandler)
            {
                MaxResponseContentBufferSize = 5_000_000,
                Timeout = _timeout
            };

            // Every request from this client asks for MessagePack through the default Accept
            // header.
            _httpClient.DefaultRequestHeaders.Add("Accept", "application/msgpack");
        }

        /// <summary>
        /// Discards the current client and all its cookies; see _InitializeClient.
        /// </summary>
        public void Reset()
        {
            _InitializeClient();
        }

        /// <summary>
        /// Returns the body as a string, or null when the server kept redirecting. attemptNumber
        /// counts the internal retries and starts at 1.
        /// </summary>
        public async Task<string> GetAsync(Uri uri, CancellationToken token, int attemptNumber = 1)
        {
            token.ThrowIfCancellationRequested();
            _BeforeRequest();

            using (var response = await _httpClient.GetAsync(uri, token))
            {
                token.ThrowIfCancellationRequested();

                // Unlike the other methods, this one logs every redirect, with its attempt number,
                // before deciding whether to retry.
                if (_IsRedirectRequest(response.StatusCode))
                {
                    await _LogRedirectRequest(uri, response, null, attemptNumber);
                    // Trace: attempt 1 redirects and retries as 2; attempt 2 redirects and retries
                    // as 3; attempt 3 redirects, so after three requests Auth is reset and the
                    // login redirect is requested.
                    if (attemptNumber < 3)
                    {
                        attemptNumber += 1;
                        return await GetAsync(uri, token, attemptNumber);
                    }

                    Auth.Reset();
                    Messaging.SetRedirectToLogin();
                    return null;
                }

                if (!response.IsSuccessStatusCode)
                    throw new HttpRequestException($"URL {uri} not loaded. {response.StatusCode}");

                // Only an unauthenticated session adopts identity cookies the server set for the
                // base address; an authenticated one keeps its Auth values.
                if (!Auth.IsAuthenticated)
                    _TryIdentifyUserFromCookies(_cookieContainer.GetCookies(_baseAddress));

                return await response.Content.ReadAsStringAsync();
            }
        }

        /// <summary>
        /// Follows the same flow as GetAsync but returns the raw bytes and the response media type,
        /// which is null when no Content-Type came back. client is only passed on to the retries.
        /// </summary>
        public async Task<(byte[] data, string contentType)> GetBytesAsync(Uri uri, CancellationToken token = default, int attemptNumber = 1, HttpClientTypes client = HttpClientTypes.Default)
        {
            token.ThrowIfCancellationRequested();
            _BeforeRequest();

            using (var response = await _httpClient.GetAsync(uri, token))
            {
                token.ThrowIfCancellationRequested();

                if (_IsRedirectRequest(response.StatusCode))
                {
                    // Here the redirect is logged only after the three attempts are used up, and
                    // the logged attemptNumber is its default of 1.
                    if (attemptNumber < 3)
                    {
                        attemptNumber += 1;
                        return await GetBytesAsync(uri, token, attemptNumber, client);
                    }

                    await _LogRedirectRequest(uri, response, null);
                    Auth.Reset();
                    Messaging.SetRedirectToLogin();
                    return (null, null);
                }

                if (!response.IsSuccessStatusCode)
                    throw new HttpRequestException($"URL {uri} not loaded.");

                if (!Auth.IsAuthenticated)
                    _TryIdentifyUserFromCookies(_cookieContainer.GetCookies(_baseAddress));
                
                return (await response.Content.ReadAsByteArrayAsync(), response.Content.Headers.ContentType?.MediaType);
            }
        }
        
        /// <summary>
        /// Uploads the bytes as one multipart file part under the field name, with a new random
        /// .jpg file name on each attempt; the rest matches GetBytesAsync.
        /// </summary>
        public async Task<(byte[] data, string contentType)> PostAsync(Uri uri, string name, byte[] data, CancellationToken token, int attemptNumber = 1)
        {
            token.ThrowIfCancellationRequested();
            _BeforeRequest();

            using (var content = new MultipartFormDataContent())
            {
                token.ThrowIfCancellationRequested();
                content.Add(new ByteArrayContent(data), name, Guid.NewGuid() + ".jpg");

                using (var response = await _httpClient.PostAsync(uri, content, token))
                {
                    if (_IsRedirectRequest(response.StatusCode))
                    {
                        if (attemptNumber < 3)
                        {
                            attemptNumber += 1;
                            return await PostAsync(uri, name, data, token, attemptNumber);
                        }

                        await _LogRedirectRequest(uri, response, new Dictionary<string, string> { { "name", name } });
                        Auth.Reset();
                        Messaging.SetRedirectToLogin();
                        return (null, null);
                    }

                    if (!response.IsSuccessStatusCode)
                        throw new HttpRequestException($"URL {uri} not posted.");

                    if (!Auth.IsAuthenticated)
                        _TryIdentifyUserFromCookies(_cookieContainer.GetCookies(_baseAddress));

                    return (await response.Content.ReadAsByteArrayAsync(), response.Content.Headers.ContentType?.MediaType);
                }
            }
        }
        
        public async Task<(byte[] data, string contentType)> PostAsync(Uri uri, string name, Stream data, CancellationToken token, int attemptNumber = 1)
        {
            token.ThrowIfCancellationRequested();
            _BeforeRequest();

            using (var content = new MultipartFormDataContent())
            {
                token.ThrowIfCancellationRequested();

                // Rewinding lets a retry, which reuses the same stream, send it from the start; a
                // non-seekable stream is sent from its current position.
                if (data.CanSeek)
                    data.Seek(0, SeekOrigin.Begin);

                content.Add(new StreamContent(data), name, Guid.NewGuid() + ".jpg");
                using (var response = await _httpClient.PostAsync(uri, content, token))
                {
                    if (_IsRedirectRequest(response.StatusCode))
                    {
                        if (attemptNumber < 3)
                        {
                            attemptNumber += 1;
                            return await PostAsync(uri, name, data, token, attemptNumber);
                        }

                        await _LogRedirectRequest(uri, response, new Dictionary<string, string> { { "name", name } });
                        Auth.Reset();
                        Messaging.SetRedirectToLogin();
                        return (null, null);
                    }

                    if (!response.IsSuccessStatusCode)
                        throw new HttpRequestException($"URL {uri} not posted.");

                    if (!Auth.IsAuthenticated)
                        _TryIdentifyUserFromCookies(_cookieContainer.GetCookies(_baseAddress));

                    return (await response.Content.ReadAsByteArrayAsync(), response.Content.Headers.ContentType?.MediaType);
                }
            }
        }

        /// <summary>
        /// Sends data serialized by Json.NET as a UTF-8 application/json body.
        /// </summary>
        public async Task<(byte[] data, string contentType)> PostAsync(Uri uri, object data, CancellationToken token, int attemptNumber = 1)
        {
            token.ThrowIfCancellationRequested();
            _BeforeRequest();

            using (var response = await _httpClient.PostAsync(uri, new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json"), token))
            {
                token.ThrowIfCancellationRequested();

                if (_IsRedirectRequest(response.StatusCode))
                {
                    if (attemptNumber < 3)
                    {
                        attemptNumber += 1;
                        return await PostAsync(uri, data, token, attemptNumber);
                    }

                    await _LogRedirectRequest(uri, response, null);
                    Auth.Reset();
                    Messaging.SetRedirectToLogin();
                    return (null, null);
                }

                if (!response.IsSuccessStatusCode)
                    throw new HttpRequestException($"URL {uri} not posted.");

                if (!Auth.IsAuthenticated)
                    _TryIdentifyUserFromCookies(_cookieContainer.GetCookies(_baseAddress));

                return (await response.Content.ReadAsByteArrayAsync(), response.Content.Headers.ContentType?.MediaType);
            }
        }
        
        /// <summary>
        /// Sends data as a form-urlencoded body; on the final redirect, the form fields themselves
        /// go into the log.
        /// </summary>
        public async Task<(byte[] data, string contentType)> PostAsync(Uri uri, CancellationToken token, Dictionary<string, string> data = null, int attemptNumber = 1)
        {
            token.ThrowIfCancellationRequested();
            // A null dictionary becomes an empty one, so the form has no fields, and the retries
            // reuse this same instance.
            data ??= new Dictionary<string, string>();
            _BeforeRequest();

            using (var response = await _httpClient.PostAsync(uri, new FormUrlEncodedContent(data), token))
            {
                token.ThrowIfCancellationRequested();

                if (_IsRedirectRequest(response.StatusCode))
                {
                    if (attemptNumber < 3)
                    {
                        attemptNumber += 1;
                        return await PostAsync(uri, token, data, attemptNumber);
                    }

                    await _LogRedirectRequest(uri, response, data);
                    Auth.Reset();
                    Messaging.SetRedirectToLogin();
                    return (null, null);
                }

                if (!response.IsSuccessStatusCode)
                    throw new HttpRequestException($"---\nWrong status code {response.StatusCode}\n{uri}\n---");

                if (!Auth.IsAuthenticated)
                    _TryIdentifyUserFromCookies(_cookieContainer.GetCookies(_baseAddress));

                return (await response.Content.ReadAsByteArrayAsync(), response.Content.Headers.ContentType?.MediaType);
            }
        }

        /// <summary>
        /// Only cookies scoped to _baseAddress count. If either identity cookie is missing and Auth
        /// is authenticated, both are written again.
        /// </summary>
        private void _BeforeRequest()
        {
            var cookies = _cookieContainer.GetCookies(_baseAddress);

            if (cookies[KeyCookieIdent] == null || cookies[KeyCookieId] == null)
            {
                if (Auth.IsAuthenticated)
                    _AppendIdentificationCookies();
            }
        }

        private void _AppendCPACookie()
        {
            var cookie = new Cookie(KeyCookieCPA, "1")
            {
                Expires = DateTime.Now.AddYears(1),
                Domain = _baseAddress.Host
            };
            _httpClientHandler.CookieContainer.Add(_baseAddress, cookie);
        }

        /// <summary>
        /// Writes CI and IDENT from Auth for the base host with a one-year expiry; a cookie with
        /// the same name, domain and path replaces the earlier one in the container.
        /// </summary>
        private void _AppendIdentificationCookies()
        {
            // Idetification cookies
            var cookie = new Cookie(KeyCookieId, Auth.Id)
            {
                Expires = DateTime.Now.AddYears(1),
                Domain = _baseAddress.Host
            };
            _httpClientHandler.CookieContainer.Add(_baseAddress, cookie);

            cookie = new Cookie(KeyCookieIdent, Auth.Ident)
            {
                Expires = DateTime.Now.AddYears(1),
                Domain = _baseAddress.Host
            };
            _httpClientHandler.CookieContainer.Add(_baseAddress, cookie);
        }

        /// <summary>
        /// Both cookies must be present; with only one, Auth is left unchanged.
        /// </summary>
        private static void _TryIdentifyUserFromCookies(CookieCollection cookies)
        {
            var userIdCookie = cookies[KeyCookieId];
            var identCookie = cookies[KeyCookieIdent];

            if (userIdCookie is not null && identCookie is not null)
                Auth.Set(userIdCookie.Value, identCookie.Value);
        }

        /// <summary>
        /// Treats 300 through 307 as redirects. 308 is not in the list, so a 308 reply is not
        /// retried and, being a non-success status, makes the caller throw.
        /// </summary>
        private static bool _IsRedirectRequest(HttpStatusCode code)
        {
            return code == HttpStatusCode.Ambiguous
                || code == HttpStatusCode.Moved
                || code == HttpStatusCode.Found
                || code == HttpStatusCode.RedirectMethod
                || code == HttpStatusCode.NotModified
                || code == HttpStatusCode.UseProxy
                || code == HttpStatusCode.Unused
                || code == HttpStatusCode.RedirectKeepVerb;
        }

        /// <summary>
        /// Logs on a best-effort basis: both the cookie lookup and the sending are wrapped, so
        /// logging never throws into the request method.
        /// </summary>
        private async Task _LogRedirectRequest(Uri url, HttpResponseMessage response, Dictionary<string, string> data = null, int attemptNumber = 1)
        {
            string cookie = null;
            try
            {
                cookie = _httpClientHandler?.CookieContainer.GetCookieHeader(url);
            }
            catch { }

            var hasCookie = !string.IsNullOrEmpty(cookie);
            var id = PropertyStorage.Id;
            // Only whether an Ident exists is logged, not its value; the Id is logged as it is.
            var hasIdent = !string.IsNullOrEmpty(PropertyStorage.Ident);

            try
            {
                // The JSON holds the URL, form data if any, status, Location header, attempt
                // number and the cookie and identity flags gathered above.
                await LogModel.RedirectError(JsonConvert.SerializeObject(new { url, data, statusCode = response.StatusCode, redirectUrl = response.Headers.Location, hasCookie, id, hasIdent, attemptNumber }));
            }
            catch { }
        }
    }

    #endregion
}
