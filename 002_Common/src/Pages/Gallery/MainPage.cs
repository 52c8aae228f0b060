/*
 * Tabbed gallery screen with newest, top and own-album tabs, the last being given this page as its
 * parent. Both constructors run the same setup, and the navigation argument is ignored.
 */
using Common.Models;
using Common.Models.Locale;
using Common.Models.Route;
using Common.Models.Service;
using Xamarin.Forms;

namespace Common.Pages.Gallery
{
	internal class MainPage : BaseTopTabbedPage
	{
		public MainPage(RouterNavigation nav = null)
		{
			_Constructor();
		}
		
		public MainPage()
		{
			_Constructor();
		}
		
		private void _Constructor()
		{
			Helpers.Reports.Page(GetType(), TitleReports = "Galerijos");
			
			Title = Translation.T("Fotogalerijos");

			Children.Add(new NewestPage());
			Children.Add(new TopPage());
			Children.Add(new MyPage(this, Translation.T("Mano")));
		}
	}
}
