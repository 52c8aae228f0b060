/*
 * A page that requests a route with an id parameter, receives a container holding one string and
 * shows that string as a URL in a web view. ContentCallback drops null or invalid responses. For
 * URLs with a fixed prefix, it pops this page and opens the URL in the external browser. It then
 * shows either the no-results page or the web view built by _Content. The constructor's
 * navigation-bar flag decides whether the page hides its bar, and on non-Android platforms that
 * choice adds an overlaid back button.
 */
namespace Common.Pages
{
	using System.Threading.Tasks;
	using Common.DataModels;
	using Common.Helpers;
	using Common.Models;
	using Common.Models.Locale;
	using Common.Models.Route;
	using Common.Models.Views;
	using Xamarin.Essentials;
	using Xamarin.Forms;

	internal class BaseUrlPage : GenericJsonContentPage<GenericContainer<string>>
	{
		private readonly bool _hasNavigationBar;

		/// <summary>
		/// The id is passed as the "id" route parameter. A null title falls back to
		/// Settings.DefaultTitle.
		/// </summary>
		protected BaseUrlPage(string path, long id, string title, bool hasNavigationBar = true) : base(new RouteRequest(path, new RouteParams().Set("id", id)))
		{
			this._hasNavigationBar = hasNavigationBar;
			this.Title = title ?? Settings.DefaultTitle;
		}

		protected override async Task ContentCallback(GenericContainer<string> data, ContentCallbackType type = ContentCallbackType.Default)
		{
			if (data == null)
			{
				return;
			}

			// A response whose user data fails the check is ignored and the current content is
			// kept.
			if (!await this.IsContentCallbackValid(data.User))
			{
				return;
			}

			// Browser launch errors are swallowed. Execution goes on past this block, so _Content
			// still builds a web view for the same URL.
			if (data.Data != null && data.Data.StartsWith("https://members.example"))
			{
				await this.NavigationPopAsync();

				try
				{
					await Browser.OpenAsync(data.Data, BrowserLaunchMode.External);
				}
				catch (System.Exception)
				{
				}
			}

			if (data.Data == null)
			{
				this.NoResultsPage();
			}
			else
			{
				this._Content(data, type);
			}
		}

		private void _Content(GenericContainer<string> data, ContentCallbackType type)
		{
			CustomWebView webView = new CustomWebView()
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Source = new UrlWebViewSource()
				{
					Url = data.Data
				},
			};

			if (!this._hasNavigationBar)
			{
				// Without a navigation bar, Android shows the bare web view while other platforms
				// get the back button from _AbsoluteLayout.
				View abs = Device.RuntimePlatform == "Android" ? webView : this._AbsoluteLayout(webView);

				NavigationPage.SetHasNavigationBar(this, false);
				NotifyLayoutView notify = new NotifyLayoutView(this, abs, null, null, type, NotifyLayoutPosition.Bottom);

				// The debug log wrapper is added only when debug logging is on. Otherwise the
				// notification view is the page content itself.
				this.Content = Settings.IsDebugLogEnabled
					? (View)new DebugLogLayoutView(notify, this.GetType())
					: notify;
			}
			else
			{
				NotifyLayoutView notify = new NotifyLayoutView(this, webView, null, null, type, NotifyLayoutPosition.Bottom);

				this.Content = Settings.IsDebugLogEnabled
					? (View)new DebugLogLayoutView(notify, this.GetType())
					: notify;
			}

			this.BackgroundColor = StyleKit.ContentBackgroundColor;
		}

		/// <summary>
		/// The web view gets proportional bounds (0,0,1,1), so it fills the layout. The back button
		/// is placed at 5% of the width and height from the top-left, 50 units wide with automatic
		/// height. It is added last so it draws over the web view.
		/// </summary>
		private View _AbsoluteLayout(View content)
		{
			AbsoluteLayout layout = new AbsoluteLayout();

			AbsoluteLayout.SetLayoutFlags(content, AbsoluteLayoutFlags.All);
			AbsoluteLayout.SetLayoutBounds(content, new Rectangle(0, 0, 1, 1));
			layout.Children.Add(content);

			Button backButton = AppButton.Primary(Translation.T("Atgal"), async (sender, e) =>
			{
				await this.NavigationPopAsync();
			}, 11);

			AbsoluteLayout.SetLayoutFlags(backButton, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.YProportional);
			AbsoluteLayout.SetLayoutBounds(backButton, new Rectangle(0.05, 0.05, 50, AbsoluteLayout.AutoSize));
			layout.Children.Add(backButton);

			return layout;
		}
	}
}
