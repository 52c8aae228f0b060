/*
 * Opens the "more about me" editor as an authorized web page with a navigation bar. Each
 * constructor builds a route, turns it into a URL with Router.Url and wraps it with
 * Router.Authorized using Auth.Ident. The three constructors differ only in the route: one taken
 * from router navigation, the fixed path, or the fixed path with a return URL.
 */
using Common.Models;
using Common.Models.Locale;
using Common.Helpers;
using Common.Models.Route;

namespace Common.Pages.Account
{
	internal class ChooseDetailsPage : WebPage
	{
		public const string RouterRequestPath = "account/choosedetails";

		public ChooseDetailsPage(RouterNavigation nav = null) : base(
			url: Router.Authorized(
				Auth.Ident,
				Router.Url(new RouteRequest(nav, null)),
				true
			),
			title: Translation.T("Daugiau apie mane"),
			navigation: null,
			navbar: true
		)
		{
			_Constructor();
		}

		public ChooseDetailsPage() : base(
			url: Router.Authorized(
				Auth.Ident,
				Router.Url(new RouteRequest(RouterRequestPath, null, null, null, true)),
				true
			),
			title: Translation.T("Daugiau apie mane"),
			navigation: null,
			navbar: true
		)
		{
			_Constructor();
		}

		public ChooseDetailsPage(string returnUrl) : base(
			url: Router.Authorized(
				Auth.Ident,
				Router.Url(new RouteRequest(RouterRequestPath, new RouteParams().Set("r", returnUrl, unique: true), null, null, true)),
				true
			),
			title: Translation.T("Daugiau apie mane"),
			navigation: null,
			navbar: true
		)
		{
			_Constructor();
		}

		private void _Constructor()
		{
			Reports.Page(GetType(), TitleReports = "Daugiau apie mane duomenų redagavimas");

			Title = Translation.T("Daugiau apie mane");
		}
	}
}
