/*
 * Tabbed page for album view requests. Both constructors run the same setup, which sets the report
 * name and title and adds the pending tab ahead of the approved tab.
 */
using Common.DataModels;
using Common.Models.Locale;
using Common.Models.Route;

namespace Common.Pages.Gallery
{
    class RequestPage : BaseTopTabbedPage
    {
        public RequestPage(RouterNavigation nav = null)
        {
            this._Constructor();
        }
       
        public RequestPage()
        {
            this._Constructor();
        }

        private void _Constructor()
        {
            Helpers.Reports.Page(this.GetType(), this.TitleReports = "Prašymai peržiūrėti albumus");
            this.Title = Translation.T("Prašymai peržiūrėti albumus");

            this.Children.Add(new RequestPendingPage());
            this.Children.Add(new RequestOpenedPage());
        }
    }
}
