/*
 * Builds the top-tabbed newsfeed screen from four child tabs, chooses the tab that opens first,
 * and forwards filter changes to the tabs that show filtered results. Every constructor funnels
 * into one shared setup routine.
 */
using System;
using Common.Helpers;
using Common.Models;
using Common.Models.Locale;
using Common.Models.Route;
using Xamarin.Forms;
using System.Linq;

namespace Common.Pages.Newsfeed
{
	public class MainPage : BaseTopTabbedPage
	{
		public MainPage(RouterNavigation nav = null)
		{
			this._Constructor(null, nav);
		}
	
		public MainPage(Type activeTab)
		{
			this._Constructor(activeTab, null);
		}
	
		public MainPage()
		{
			this._Constructor();
		}
		
		private void _Constructor(Type activeTab = null, RouterNavigation nav = null)
		{
			PropertyStorage.SetShouldReloadPage(typeof(MenuPage));
			
			Reports.Page(this.GetType(), TitleReports = _pageTitle);
	
			AutomationId = "MainPage";
	
			Title = _pageTitle;
			
			if (nav != null)
			{
				this.Children.Add(_defaultPage = new DefaultPage(nav.Params));
                this.Children.Add(_topPage = new TopPage(nav.Params));
                this.Children.Add(new ImportantPage(nav.Params));
			}
            else
            {
                this.Children.Add(_defaultPage = new DefaultPage());
                this.Children.Add(_topPage = new TopPage());
                this.Children.Add(new ImportantPage());
            }

            this.Children.Add(new MyPage());

            if (PropertyStorage.HasImportantNewsfeedEntries)
            {
                // Index 2 is the important tab, given the order in which the children are added
                // above.
                CurrentPage = this.Children[2];
            }

            // This is checked after the important-entries rule so an explicit tab wins. The match
            // is on exact type, and with no match the earlier choice stays.
            if (activeTab != null)
            {
                var tab = this.Children.FirstOrDefault(x => x.GetType() == activeTab);
                if (tab != null)
                {
                    CurrentPage = tab;
                }
            }
		}
	
		/// <summary>
		/// Only the default and top tabs are refreshed; the important tab and MyPage keep their
		/// content.
		/// </summary>
		public void FilterUpdated(RouteParams routeParams)
        {
            _defaultPage?.FilterUpdated(routeParams);
            _topPage?.FilterUpdated(routeParams);
        }
	
		private DefaultPage _defaultPage;
		private TopPage _topPage;
	
		private readonly string _pageTitle = Translation.T("Srautas");
	}
}
