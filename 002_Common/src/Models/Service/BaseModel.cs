/*
 * Shared base for the service models, made of static Get and Post helpers that send HTTP requests
 * through GenericRestService and deserialize the reply into T. Each helper first checks
 * Connectivity.IsConnected and returns null when the device is offline. Web, HTTP and cancellation
 * exceptions are swallowed and also yield null. Any other exception is reported through
 * Reports.Exception with the URL, and then null is returned. Get also serializes requests per URL,
 * while the Post overloads run without that lock.
 */
using Common.Helpers;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Common.Models.Service
{
    public class BaseModel
    {
        #region Get
        /// <summary>
        /// Holds one SemaphoreSlim with a count of 1 per URL string, so at most one Get for the
        /// same URL runs at a time; different URLs do not block each other.
        /// </summary>
        private static readonly ConcurrentDictionary<string, SemaphoreSlim> SemaphoreSlimLocker = new ConcurrentDictionary<string, SemaphoreSlim>();

        /// <summary>
        /// Get hands GetAsync no RouteRequestCache, so the reply always comes from the server;
        /// readFromCache: false lets a caller state that it needs a fresh reply.
        /// </summary>
        protected static async Task<T> Get<T>(
            string url,
            bool deserialize = true,
            CancellationToken token = default,
            bool readFromCache = true
        )
            where T : class
        {
            try
            {
                if (Connectivity.IsConnected)
                {
                    // GetOrAdd creates the semaphore on the first use of this URL, and later calls
                    // reuse the stored one.
                    SemaphoreSlimLocker.GetOrAdd(url, s => new SemaphoreSlim(1, 1));

                    // WaitAsync sits outside the inner try, so if the token cancels the wait, the
                    // finally is skipped and no slot that was never taken gets released; the
                    // cancellation is then caught below and null is returned.
                    await SemaphoreSlimLocker[url].WaitAsync(token);

                    try
                    {
                        var service = GenericRestService<T>.Create();
                        return await service.GetAsync(new Uri(url), token, deserialize: deserialize);
                    }
                    finally
                    {
                        SemaphoreSlimLocker[url].Release();
                    }
                }
            }
            catch (WebException) { }
            catch (HttpRequestException) { }
            catch (TaskCanceledException) { }
            catch (OperationCanceledException) { }
            catch (Exception e)
            {
                Reports.Exception(e, url);
            }

            // Reached when the device is offline or after any caught exception.
            return null;
        }
        #endregion

        #region Post
        protected static async Task<T> Post<T>(
            string url,
            object data,
            CancellationToken token = default
        ) where T : class
        {
            try
            {
                if (Connectivity.IsConnected)
                {
                    // This overload takes an arbitrary object as the request body and builds its
                    // service through the Create factory.
                    return await GenericRestService<T>.Create()
                        .PostAsync(new Uri(url), data, token);
                }
            }
            catch (WebException) { }
            catch (HttpRequestException) { }
            catch (TaskCanceledException) { }
            catch (OperationCanceledException) { }
            catch (Exception e)
            {
                Reports.Exception(e, url);
            }

            return null;
        }

        protected static async Task<T> Post<T>(
            string url, 
            bool deserialize = true,
            Dictionary<string, string> data = null,
            CancellationToken token = default
        ) where T : class
        {
            try
            {
                if (Connectivity.IsConnected)
                {
                    var service = new GenericRestService<T>();
                    // With deserialize false the raw reply is returned, which BillingModel uses to
                    // read a plain string; data is an optional string dictionary sent with the
                    // request.
                    return await service.PostAsync(new Uri(url), token, deserialize, data);
                }
            }
            catch (WebException) { }
            catch (HttpRequestException) { }
            catch (TaskCanceledException) { }
            catch (OperationCanceledException) { }
            catch (Exception e)
            {
                Reports.Exception(e, url);
            }

            return null;
        }

        protected static async Task<T> Post<T>(
           string url,
           string name,
           byte[] data,
           CancellationToken token = default
       ) where T : class
        {
            try
            {
                if (Connectivity.IsConnected)
                {
                    var service = new GenericRestService<T>();
                    // Sends the byte array under the given name.
                    return await service.PostAsync(new Uri(url), name, data, token);
                }
            }
            catch (WebException) { }
            catch (HttpRequestException) { }
            catch (TaskCanceledException) { }
            catch (OperationCanceledException) { }
            catch (Exception e)
            {
                Reports.Exception(e, url);
            }

            return null;
        }

        protected static async Task<T> Post<T>(
           string url,
           string name,
           Stream data,
           CancellationToken token = default
       ) where T : class
        {
            try
            {
                if (Connectivity.IsConnected)
                {
                    var service = new GenericRestService<T>();
                    // Works like the byte-array overload but takes the content from a Stream.
                    return await service.PostAsync(new Uri(url), name, data, token);
                }
            }
            catch (WebException) { }
            catch (HttpRequestException) { }
            catch (TaskCanceledException) { }
            catch (OperationCanceledException) { }
            catch (Exception e)
            {
                Reports.Exception(e, url);
            }

            return null;
        }
        #endregion
    }
}
