/*
 * Builds a page whose URL for the "verify/whatisphotoverification" route goes through
 * Router.Authorized with Auth.Ident, and whose title is passed through Translation.T.
 */
using Common.Models;
using Common.Models.Locale;
using Common.Models.Route;

namespace Common.Pages.Verify
{
    class HelpPage : WebPage
    {
        public HelpPage() : base(Router.Authorized(Auth.Ident,
                Router.Url(new RouteRequest("verify/whatisphotoverification", (RouteParams)null, (RouteRequestCache)null, (string)null, false)), true),
                Translation.T("Nuotraukos patvirtinimas"), null, true, false)
        {
        }
    }
}
