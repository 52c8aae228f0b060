/*
 * A tab container that styles its bar for Android and iOS, relays load notifications from child
 * content pages and makes a newly selected tab's content appear. Each BaseContentPage child is
 * subscribed to in OnChildAdded and unsubscribed from in OnChildRemoved, so its PageLoaded reaches
 * this page's own PageLoaded only while it is attached. OnCurrentPageChanged calls
 * InvokeOnAppearing on the selected content page, or on a nested tabbed page's current page if
 * that page has not loaded. Setting IsTabsVisible only raises TabsVisibleRequested and does not
 * change the bar itself.
 */
namespace Common.Pages
{
	using Common.Helpers;
	using Common.Models;
	using System.Linq;
	using Xamarin.Forms.PlatformConfiguration;
	using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
	using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
	using TabbedPage = Xamarin.Forms.TabbedPage;

	public class BaseTabbedPage : TabbedPage
	{
		public event PageLoadedEventHandler PageLoaded;

		public delegate void PageLoadedEventHandler(string url);

		protected string TitleReports { get; set; }

		/// <summary>
		/// bottom affects only the Android toolbar: true puts the tabs at the bottom and false at
		/// the top. Swipe paging and smooth scroll are turned off, so on Android tabs change only
		/// by tapping.
		/// </summary>
		protected BaseTabbedPage(bool bottom = true)
		{
			ContentPageHelper.UpdateNavigationPage(this, null, null, StyleKit.CustomNavigationPageBarImage, null);

			this.On<Android>().SetToolbarPlacement(bottom ? ToolbarPlacement.Bottom : ToolbarPlacement.Top);
			this.On<Android>().DisableSwipePaging();
			this.On<Android>().DisableSmoothScroll();
			this.On<iOS>().SetTranslucencyMode(TranslucencyMode.Opaque);

			this.SelectedTabColor = ColorPalette.Blue.Background;
			// The dark mode flag is read once here, so this page keeps its unselected tab color if
			// the mode changes later.
			this.UnselectedTabColor = PropertyStorage.IsDarkModeEnabled ? ColorPalette.White.Background : ColorPalette.Black.Background;
			this.BarTextColor = StyleKit.NavigationBarTextColor;
			this.BarBackgroundColor = StyleKit.NavigationBarBackgroundColor;
			this.BackgroundColor = StyleKit.NavigationBarBackgroundColor;
		}

		private void OnChildLoaded(string url)
		{
			this.PageLoaded?.Invoke(url);
		}

		protected override void OnChildAdded(Xamarin.Forms.Element child)
		{
			if (child is BaseContentPage nvc)
			{
				nvc.PageLoaded += this.OnChildLoaded;
			}

			base.OnChildAdded(child);
		}

		protected override void OnChildRemoved(Xamarin.Forms.Element child, int oldLogicalIndex)
		{
			if (child is BaseContentPage nvc)
			{
				// Mirrors the subscription in OnChildAdded, so a removed page no longer forwards
				// its loads here.
				nvc.PageLoaded -= this.OnChildLoaded;
			}

			base.OnChildRemoved(child, oldLogicalIndex);
		}

		protected override void OnCurrentPageChanged()
		{
			base.OnCurrentPageChanged();

			if (this.Children.Count == 0)
			{
				return;
			}

			// IndexOf returns -1 when CurrentPage is not among Children. ElementAtOrDefault(-1)
			// then yields null, so the method returns before indexing.
			int selected = this.Children.IndexOf(this.CurrentPage);

			if (this.Children.ElementAtOrDefault(selected) == null)
			{
				return;
			}

			// if we have tabbed child page, determine is its selected page content needs refreshing
			if (this.Children[selected] is BaseTabbedPage child)
			{
				if (child.CurrentPage is BaseContentPage childPage && !childPage.IsPageLoaded)
				{
					childPage.InvokeOnAppearing();
				}
			}

			// content page is in modal navigation page, parent will be null if Reports.Page event has been sent
			if (this.Children[selected] is BaseContentPage content && content.Parent != null && content.Parent.Parent == null)
			{
				content.InvokeOnAppearing();
			}
		}

		private void _OnTabsVisibleRequested(bool isVisible)
		{
			this.TabsVisibleRequested?.Invoke(this, isVisible);
		}

		public bool IsTabsVisible
		{
			// The property is write-only: assigning a value just forwards it to
			// TabsVisibleRequested.
			set => this._OnTabsVisibleRequested(value);
		}

		public event System.EventHandler<bool> TabsVisibleRequested;

		/// <summary>
		/// Selects the first tab. First throws when Children is empty, so this needs at least one
		/// tab.
		/// </summary>
		public virtual void Reload()
		{
			this.CurrentPage = this.Children.First();
		}
	}
}
