/*
 * Shorthand generic page classes that fill in default type arguments, GenericPaginator<T> as the
 * paginator and then string as the third argument, and pass the RouteRequest through unchanged.
 */
using Common.DataModels;
using Common.Models.Route;

namespace Common.Pages
{
    public class GenericBaseGridListPage<T> : GenericBaseGridListPage<T, GenericPaginator<T>> where T : class
    {
        protected GenericBaseGridListPage(RouteRequest req) : base(req)
        {
            
        }
    }

    public class GenericBaseGridListPage<T, TP> : GenericBaseGridListPage<T, TP, string> where T : class where TP: IGenericPaginator<T>
    {
        protected GenericBaseGridListPage(RouteRequest req) : base(req)
        {
        }
    }
}
