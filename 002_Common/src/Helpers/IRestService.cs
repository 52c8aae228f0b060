using System;
using System.Threading;
using System.Threading.Tasks;
using Common.Models.Route;

namespace Common.Helpers
{
    /// <summary>
    /// The GET of GenericRestService and ResilientRestService, so a caller can pick either.
    /// </summary>
    public interface IRestService<T> where T : class
    {
        Task<T> GetAsync(Uri uri, CancellationToken token, RouteRequestCache cache = null, bool deserialize = true);
    }
}
