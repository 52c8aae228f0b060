/*
 * Opens a web page at the usersettings/hideprofile route, with the URL built by Router.Url and
 * then passed through Router.Authorized together with Auth.Ident.
 */
using Common.Helpers;
using Common.Models;
using Common.Models.Locale;
using Common.Models.Route;

namespace Common.Pages.UserSettings
{
	class DeleteProfileWebPage : WebPage
	{
		public DeleteProfileWebPage() : base(
			url: Router.Authorized(Auth.Ident, Router.Url(new RouteRequest("usersettings/hideprofile", new RouteParams(), null, null, true)), true)
		)
		{
			Reports.Page(GetType(), TitleReports = "Srautas - įrašas");
			Title=Translation.T("Panaikinti anketą");
		}
	}
}
