/*
 * Carries what Router needs to build a URL: an optional host, a path, parameters, a scheme flag
 * and cache settings. Every constructor leaves Params non-null, which Router.Auth relies on.
 */
namespace Common.Models.Route
{
    public class RouteRequest
    {
        public RouteRequest()
        {
            Params = new RouteParams();
        }

        public RouteRequest(RouterNavigation nav, RouteRequestCache cache = null)
        {
            Cache = cache;
            Path = nav.Path();
            Params = nav.Params ?? new RouteParams();
        }

        /// <summary>
        /// Secured asks Router.Format for https when the host uses its default port.
        /// </summary>
        public RouteRequest(string path, RouteParams param = null, RouteRequestCache cache = null, string host = null, bool secured = false)
        {
            Host = host;
            Path = path;
            Cache = cache;
            Secured = secured;
            Params = param ?? new RouteParams();
        }

        public string Host { get; set; }

        public string Path { get; set; }

        public bool Secured { get; set; }

        public RouteParams Params { get; set; }

        public RouteRequestCache Cache { get; set; }
    }
}
