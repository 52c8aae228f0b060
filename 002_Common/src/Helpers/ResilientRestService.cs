/*
 * Fetches a resource over HTTP with up to three attempts, optionally storing and reusing responses
 * in the database cache. GetAsync consults GetCachedAsync first, then downloads through the
 * globally registered HttpClientService. It saves the bytes with their content type and
 * deserializes them through the base class. GetAsync touches the cache only when
 * Settings.IsDbCacheEnabled is on and the caller's cache options carry an Expires value.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Common.Helpers.HttpClient;
using Common.Models;
using Common.Models.Db;
using Common.Models.Db.Objects;
using Common.Models.Route;
using Xamarin.Forms;

namespace Common.Helpers
{
    public class ResilientRestService<T> : GenericRestService<T> where T : class
    {
        /// <summary>
        /// Returns null when caching is off or nothing is stored. An expired entry is deleted and
        /// treated as missing only when the caller passes an Expires value; otherwise it is
        /// returned regardless of age. An entry that fails to deserialize is deleted and the
        /// exception rethrown.
        /// </summary>
        public override async Task<T> GetCachedAsync(Uri uri, RouteRequestCache cache = null)
        {
            if (Settings.IsDbCacheEnabled)
            {
                var data = await CacheDbModel.Instance.ReadAsync(uri);
                
                if (data != null)
                {
                    if (cache?.Expires != null && data.Expires < DateTime.UtcNow)
                    {
                        await CacheDbModel.Instance.DeleteAsync(data);

                        return null;
                    }

                    try
                    {
                        return this.Deserialize(data.Response, data.ContentType);
                    }
                    catch (Exception)
                    {
                        if (Settings.IsDbCacheEnabled)
                        {
                            await CacheDbModel.Instance.DeleteAsync(data);
                        }

                        throw;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// IO and HTTP failures are retried silently. Other exceptions are remembered, and only the
        /// last one is reported, with the URI as details. Cancellation ends at once with default.
        /// Each failed attempt, including the third, is followed by a three-second wait.
        /// </summary>
        public override async Task<T> GetAsync(Uri uri, CancellationToken token, RouteRequestCache cache = null, bool deserialize = true)
        {
            Exception lastException = null;

            for (var i = 1; i <= 3; i++)
            {
                try
                {
                    token.ThrowIfCancellationRequested();

                    if (Settings.IsDbCacheEnabled && cache?.Expires != null)
                    {
                        var cached = await this.GetCachedAsync(uri, cache);
                        
                        if (cached != null)
                        {
                            return cached;
                        }
                    }
                    
                    var data = await DependencyService.Get<Common.Helpers.HttpClient.HttpClientService>(DependencyFetchTarget.GlobalInstance).GetBytesAsync(uri, token, client: HttpClientTypes.Cached);
                    var bytes = data.Item1;
                    var content = data.Item2;

                    if (bytes == null)
                    {
                        // A null body returns default without retrying.
                        return default;
                    }

                    if (Settings.IsDbCacheEnabled && cache?.Expires != null)
                    {
                        // The body is saved before it is deserialized, so an unparsable body gets
                        // stored. On the next attempt GetCachedAsync throws on that entry and
                        // deletes it, so the attempt after that downloads afresh.
                        await CacheDbModel.Instance.SaveAsync(uri, bytes, content, cache);
                    }

                    if (!deserialize)
                    {
                        // Returns the body as text, which Convert.ChangeType can hand back only
                        // when T accepts a string, such as string itself.
                        return (T)Convert.ChangeType(System.Text.Encoding.UTF8.GetString(bytes), typeof(T));
                    }

                    return this.Deserialize(bytes, content);
                }
                catch (IOException)
                {
                }
                catch (HttpRequestException)
                {
                }
                catch (TaskCanceledException)
                {
                    // TaskCanceledException derives from OperationCanceledException, so it must be
                    // caught first; both stop the retries.
                    return default;
                }
                catch (OperationCanceledException)
                {
                    return default;
                }
                catch (Exception ex)
                {
                    lastException = ex;
                }

                await ExtendedTask.Delay(3000);
            }

            if (lastException != null)
            {
                Reports.Exception(lastException, uri.ToString());
            }

            return default;
        }
    }
}
