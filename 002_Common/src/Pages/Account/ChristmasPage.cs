/*
 * Shows the Christmas tree page as an authorized web page, routed from router navigation, from a
 * member id, or from the fixed index path. Each constructor wraps the URL built by Router.Url with
 * Router.Authorized using Auth.Ident. Every constructor also reports the page, sets the title and
 * schedules a navigation reload one second later.
 */
using System;
using Common.Models;
using Common.Models.Locale;
using Common.Helpers;
using Common.Models.Route;

namespace Common.Pages.Account
{
	internal class ChristmasPage : WebPage
	{
		public const string RouterRequestPath = "christmas/index";
		static readonly string PageTitle = "Papuošk eglutę";

		public const string RouterRequestUserPath = "kaledos/narys/{0}";

		public ChristmasPage(RouterNavigation nav = null) : base(
			url: Router.Authorized(
				Auth.Ident,
				Router.Url(new RouteRequest(nav, null)),
				true
			),
			title: Translation.T(PageTitle),
			navigation: null,
			navbar: true
		)
		{
			_Constructor();
		}

		/// <summary>
		/// The member id is formatted into the user path, e.g. 42 gives "kaledos/narys/42".
		/// </summary>
		public ChristmasPage(long userId) : base(
			url: Router.Authorized(
				Auth.Ident,
				Router.Url(new RouteRequest(string.Format(RouterRequestUserPath, userId))),
				true
			),
			title: Translation.T(PageTitle),
			navigation: null,
			navbar: true
		)
		{
			_Constructor();
		}

		public ChristmasPage() : base(
			url: Router.Authorized(
				Auth.Ident,
				Router.Url(new RouteRequest(RouterRequestPath)),
				true
			),
			title: Translation.T(PageTitle),
			navigation: null,
			navbar: true
		)
		{
			_Constructor();
		}

		private void _Constructor()
		{
			Reports.Page(GetType(), TitleReports = "Papuošk eglutę");

			Title = Translation.T(PageTitle);

			// Posted to the main thread and not awaited, so construction returns at once and the
			// navigation reload is signalled after a 1000 ms delay.
			ExtendedMainThread.BeginInvokeOnMainThread(new Action(async () =>
			{
				await ExtendedTask.Delay(1000);
				Messaging.SetNavigationReload();
			}));
		}
	}
}
