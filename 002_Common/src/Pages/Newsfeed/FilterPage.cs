/*
 * Shows the newsfeed filter form for the route "newsfeed/filter", prefilled with the current
 * parameters. When the form closes, it passes the chosen FilterParams to the parent MainPage's
 * FilterUpdated.
 */
using System.Threading.Tasks;
using Common.DataModels;
using Common.Models.Locale;
using Common.Models.Route;

namespace Common.Pages.Newsfeed
{
    internal class FilterPage : GenericBaseFilterPage<FilterItem>
    {
        /// <summary>
        /// May be null; CloseCallback then skips the update.
        /// </summary>
        private readonly MainPage _parent;

        #region Constructor

        public FilterPage(MainPage parent, RouteParams routeParams) : base(new RouteRequest(
            "newsfeed/filter", routeParams, null, null, false
        ))
        {
            Helpers.Reports.Page(GetType(), TitleReports = "Srautas - filtras");

            _parent = parent;
        }

        #endregion

        protected override string FilterPrefix()
        {
            return "Newsfeed";
        }

        /// <summary>
        /// Returns each filter item unchanged.
        /// </summary>
        protected override FilterItem FilterItem(FilterItem data)
        {
            return data;
        }

        /// <summary>
        /// Synchronous, so it returns a completed task after handing the parameters to the parent.
        /// </summary>
        protected override Task CloseCallback()
        {
            _parent?.FilterUpdated(FilterParams);

            return Task.CompletedTask;
        }
    }
}
