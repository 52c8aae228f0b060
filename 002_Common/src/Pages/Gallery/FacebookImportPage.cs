/*
 * Gets a Facebook token when the page is constructed. On success it opens a web page at the
 * authorized "facebook/token" route with the token, then removes itself from the stack so going
 * back skips it. On failure it shows the app's main page.
 */
using Common.Models;
using Common.Models.Locale;
using Common.Models.Route;
using Common.Models.Service;
using Xamarin.Forms;

namespace Common.Pages.Gallery
{
	public class FacebookImportPage : BaseContentPage
	{
		public const string RouterRequestPath = "gallery/facebook";
		
		/// <summary>
		/// The navigation argument is ignored; this overload only delegates to the parameterless
		/// constructor.
		/// </summary>
		public FacebookImportPage(RouterNavigation nav = null) : this()
		{
		}
		
		public FacebookImportPage()
		{
			ExtendedMainThread.BeginInvokeOnMainThread(async () =>
			{
				await FacebookTokenAsync(async token =>
				{
					await Navigation.PushAsync(new WebPage(Router.Authorized(Auth.Ident, Router.Url(new RouteRequest("facebook/token", new RouteParams().Set("token", token)))), 
						string.Format(Translation.T("Įkelti nuotraukas iš {0}"), "Facebook")));
					
					Navigation.RemovePage(this);
				}, async () =>
				{
					await App.Instance.DisplayMainPage();
				});
			});
		}	
	}
}
