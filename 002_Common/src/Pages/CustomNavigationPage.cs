/*
 * A navigation page that applies StyleKit bar colors and handles gesture callbacks. A right swipe
 * from the edge pops the top page when the stack holds more than one page and that page shows a
 * back button. OnPopView cancels the pending service requests of a content page. Other swipe
 * directions do nothing.
 */
namespace Common.Pages
{
	using System.Collections.Generic;
	using Common.Models;

	public class CustomNavigationPage : Xamarin.Forms.NavigationPage, IGestureListener
	{
		public readonly Dictionary<long, string> LikesCache = new Dictionary<long, string>();
		public bool IsDarkModeEnabled { get; private set; }

		public CustomNavigationPage(Xamarin.Forms.Page root) : base(root)
		{
			this.BarBackgroundColor = StyleKit.NavigationBarBackgroundColor;
			this.BarTextColor = StyleKit.NavigationBarTextColor;
			// This is a snapshot taken at construction. A later change in storage is not reflected
			// here.
			this.IsDarkModeEnabled = PropertyStorage.IsDarkModeEnabled;
		}

		public void OnPopView(Xamarin.Forms.Page page)
		{
			if (page is BaseContentPage contentPage)
			{
				contentPage.CancelServiceRequests();
			}
		}

		public void OnSwipeRight(bool edge)
		{
			if (this.Navigation.NavigationStack.Count > 1 & edge && Xamarin.Forms.NavigationPage.GetHasBackButton(this.Navigation.NavigationStack[this.Navigation.NavigationStack.Count - 1]))
			{
				this.Navigation.PopAsync();
			}
		}

		public void OnSwipeDown(bool edge)
		{
		}

		public void OnSwipeUp(bool edge)
		{
		}

		public void OnSwipeLeft(bool edge)
		{
		}

		public event System.EventHandler<bool> TabsVisibleRequested;
	}
}
