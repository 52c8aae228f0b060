/*
 * Shows the notifications screen as a web page: both constructors give the base class an
 * authorized notifications URL and the translated title, then run one shared setup step.
 */
using Common.Helpers;
using Common.Models;
using Common.Models.Locale;
using Common.Models.Route;
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace Common.Pages;

class NotificationsPage : WebPage
{
    #region Constants
    public const string RouterRequestPath = "notifications/index";
    
    private static readonly string PageTitle = "Pranešimai";
    #endregion

    public NotificationsPage() : base(Router.Authorized(Auth.Ident, Router.Url(new RouteRequest(RouterRequestPath))), Translation.T(PageTitle))
    {
        _Constructor();
    }

    public NotificationsPage(RouterNavigation nav = null) : base(Router.Authorized(Auth.Ident, Router.Url(new RouteRequest(RouterRequestPath))), Translation.T(PageTitle))
    {
        _Constructor();
    }

    private void _Constructor()
    {
        // Logs the page view under this type and stores the untranslated title in TitleReports
        // within the same expression.
        Reports.Page(GetType(), TitleReports = "Pranešimai");
        Title = Translation.T(PageTitle);
    }
}
