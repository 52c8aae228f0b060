/*
 * Web page that opens the authorized mutual-wishes list URL with the type parameter set to 1,
 * reports itself on construction and sets its translated title.
 */
using Common.Helpers;
using Common.Models;
using Common.Models.Locale;
using Common.Models.Route;
using Xamarin.Forms;
using static Common.Models.Locale.Translation;

namespace Common.Pages.QuestionGame
{
    class BothWantsPage : WebPage
    {
        private const string RouterRequestPath = "questiongameplus/bothwants";

        public BothWantsPage() : base(Router.Authorized(Auth.Ident, Router.Url(new RouteRequest(RouterRequestPath, new RouteParams().Set("type", 1)))), T("Abipusis"), null, true, false)
        {
            _Constructor();
        }

        private void _Constructor()
        {
            // Assigns TitleReports and passes the same string to the page report in one step.
            Reports.Page(GetType(), TitleReports = "Abipusis - Ar norėtum susitikti?");

            Title = T("Abipusis");
        }
    }
}
