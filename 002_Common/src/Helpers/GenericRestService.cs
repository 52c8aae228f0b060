/*
 * Sends GET and POST requests through HTTP clients that DependencyService resolves, and turns each
 * response body into a T with MessagePack or JSON, chosen by the response content type. GET
 * requests can use a database cache: when caching is on and the caller passes a RouteRequestCache
 * with an expiry, GetAsync first tries GetCachedAsync, then stores the raw bytes and content type
 * of a fresh response before it deserializes them. Each request method sends its body through
 * Deserialize and catches the failures, so callers get null instead of an exception. JSON errors
 * and unexpected errors are reported with the URI, while I/O, HTTP and cancellation errors are
 * dropped without a report.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Common.Helpers.HttpClient;
using Common.Models;
using Common.Models.Db;
using Common.Models.Route;
using MessagePack;
using MessagePack.Resolvers;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Common.Helpers
{
    public class GenericRestService<T> : IRestService<T> where T : class
    {
        #region Constant Fields

        /// <summary>
        /// Created on the first Deserialize call and reused afterwards, so each instance builds its
        /// MessagePack options at most once.
        /// </summary>
        private MessagePackSerializerOptions _messagePackserializerOptions;

        #endregion

        #region Factory

        /// <summary>
        /// Always hands back a ResilientRestService&lt;T&gt; typed as the base class, so callers
        /// that use the factory get that subclass's overrides of the virtual GET methods.
        /// </summary>
        public static GenericRestService<T> Create()
        {
            return new ResilientRestService<T>();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns null for every failure: a cancelled token, no content, a transport error or a
        /// parse error. With deserialize false, the UTF-8 body is converted to T as a string.
        /// </summary>
        public virtual async Task<T> GetAsync(Uri uri, CancellationToken token, RouteRequestCache cache = null, bool deserialize = true)
        {
            try
            {
                token.ThrowIfCancellationRequested();

                // The cache is read only when both the global setting and a non-null Expires are
                // present. A hit returns at once and skips the network call.
                if (Settings.IsDbCacheEnabled && cache?.Expires != null)
                {
                    T response = await GetCachedAsync(uri, cache);
                    if (response != null)
                        return response;
                }

                (byte[] content, string contentType) = await DependencyService.Get<HttpClientService>().GetBytesAsync(uri, token);
                // A null body returns before the cache write, so empty responses are never stored.
                if (content == null)
                    return null;

                if (Settings.IsDbCacheEnabled && cache?.Expires != null)
                {
                    // The raw bytes are saved before they are parsed, so a body that later fails
                    // to deserialize still ends up in the cache. GetCachedAsync deletes such an
                    // entry the next time it fails to read it.
                    await CacheDbModel.Instance.SaveAsync(uri, content, contentType, cache);
                }

                if (!deserialize)
                {
                    // Convert.ChangeType turns the decoded string into T. When T is string, the
                    // result is the body text itself; for a type the string can't be converted to,
                    // ChangeType throws and the final catch reports it.
                    return (T)Convert.ChangeType(Encoding.UTF8.GetString(content), typeof(T));
                }

                return Deserialize(content, contentType);
            }
            catch (JsonReaderException ex)
            {
                Reports.Exception(ex, uri.ToString());
            }
            catch (JsonException ex)
            {
                Reports.Exception(ex, uri.ToString());
            }
            catch (IOException)
            {
            }
            catch (HttpRequestException)
            {
            }
            catch (TaskCanceledException)
            {
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                Reports.Exception(ex, uri.ToString());
            }

            // Reached only after one of the catches above, because every successful path returns
            // inside the try.
            return null;
        }

        /// <summary>
        /// Looks up the stored response for the URI. The entry's expiry is enforced only when the
        /// caller passes a cache with Expires. Without one, an entry of any age is returned. For
        /// example, an entry whose Expires is a minute before DateTime.UtcNow is deleted and null
        /// is returned.
        /// </summary>
        public virtual async Task<T> GetCachedAsync(Uri uri, RouteRequestCache cache = null)
        {
            if (Settings.IsDbCacheEnabled)
            {
                var result = await CacheDbModel.Instance.ReadAsync(uri);
                if (result == null)
                    return null;

                if (cache?.Expires != null && result.Expires < DateTime.UtcNow)
                {
                    await CacheDbModel.Instance.DeleteAsync(result);
                    return null;
                }

                try
                {
                    // Uses the content type stored with the entry, so a cached MessagePack body is
                    // decoded as MessagePack again.
                    return Deserialize(result.Response, result.ContentType);
                }
                catch (JsonReaderException ex)
                {
                    Reports.Exception(ex, uri.ToString());
                }
                catch (JsonException ex)
                {
                    Reports.Exception(ex, uri.ToString());
                }
                catch (IOException)
                {
                }
                catch (HttpRequestException)
                {
                }
                catch (TaskCanceledException)
                {
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception ex)
                {
                    Reports.Exception(ex, uri.ToString());
                }

                if (Settings.IsDbCacheEnabled)
                {
                    // Only reached when deserialization threw, so a cached entry that can't be
                    // read is removed and the next GetAsync fetches it again from the network.
                    await CacheDbModel.Instance.DeleteAsync(result);
                }
            }

            return null;
        }

        /// <summary>
        /// Sends an arbitrary object through HttpClientService and never touches the cache.
        /// </summary>
        public async Task<T> PostAsync(Uri uri, object data, CancellationToken token)
        {
            try
            {
                token.ThrowIfCancellationRequested();

                (byte[] content, string contentType) = await DependencyService.Get<HttpClientService>().PostAsync(uri, data, token);
                return Deserialize(content, contentType);
            }
            catch (JsonReaderException ex)
            {
                Reports.Exception(ex, uri.ToString());
            }
            catch (JsonException ex)
            {
                Reports.Exception(ex, uri.ToString());
            }
            catch (IOException)
            {
            }
            catch (HttpRequestException)
            {
            }
            catch (TaskCanceledException)
            {
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                Reports.Exception(ex, uri.ToString());
            }

            return null;
        }

        /// <summary>
        /// Throws on malformed input; the request methods catch these errors. A null body, or one
        /// whose UTF-8 text is empty, yields default(T), which is null because T is a class.
        /// </summary>
        public T Deserialize(byte[] content, string contentType)
        {
            if (content == null)
            {
                return default(T);
            }

            _messagePackserializerOptions ??= new MessagePackSerializerOptions(StaticCompositeResolver.Instance);

            // Only the exact string "application/msgpack" picks MessagePack. Every other content
            // type, including null, is read as UTF-8 JSON by Newtonsoft.
            if (contentType == "application/msgpack")
            {
                return MessagePackSerializer.Deserialize<T>(content, _messagePackserializerOptions);
            }

            string result = Encoding.UTF8.GetString(content);
            if (string.IsNullOrEmpty(result))
            {
                return default(T);
            }
            return JsonConvert.DeserializeObject<T>(result);
        }

        /// <summary>
        /// Posts the optional dictionary, which may be null, and unlike GetAsync it checks the body
        /// for null itself before the string conversion when deserialize is false.
        /// </summary>
        public async Task<T> PostAsync(Uri uri, CancellationToken token, bool deserialize = true, Dictionary<string, string> data = null)
        {
            try
            {
                token.ThrowIfCancellationRequested();

                (byte[] content, string contentType) = await DependencyService.Get<HttpClientService>().PostAsync(uri, data, token);

                if (!deserialize)
                {
                    if (content != null)
                        return (T)Convert.ChangeType(Encoding.UTF8.GetString(content), typeof(T));

                    return null;
                }

                return Deserialize(content, contentType);
            }
            catch (JsonReaderException ex)
            {
                Reports.Exception(ex, uri.ToString());
            }
            catch (JsonException ex)
            {
                Reports.Exception(ex, uri.ToString());
            }
            catch (IOException)
            {
            }
            catch (HttpRequestException)
            {
            }
            catch (TaskCanceledException)
            {
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                Reports.Exception(ex, uri.ToString());
            }

            return null;
        }

        /// <summary>
        /// Posts the stream under the given name through HttpClientServiceStream and parses the
        /// reply the same way as the other overloads.
        /// </summary>
        public async Task<T> PostAsync(Uri uri, string name, Stream data, CancellationToken token)
        {
            try
            {
                token.ThrowIfCancellationRequested();

                (byte[] content, string contentType) = await DependencyService.Get<HttpClientServiceStream>().PostAsync(uri, name, data, token);
                return Deserialize(content, contentType);
            }
            catch (JsonReaderException ex)
            {
                Reports.Exception(ex, uri.ToString());
            }
            catch (JsonException ex)
            {
                Reports.Exception(ex, uri.ToString());
            }
            catch (IOException)
            {
            }
            catch (HttpRequestException)
            {
            }
            catch (TaskCanceledException)
            {
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                Reports.Exception(ex, uri.ToString());
            }

            return null;
        }

        /// <summary>
        /// Same as the stream overload, but the payload is a byte array.
        /// </summary>
        public async Task<T> PostAsync(Uri uri, string name, byte[] data, CancellationToken token)
        {
            try
            {
                token.ThrowIfCancellationRequested();

                (byte[] content, string contentType) = await DependencyService.Get<HttpClientServiceStream>().PostAsync(uri, name, data, token);
                return Deserialize(content, contentType);
            }
            catch (JsonReaderException ex)
            {
                Reports.Exception(ex, uri.ToString());
            }
            catch (JsonException ex)
            {
                Reports.Exception(ex, uri.ToString());
            }
            catch (IOException)
            {
            }
            catch (HttpRequestException)
            {
            }
            catch (TaskCanceledException)
            {
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                Reports.Exception(ex, uri.ToString());
            }

            return null;
        }

        #endregion
    }
}
