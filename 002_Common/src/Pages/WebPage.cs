/*
 * Shows a site page in a web view and turns many of that page's link navigations into native app
 * screens. The constructor only stores its settings. OnAppearing builds the view through _Content,
 * which creates either the web view layout or a no-internet view with a retry action, and a
 * connectivity handler rebuilds it when the network access level changes. Each navigation the web
 * view starts goes to _OnWebViewOnNavigating, which tries _SmsRouting and then _NativeRouting.
 * _NativeRouting walks an ordered chain of url matchers that cancel the web load and push a native
 * page, and a static semaphore shared by every instance makes those actions run one at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Common.DataModels;
using Common.Extensions;
using Common.Helpers;
using Common.Models;
using Common.Models.Db;
using Common.Models.Locale;
using Common.Models.Route;
using Common.Models.Service;
using Common.Models.Views;
using Common.Pages.Account;
using Common.Pages.Games;
using Common.Pages.Gallery;
using Common.Pages.Guest;
using Common.Pages.Members;
using Common.Pages.Messages;
using Common.Pages.Newsfeed;
using Common.Pages.Payments;
using Common.Pages.PhotoCompetition;
using Common.Pages.QuestionGame;
using Common.Pages.Stats;
using Common.Pages.UserSettings;
using Newtonsoft.Json;
using Plugin.Media;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Common.Pages
{
	/// <summary>
	/// Its protected static helpers give derived pages the same url matching that _NativeRouting
	/// uses. OpenUrl and Javascript let derived pages drive the current web view.
	/// </summary>
	internal class WebPage : BaseContentPage
	{
		/// <summary>
		/// Static with one permit, so it is shared by every WebPage instance. While one routed
		/// action is pushing a page or opening a browser, a routed navigation from any other web
		/// page waits for it.
		/// </summary>
		protected static readonly SemaphoreSlim SemaphoreSlimLocker = new SemaphoreSlim(1, 1);
		
		private readonly string _url;
		private readonly HorizontalScrollView _navigation;
		private readonly bool _redirectNative;
		private readonly bool _navbar;
		
		/// <summary>
		/// Created by _LayoutView on each rebuild and null until the page first appears, which is
		/// why every helper that uses it checks for null first.
		/// </summary>
		private CustomWebView _webView;
		private PreloaderLayoutView _preloader;
		private StackLayout _content;
		/// <summary>
		/// Built once in the constructor so the same delegate instance can be removed in
		/// OnDisappearing; a fresh lambda would not be equal to the one that was added.
		/// </summary>
		private readonly EventHandler<Xamarin.Essentials.ConnectivityChangedEventArgs> _connectivityChanged;
		
		/// <summary>
		/// Set on the first OnAppearing, so later appearances keep the existing web view and its
		/// history unless ShouldReloadPage asks for a rebuild.
		/// </summary>
		protected bool IsLoaded { get; private set; }
		/// <summary>
		/// False from the moment a navigation starts until the Navigated callback has finished its
		/// main-thread work.
		/// </summary>
		public bool IsPageLoaded { get; private set; }

		/// <summary>
		/// Empty rather than null when no web view exists yet or its source is not a url source.
		/// </summary>
		protected string CurrentUrl => _webView?.Source is UrlWebViewSource source ? source.Url : string.Empty;

		/// <summary>
		/// Forwarded to the web view in _LayoutView; see there for when handlers must be attached.
		/// </summary>
		public event EventHandler<WebNavigatingEventArgs> Navigating;
		
		/// <summary>
		/// Keys are url fragments; a non-empty value is a second fragment whose presence lets back
		/// go through again. OnBackPressed uses plain substring tests on the current url, so a key
		/// also matches any longer url that contains it.
		/// </summary>
		private readonly Dictionary<string, string> pagesWithEnabledBackButton = new Dictionary<string, string>
		{
			{"newsfeed/index", "from="},
			{"wouldlikegame/index", ""},
			{"beminegame/index", ""},
			{"perfectcouplegame/index", ""},
			{"account/redirect/encoded", ""},
			{"fortuna/index", ""},
			{"pranesimai", "page="},
			{"knzona/kreditai", ""},
			{"around/game", ""},
			{"members/unseengame", ""},
			{"game/love", ""},
			{"newsfeed/item", ""}
		};

		/// <summary>
		/// Title falls back to Settings.DefaultTitle when null. No view is built here; OnAppearing
		/// creates the content.
		/// </summary>
		public WebPage(string url, string title = null, HorizontalScrollView navigation = null, bool redirectNative = true, bool navbar = false)
		{
			_url = url;
			_navigation = navigation;
			_redirectNative = redirectNative;
			_navbar = navbar;
			Title = title ?? Settings.DefaultTitle;
			// The access level is captured in a local that the handler overwrites on each event,
			// so a rebuild happens only when the level really changes: Internet to Internet does
			// nothing, Internet to None rebuilds into the no-internet view. The rebuild rechecks
			// Helpers.Connectivity.IsConnected rather than using the event's value.
			var networkAccess = Xamarin.Essentials.Connectivity.NetworkAccess;
			_connectivityChanged = (sender, e) =>
			{
				var access = networkAccess;
				networkAccess = e.NetworkAccess;
				if (access == networkAccess) return;
				_Content(_url, Helpers.Connectivity.IsConnected);
			};
		}
		
		protected override void OnAppearing()
		{
			base.OnAppearing();
			// Held only while the page is shown; the -= keeps a repeated appearing from adding it twice.
			Xamarin.Essentials.Connectivity.ConnectivityChanged -= _connectivityChanged;
			Xamarin.Essentials.Connectivity.ConnectivityChanged += _connectivityChanged;
			// When the helper returns false the content is not built, though the connectivity
			// handler stays attached.
			if (!NavigationHelper.ValidatesOnAppearing(Navigation, this)) return;
			// A page already loaded keeps its current web view unless ShouldReloadPage says
			// otherwise; when it does, _Content replaces the whole content, web view included.
			if (IsLoaded && !ShouldReloadPage()) return;
			IsLoaded = !IsLoaded;
			_Content(_url, Helpers.Connectivity.IsConnected);
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			Xamarin.Essentials.Connectivity.ConnectivityChanged -= _connectivityChanged;
		}

		/// <summary>
		/// Reloads html web page url
		/// </summary>
		public void Reload()
		{
			_webView?.Reload();
		}
		
		/// <summary>
		/// Returns true without moving the web view back when the current url contains a listed key
		/// and either that key has no extra fragment or the url lacks it. Example: a url ending in
		/// newsfeed/index returns true, while newsfeed/index?from=x steps the web view back and
		/// returns false, as does any unlisted url.
		/// </summary>
		public override bool OnBackPressed()
		{
			if (_webView is { Source: UrlWebViewSource { Url: { } } source } && pagesWithEnabledBackButton != null && pagesWithEnabledBackButton.Any(x => source.Url.Contains(x.Key) && (string.IsNullOrEmpty(x.Value) || !source.Url.Contains(x.Value))))
				return true;
			_webView?.GoBack();
			return false;
		}

		/// <summary>
		/// Opens url
		/// </summary>
		protected void OpenUrl(string url)
		{
			// Replacing Source starts a normal navigation, so the Navigating handlers and the
			// native routing still run for the new url.
			if (_webView == null) return;
			if (string.IsNullOrEmpty(url)) return;
			_webView.Source = new UrlWebViewSource { Url = url };
		}
		
		/// <summary>
		/// Runs javascript in webview
		/// </summary>
		protected void Javascript(string input)
		{
			// Eval gives no result back; GetCookies shows the awaited EvaluateJavaScriptAsync form
			// for when a value is needed.
			if (_webView == null) return;
			if (string.IsNullOrEmpty(input)) return;
			_webView.Eval(input);
		}

		/// <summary>
		/// Close html modal popup (javascript)
		/// </summary>
		public void CloseHtmlModal()
		{
			// The script needs the loaded page to define $ with Bootstrap's modal plugin; it hides
			// every element carrying both modal and fade classes.
			Javascript("$('.modal.fade').modal('hide')");
		}

		/// <summary>
		/// Returns cookies
		/// </summary>
		public async Task<Dictionary<string, string>> GetCookies()
		{
			// Reads document.cookie, so cookies marked HttpOnly are not seen. Pairs are split on
			// ';' and then '='; 'a=1; b=2' gives a to 1 and b to 2, while 'c=x=y' splits into
			// three parts and is dropped, as are pairs with an empty name or value. Backslashes
			// are removed from values. Null comes back when there is no web view or the script
			// yields an empty string.
			if (_webView == null) return null;
			var evaluateJs = await _webView.EvaluateJavaScriptAsync("document.cookie");
			if (string.IsNullOrEmpty(evaluateJs)) return null;
			return evaluateJs.Split(';')
				.Select(x => x.Split('='))
				.Where(x => x.Length == 2)
				.Where(x => !string.IsNullOrEmpty(x[0]) && !string.IsNullOrEmpty(x[1]))
				.SafeToDictionary(x => x[0].Trim(), x => x[1].Trim().Replace("\\", string.Empty));
		}

		/// <summary>
		/// Opens native page if url contains a certain text
		/// </summary>
		protected static bool OpenNativeIfContains(WebNavigatingEventArgs args, string url, string input, bool cancel = true)
		{
			// Case-insensitive substring test on the whole url, host included, unlike IsPath. On a
			// match it sets args.Cancel to the cancel argument, so passing false lets the web view
			// still load the url. The flag is set synchronously, before any caller awaits, so it
			// is already in place when the event handler yields back to the web view.
			if (string.IsNullOrEmpty(url)) return false;
			if (string.IsNullOrEmpty(input)) return false;
			url = url.ToLower();
			input = input.ToLower();
			if (!url.Contains(input)) return false;
			args.Cancel = cancel;
			return true;
		}

		/// <summary>
		/// Opens native page if url contains path
		/// </summary>
		protected static bool OpenNativePath(WebNavigatingEventArgs args, string url, string path)
		{
			// Same test as IsPath; it cancels the web load only on a match, so a false result
			// leaves the navigation untouched.
			if (IsPath(url, path))
			{
				args.Cancel = true;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns param from url
		/// </summary>
		protected static T GetParam<T>(string url, string param)
		{
			// The url must be absolute or the Uri constructor throws, and that is not caught here.
			// A missing key and a value Convert.ChangeType cannot convert both give default(T);
			// for example 'ident=abc' read as int returns 0.
			var queryString = HttpUtility.ParseQueryString(new Uri(url).Query);
			if (queryString[param] != null) try
			{
				return (T) Convert.ChangeType(queryString[param], typeof(T));
			}
			catch
			{
				// ignored
			}
			return default;
		}

		/// <summary>
		/// Opens native page if url contains path with param
		/// </summary>
		protected static T OpenNativePathWithParam<T>(WebNavigatingEventArgs args, string url, string path, string param)
		{
			// The path test is a case-insensitive substring on the whole url, but the value is
			// read from the original url so its case is kept. args.Cancel is set only when the
			// parameter exists, and it stays set even when the conversion then fails and default
			// is returned.
			if (string.IsNullOrEmpty(url)) return default;
			if (string.IsNullOrEmpty(path)) return default;
			if (!path.StartsWith("/", StringComparison.Ordinal)) return default;
			var lowerUrl = url.ToLower();
			path = path.ToLower();
			if (!lowerUrl.Contains(path)) return default;
			var queryString = HttpUtility.ParseQueryString(new Uri(url).Query);
			if (queryString[param] != null) try
			{
				args.Cancel = true;
				return (T) Convert.ChangeType(queryString[param], typeof(T));
			}
			catch
			{
				// ignored
			}
			return default;
		}
		
		/// <summary>
		/// Opens native page if url contains path with id in it
		/// </summary>
		protected static long? OpenNativePathWithId(WebNavigatingEventArgs args, string url, string path)
		{
			// The path must start and end with '/', and the url must contain it directly after the
			// site's domain. args.Cancel is set before the digits are checked, so a matching path
			// with no number is still blocked and null is returned. Example:
			// '.../members/profile/123?x=1' gives 123. More digits than a long holds make
			// long.Parse throw, which _OnWebViewOnNavigating catches and reports.
			if (string.IsNullOrEmpty(url)) return null;
			if (string.IsNullOrEmpty(path)) return null;
			if (!path.StartsWith("/", StringComparison.Ordinal) || !path.EndsWith("/", StringComparison.Ordinal)) return null;
			url = url.ToLower();
			path = path.ToLower();
			var pathWithDomain = $"valdetec.lt{path}";
			if (!url.Contains(path) || !url.Contains(pathWithDomain)) return null;
			args.Cancel = true;
			var result = _Match(url, new Regex($"{Regex.Escape(path)}(?<id>\\d+)"));
			if (result == null) return null;
			return long.Parse(result["id"].ToString());
		}

		/// <summary>
		/// Determines if url contains a certain path
		/// </summary>
		protected static bool IsPath(string url, string path)
		{
			// Parses the url and requires the site's domain or one of its subdomains as host, then
			// compares only the start of the path. So '/bukmano' also matches '/bukmano/5', which
			// is why _NativeRouting tries id paths before their plain prefixes. Relative urls and
			// other hosts return false.
			if (string.IsNullOrEmpty(url)) return false;
			if (string.IsNullOrEmpty(path)) return false;
			if (!path.StartsWith("/", StringComparison.Ordinal)) return false;
			url = url.ToLower();
			path = path.ToLower();
			if (!Uri.TryCreate(url, UriKind.Absolute, out var uri)) return false;
			var host = uri.Host.ToLower();
			if (host != "valdetec.lt" && !host.EndsWith(".valdetec.lt", StringComparison.Ordinal)) return false;
			return uri.AbsolutePath.ToLower().StartsWith(path, StringComparison.Ordinal);
		}

		/// <summary>
		/// Each call builds new content, so a rebuild drops the old web view and its history. An
		/// empty url shows the no-results page; otherwise connectivity picks the web layout or the
		/// retry view, and either is wrapped for debug logging when that is enabled.
		/// </summary>
		private void _Content(string url, bool isConnected)
		{
			if (string.IsNullOrEmpty(url)) NoResultsPage();
			else if (isConnected)
			{
				var view = _Content(_LayoutView(url), _navigation);
				Content = Settings.IsDebugLogEnabled ? new DebugLogLayoutView(view, GetType()) : view;
			}
			else
			{
				var view = _NoInternetView(url);
				Content = Settings.IsDebugLogEnabled ? new DebugLogLayoutView(view, GetType()) : view;
			}
		}

		/// <summary>
		/// Opens sms app if url is sms:(number)?body=(message)
		/// </summary>
		private async Task<bool> _SmsRouting(WebNavigatingEventArgs args)
		{
			try
			{
				// Only Android links of the form sms:<digits>?body=<text> are taken. _Match
				// lowercases the url, so 'sms:1234?body=Hi%20There' gives number 1234 and text 'hi
				// there'. The web load is cancelled before composing, and true is returned even
				// when the composer cannot open, so _NativeRouting is skipped for these urls.
				if (args == null || string.IsNullOrEmpty(args.Url)) return false;
				if (Device.RuntimePlatform != Device.Android) return false;
				var url = args.Url;
				if (!url.StartsWith("sms", StringComparison.Ordinal)) return false;
				var result = _Match(url, new Regex($"{Regex.Escape("sms")}\\:(?<number>\\d+)\\?body=(?<text>.+)"));
				if (result == null) return false;
				var number = result["number"].Value;
				var text = WebUtility.UrlDecode(result["text"].Value);
				if (string.IsNullOrEmpty(number) || string.IsNullOrEmpty(text)) return false;
				args.Cancel = true;
				try
				{
					await Sms.ComposeAsync(new SmsMessage(text, new[] { number }));
					// Displays SMS message app
				}
				catch (FeatureNotSupportedException)
				{
					// Sms is not supported on this device
				}
				catch (Exception)
				{
					// Other error has occurred.
				}
				return true;
			}
			catch (Exception)
			{
				// ignored
			}
			return false;
		}
		
		/// <summary>
		/// Matchers run in order and the first that fires decides. Those that cancel set
		/// args.Cancel before the first await, so the flag is set when the async-void handler
		/// yields. Branches that push pages or open browsers hold the shared semaphore for the
		/// whole action. _OnWebViewOnNavigating does not read the returned bool; falling through to
		/// the end leaves the web view to load the url.
		/// </summary>
		private async Task<bool> _NativeRouting(WebNavigatingEventArgs args)
		{
			if (args == null || string.IsNullOrEmpty(args.Url)) return true;
			if (!_redirectNative) return true;
			var source = args.Url;
			if (SemaphoreSlimLocker == null) return true;
			// openbrowser=1 anywhere in the url sends it to the external browser and keeps it out
			// of the web view; a url that is not well formed is dropped without opening anything.
			if (OpenNativeIfContains(args, source, "openbrowser=1"))
			{
				await SemaphoreSlimLocker.WaitAsync();
				try
				{
					if (!Uri.IsWellFormedUriString(source, UriKind.RelativeOrAbsolute)) return false;
					var uri = new Uri(source);
					try
					{
						await Browser.OpenAsync(uri, BrowserLaunchMode.External);
					}
					catch (Exception)
					{
						// ignored
					}
					return false;
				}
				finally
				{
					SemaphoreSlimLocker.Release();
				}
			}
			// Passes cancel=false, so this url loads in the web view and is also opened
			// externally.
			if (OpenNativeIfContains(args, source, "://rkl.valdetec.lt/rkl/push.cfm", false))
			{
				await SemaphoreSlimLocker.WaitAsync();
				try
				{
					if (!Uri.IsWellFormedUriString(source, UriKind.RelativeOrAbsolute)) return false;
					var uri = new Uri(source);
					try
					{
						await Browser.OpenAsync(uri, BrowserLaunchMode.External);
					}
					catch (Exception)
					{
						// ignored
					}
					return false;
				}
				finally
				{
					SemaphoreSlimLocker.Release();
				}
			}
			// These return before any later matcher and without cancelling, so the web view loads
			// them and no later branch acts on them.
			if (IsPath(source, "/newsfeed/createcomment")) return true;
			if (IsPath(source, "/newsfeed/create")) return true;
			// Payment hosts are matched as substrings of the url and opened in the system browser
			// instead of the web view.
			if (OpenNativeIfContains(args, source, "://paypal.valdetec.lt/") ||
			    OpenNativeIfContains(args, source, "://g2s.valdetec.lt/") ||
			    OpenNativeIfContains(args, source, "://g2a.valdetec.lt/") ||
			    OpenNativeIfContains(args, source, "://payments.belveria.lt/"))
			{
				// External payment mode
				await SemaphoreSlimLocker.WaitAsync();
				try
				{
					try
					{
						await Browser.OpenAsync(source);
					}
					catch (Exception)
					{
						return false;
					}
					return true;
				}
				finally
				{
					SemaphoreSlimLocker.Release();
				}
			}
			{
				// The older and newer profile url forms open the same native profile page with the
				// id taken from the path.
				var id = OpenNativePathWithId(args, source, "/nariai/narys/");
				if (id != null)
				{
					await SemaphoreSlimLocker.WaitAsync();
					try
					{
						await Navigation.PushAsync(new Members.ProfilePage(id.Value));
						return true;
					}
					finally
					{
						SemaphoreSlimLocker.Release();
					}
				}
			}
			{
				var id = OpenNativePathWithId(args, source, "/members/profile/");
				if (id != null)
				{
					await SemaphoreSlimLocker.WaitAsync();
					try
					{
						await Navigation.PushAsync(new Members.ProfilePage(id.Value));
						return true;
					}
					finally
					{
						SemaphoreSlimLocker.Release();
					}
				}
			}
			// With a 'narys' query value the profile opens; without one the members list opens. A
			// non-numeric value makes long.Parse throw, which the caller reports.
			if (OpenNativePath(args, source, "/narys.cfm"))
			{
				await SemaphoreSlimLocker.WaitAsync();
				try
				{
					if (!Uri.IsWellFormedUriString(source, UriKind.RelativeOrAbsolute)) return false;
					var uri = new Uri(source);
					var query = RouterNavigation.Query(uri);
					// ReSharper disable once InvertIf
					if (query != null && query.TryGetValue("narys", out var userId))
					{
						var id = long.Parse(userId);
						await Navigation.PushAsync(new Members.ProfilePage(id));
						return true;
					}
					await Navigation.PushAsync(new Members.MainPage());
					return true;
				}
				finally
				{
					SemaphoreSlimLocker.Release();
				}
			}
			// Only when billing is enabled; otherwise the web view shows the site's own page.
			if (PropertyStorage.IsBillingEnabled && OpenNativePath(args, source, "/knzona/vip/"))
			{
				await SemaphoreSlimLocker.WaitAsync();
				try
				{
					await Navigation.PushAsync(Payments.BasePage.CreateVipPage(false));
					return true;
				}
				finally
				{
					SemaphoreSlimLocker.Release();
				}
			}
			if (PropertyStorage.IsBillingEnabled && (OpenNativePath(args, source, "/knzona/kreditai_mobile.cfm") || OpenNativePath(args, source, "/knzona/kreditai.cfm") || OpenNativePath(args, source, "/vip/credits") || OpenNativePath(args, source, "/vip/kreditai")))
			{
				await SemaphoreSlimLocker.WaitAsync();
				try
				{
					await Navigation.PushAsync(Payments.BasePage.CreateCreditsPage(false));
					return true;
				}
				finally
				{
					SemaphoreSlimLocker.Release();
				}
			}
			// Switches tabs in the parent instead of pushing, so no semaphore is taken; when the
			// parent is another page type only the cancel takes effect.
			if (OpenNativePath(args, source, "/nariai/neperziureti"))
			{
				(Parent as UnseenTabbedPage)?.ShowMembersTab();
				return true;
			}
			if (OpenNativePath(args, source, "/aplinkmane"))
			{
				(Parent as AroundTabbedPage)?.ShowMembersTab();
				return true;
			}
			// As at the profile branch, 'narys' opens the game for that member; without it the
			// game's main page opens.
			if (OpenNativePath(args, source, "/zaidimas.cfm"))
			{
				await SemaphoreSlimLocker.WaitAsync();
				try
				{
					if (!Uri.IsWellFormedUriString(source, UriKind.RelativeOrAbsolute)) return false;
					var uri = new Uri(source);
					var query = RouterNavigation.Query(uri);
					// ReSharper disable once InvertIf
					if (query != null && query.TryGetValue("narys", out var userId))
					{
						var id = long.Parse(userId);
						await Navigation.PushAsync(new QuestionGamePage(id));
						return true;
					}
					await Navigation.OpenPage(typeof(QuestionGame.MainPage));
					return true;
				}
				finally
				{
					SemaphoreSlimLocker.Release();
				}
			}
			{
				// The id only has to be present; it is not passed on, and the game page opens in
				// its default state.
				var id = OpenNativePathWithId(args, source, "/zaidimai/nori-susitikt/");
				if (id != null)
				{
					await SemaphoreSlimLocker.WaitAsync();
					try
					{
						await Navigation.OpenPage(typeof(QuestionGame.GamePage));
						return true;
					}
					finally
					{
						SemaphoreSlimLocker.Release();
					}
				}
			}
			{
				var id = OpenNativePathWithId(args, source, "/questiongameplus/index/");
				if (id != null)
				{
					await SemaphoreSlimLocker.WaitAsync();
					try
					{
						await Navigation.OpenPage(typeof(QuestionGame.GamePage));
						return true;
					}
					finally
					{
						SemaphoreSlimLocker.Release();
					}
				}
			}
			// Reads 'id' and then 'narys', so with both present 'narys' wins: '?id=5&narys=7'
			// opens the game page and then profile 7 inside it. When a query was parsed but
			// neither id is positive, nothing is opened and true is returned.
			if (OpenNativePath(args, source, "/zaidimai/nori-susitikt") || OpenNativePath(args, source, "/zaidimai/labai-nori-susitikt") || OpenNativePath(args, source, "/questiongameplus/index"))
			{
				await SemaphoreSlimLocker.WaitAsync();
				try
				{
					if (!Uri.IsWellFormedUriString(source, UriKind.RelativeOrAbsolute)) return false;
					var uri = new Uri(source);
					var query = RouterNavigation.Query(uri);
					// ReSharper disable once InvertIf
					if (query != null)
					{
						var userId = 0;
						if (query.TryGetValue("id", out var id))
						{
							userId = int.Parse(id);
						}
						if (query.TryGetValue("narys", out var narys))
						{
							userId = int.Parse(narys);
						}
						if (userId > 0)
						{
							if (await Navigation.OpenPage(typeof(QuestionGame.GamePage)) is QuestionGame.GamePage page)
							{
								await page.OpenProfile(userId);
							}
						}
						return true;
					}
					await Navigation.OpenPage(typeof(QuestionGame.GamePage));
					return true;
				}
				finally
				{
					SemaphoreSlimLocker.Release();
				}
			}
			if (OpenNativePath(args, source, "/zaidimai/labai-nori-susitikt"))
			{
				await SemaphoreSlimLocker.WaitAsync();
				try
				{
					await Navigation.OpenPage(typeof(QuestionGame.GamePage));
					return true;
				}
				finally
				{
					SemaphoreSlimLocker.Release();
				}
			}
			if (Navigation.NavigationStack != null && (Navigation.NavigationStack.ElementAtOrDefault(Navigation.NavigationStack.Count - 1)?.GetType() != typeof(QuestionGame.MainPage) && Navigation.NavigationStack.ElementAtOrDefault(Navigation.NavigationStack.Count - 1)?.GetType() != typeof(QuestionGame.FilterWebPage) && Navigation.NavigationStack.ElementAtOrDefault(Navigation.NavigationStack.Count - 1)?.GetType() != typeof(MainPage)) && !source.Contains("location") && OpenNativePath(args, source, "/zaidimai/labai-nori-susitikt"))
			{
				await SemaphoreSlimLocker.WaitAsync();
				try
				{
					await Navigation.PushAsync(new QuestionGamePage());
					return true;
				}
				finally
				{
					SemaphoreSlimLocker.Release();
				}
			}
			{
				// Checked before the plain '/noreciau' branch below because IsPath matches by
				// prefix and would otherwise take id urls too; the same order holds for
				// '/bukmano'.
				var id = OpenNativePathWithId(args, source, "/noreciau/narys/");
				if (id != null)
				{
					await SemaphoreSlimLocker.WaitAsync();
					try
					{
						await Navigation.PushAsync(new WouldLikeGamePage(id.Value));
						return true;
					}
					finally
					{
						SemaphoreSlimLocker.Release();
					}
				}
			}
			if (OpenNativePath(args, source, "/noreciau"))
			{
				await SemaphoreSlimLocker.WaitAsync();
				try
				{
					await Navigation.PushAsync(new WouldLikeGamePage());
					return true;
				}
				finally
				{
					SemaphoreSlimLocker.Release();
				}
			}
			{
				var id = OpenNativePathWithId(args, source, "/bukmano/");
				if (id != null)
				{
					await SemaphoreSlimLocker.WaitAsync();
					try
					{
						await Navigation.PushAsync(new TaggingGamePage(id.Value));
						return true;
					}
					finally
					{
						SemaphoreSlimLocker.Release();
					}
				}
			}
			if (OpenNativePath(args, source, "/bukmano"))
			{
				await SemaphoreSlimLocker.WaitAsync();
				try
				{
					await Navigation.PushAsync(new TaggingGamePage());
					return true;
				}
				finally
				{
					SemaphoreSlimLocker.Release();
				}
			}
			{
				var id = OpenNativePathWithId(args, source, "/zaidimai/mane-pavadino");
				if (id != null)
				{
					await SemaphoreSlimLocker.WaitAsync();
					try
					{
						await Navigation.PushAsync(new TaggingGamePage());
						return true;
					}
					finally
					{
						SemaphoreSlimLocker.Release();
					}
				}
			}
			{
				// Both message url forms open the conversation page for the member id in the path.
				var id = OpenNativePathWithId(args, source, "/nariai/zinutes/");
				if (id != null)
				{
					await SemaphoreSlimLocker.WaitAsync();
					try
					{
						await Navigation.PushAsync(new Messages.ProfilePage(id.Value));
						return true;
					}
					finally
					{
						SemaphoreSlimLocker.Release();
					}
				}
			}
			{
				var id = OpenNativePathWithId(args, source, "/messages/profile/");
				if (id != null)
				{
					await SemaphoreSlimLocker.WaitAsync();
					try
					{
						await Navigation.PushAsync(new Messages.ProfilePage(id.Value));
						return true;
					}
					finally
					{
						SemaphoreSlimLocker.Release();
					}
				}
			}
			// Photo competition urls open native competition pages; for the id forms the number
			// must be present but is not passed on.
			if (OpenNativePath(args, source, "/foto/konkursai/nuotraukos.cfm"))
			{
				await SemaphoreSlimLocker.WaitAsync();
				try
				{
					await Navigation.PushAsync(new PhotoCompetition.MainPage());
					return true;
				}
				finally
				{
					SemaphoreSlimLocker.Release();
				}
			}
			{
				var id = OpenNativePathWithId(args, source, "/fotokonkursai/pasibaige/");
				if (id != null)
				{
					await SemaphoreSlimLocker.WaitAsync();
					try
					{
						await Navigation.PushAsync(new OldPage());
						return true;
					}
					finally
					{
						SemaphoreSlimLocker.Release();
					}
				}
			}
			{
				var id = OpenNativePathWithId(args, source, "/photocompetition/oldcompetitionpreview/");
				if (id != null)
				{
					await SemaphoreSlimLocker.WaitAsync();
					try
					{
						await Navigation.PushAsync(new OldPage());
						return true;
					}
					finally
					{
						SemaphoreSlimLocker.Release();
					}
				}
			}
			{
				var id = OpenNativePathWithId(args, source, "/fotokonkursai/naujas/");
				if (id != null)
				{
					await SemaphoreSlimLocker.WaitAsync();
					try
					{
						await Navigation.PushAsync(new PhotoCompetition.NewestPage());
						return true;
					}
					finally
					{
						SemaphoreSlimLocker.Release();
					}
				}
			}
			{
				var id = OpenNativePathWithId(args, source, "/photocompetition/newcompetitionpreview/");
				if (id != null)
				{
					await SemaphoreSlimLocker.WaitAsync();
					try
					{
						await Navigation.PushAsync(new PhotoCompetition.NewestPage());
						return true;
					}
					finally
					{
						SemaphoreSlimLocker.Release();
					}
				}
			}
			{
				var id = OpenNativePathWithId(args, source, "/fotokonkursai/vykstantys/");
				if (id != null)
				{
					await SemaphoreSlimLocker.WaitAsync();
					try
					{
						await Navigation.PushAsync(new GoingPage());
						return true;
					}
					finally
					{
						SemaphoreSlimLocker.Release();
					}
				}
			}
			{
				var id = OpenNativePathWithId(args, source, "/photocompetition/goingcompetitionpreview/");
				if (id != null)
				{
					await SemaphoreSlimLocker.WaitAsync();
					try
					{
						await Navigation.PushAsync(new GoingPage());
						return true;
					}
					finally
					{
						SemaphoreSlimLocker.Release();
					}
				}
			}
			{
				var id = OpenNativePathWithId(args, source, "/nariai/albumai/");
				if (id != null)
				{
					await SemaphoreSlimLocker.WaitAsync();
					try
					{
						await Navigation.PushAsync(new Gallery.MyPage());
						return true;
					}
					finally
					{
						SemaphoreSlimLocker.Release();
					}
				}
			}
			// The work is posted to the main thread, so the semaphore is released and true is
			// returned before the stack changes. Example: [Root, A, B, Web] is trimmed to [Root,
			// Web], the gallery is pushed to give [Root, Web, Gallery], then index 1 is removed to
			// leave [Root, Gallery]. The gallery opens on its last tab.
			if (OpenNativePath(args, source, "/nariai/albumai"))
			{
				await SemaphoreSlimLocker.WaitAsync();
				try
				{
					if (Navigation.NavigationStack != null)
					{
						ExtendedMainThread.BeginInvokeOnMainThread(async () =>
						{
							while (Navigation.NavigationStack.Count > 2)
							{
								Navigation.RemovePage(Navigation.NavigationStack[1]);
							}
							var item = new Gallery.MainPage();
							item.CurrentPage = item.Children[item.Children.Count - 1];
							await Navigation.PushAsync(item);
							// ReSharper disable once InvertIf
							if (Navigation.NavigationStack.Count > 2)
							{
								Navigation.RemovePage(Navigation.NavigationStack[1]);
							}
						});
					}
					return true;
				}
				finally
				{
					SemaphoreSlimLocker.Release();
				}
			}
			{
				var id = OpenNativePathWithId(args, source, "/fotogalerijos/albumas/");
				if (id != null)
				{
					await SemaphoreSlimLocker.WaitAsync();
					try
					{
						await Navigation.PushAsync(new AlbumPage(id.Value));
						return true;
					}
					finally
					{
						SemaphoreSlimLocker.Release();
					}
				}
			}
			{
				var id = OpenNativePathWithId(args, source, "/gallery/album/");
				if (id != null)
				{
					await SemaphoreSlimLocker.WaitAsync();
					try
					{
						await Navigation.PushAsync(new AlbumPage(id.Value));
						return true;
					}
					finally
					{
						SemaphoreSlimLocker.Release();
					}
				}
			}
			// Opens a carousel from 'current', the comma-separated 'list' and 'user'; the last
			// argument is true when user equals the signed-in id. If any of the three is missing
			// nothing opens, though the web load is already cancelled.
			if (OpenNativePath(args, source, "/srautas/nuotrauka"))
			{
				await SemaphoreSlimLocker.WaitAsync();
				try
				{
					if (!Uri.IsWellFormedUriString(source, UriKind.RelativeOrAbsolute)) return false;
					var uri = new Uri(source);
					var query = HttpUtility.ParseQueryString(uri.Query);
					if (query["current"] is { } pageId && query["list"] is { } photos && query["user"] is { } user)
					{
						await Navigation.PushAsync(new PhotoCarouselPage(pageId, photos.Split(',').ToList(), PropertyStorage.Id == user));
					}
				}
				finally
				{
					SemaphoreSlimLocker.Release();
				}
			}
			{
				// First rebuilds the album through the 'gallery/dynamicalbum' request and opens
				// the carousel on the photo whose Id equals 'current'. A null response returns
				// with nothing opened; a non-numeric 'current', a missing photo, or missing query
				// values fall back to the single photo page.
				var id = OpenNativePathWithId(args, source, "/fotogalerijos/nuotrauka/");
				if (id != null)
				{
					await SemaphoreSlimLocker.WaitAsync();
					try
					{
						if (string.IsNullOrEmpty(source) || !Uri.IsWellFormedUriString(source, UriKind.RelativeOrAbsolute)) return false;
						var uri = new Uri(source);
						var query = HttpUtility.ParseQueryString(uri.Query);
						var currentPhoto = query["current"];
						var originalList = query["list"];
						if (currentPhoto != null && originalList != null)
						{
							var routeParams = new RouteParams();
							if (!string.IsNullOrEmpty(currentPhoto)) routeParams = routeParams.Set("current", currentPhoto);
							if (!string.IsNullOrEmpty(originalList)) routeParams = routeParams.Set("list", originalList);
							var response = await GalleryModel.List(new RouteRequest("gallery/dynamicalbum", routeParams));
							if (response == null || response.Data == null || response.Data.List == null) return false;
							if (int.TryParse(currentPhoto, out var idx))
							{
								var photo = response.Data.List.FirstOrDefault(x => x.Id == idx);
								if (photo != null)
								{
									await Navigation.PushAsync(new PhotoCarouselPage(photo, response.Data.List, null));
									return true;
								}
							}
						}
						await Navigation.PushAsync(new Gallery.ItemPage(id.Value, Translation.T("Nuotrauka")));
						return true;
					}
					finally
					{
						SemaphoreSlimLocker.Release();
					}
				}
			}
			{
				var id = OpenNativePathWithId(args, source, "/gallery/photo/");
				if (id != null)
				{
					await SemaphoreSlimLocker.WaitAsync();
					try
					{
						await Navigation.PushAsync(new Gallery.ItemPage(id.Value, Translation.T("Nuotrauka")));
						return true;
					}
					finally
					{
						SemaphoreSlimLocker.Release();
					}
				}
			}
			{
				// The 'photos' value is a JSON list; each item's Photo is rewritten through
				// Media.Gallery and Liked is cleared before the carousel opens on the first item.
				// An empty list makes albums[0] throw, which the caller reports. No semaphore is
				// taken here.
				var json = OpenNativePathWithParam<string>(args, source, "/gallery/photocarousel", "photos");
				if (json != null)
				{
					var albums = (JsonConvert.DeserializeObject<List<AlbumListItem>>(json) ?? new List<AlbumListItem>()).Select(x =>
					{
						x.Photo = Media.Gallery(x.Photo, action: "profile");
						x.Liked = false;
						return x;
					}).ToList();
					await Navigation.PushAsync(new PhotoCarouselPage(albums[0], albums, Parent?.AsNavigationPage()?.LikesCache));
					return true;
				}
			}
			// Only filter-result urls (fromfilter=true) are handled, and they are not cancelled:
			// the web view shows the results while the query becomes the Member and Album filters,
			// the navigation and menu pages are marked for reload and, with the db cache on,
			// cached navigation responses are dropped so they are fetched again.
			if (source.ToLower().Contains("valdetec.lt/srautas") || source.ToLower().Contains("valdetec.lt/newsfeed")) {
				if (source.ToLower().Contains("fromfilter=true")) {
					await SemaphoreSlimLocker.WaitAsync();
					try {
						if (!Uri.IsWellFormedUriString(source, UriKind.RelativeOrAbsolute)) return false;
						var uri = new Uri(source);
						var query = new RouteParams(uri.Query);
						Router.SetFilter("Member", query);
						Router.SetFilter("Album", query);
						PropertyStorage.SetShouldReloadPage(typeof(Xamarin.Forms.NavigationPage));
						PropertyStorage.SetShouldReloadPage(typeof(MenuPage));
						if (Settings.IsDbCacheEnabled)
						{
							await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.Navigation);
						}
						return true;
					}
					finally {
						SemaphoreSlimLocker.Release();
					}
				}
			}
			// Not cancelled; the delete still runs in the web view while the comments page is
			// flagged for reload and cached comment responses are dropped.
			if (IsPath(source, "/newsfeed/delete")) {
				await SemaphoreSlimLocker.WaitAsync();
				try {
					PropertyStorage.SetShouldReloadPage(typeof(Stats.CommentsPage));
					if (Settings.IsDbCacheEnabled) {
						await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.Comment);
					}
					return true;
				}
				finally {
					SemaphoreSlimLocker.Release();
				}
			}
			// The parent is passed as the newsfeed main page, or null when the parent is another
			// type.
			if (OpenNativePath(args, source, "/srautas/filtras"))
			{
				await SemaphoreSlimLocker.WaitAsync();
				try
				{
					await Navigation.PushAsync(new Newsfeed.FilterPage(Parent as Newsfeed.MainPage, new RouteParams()));
					return true;
				}
				finally
				{
					SemaphoreSlimLocker.Release();
				}
			}
			{
				var id = OpenNativePathWithId(args, source, "/srautas/irasas/");
				if (id != null)
				{
					await SemaphoreSlimLocker.WaitAsync();
					try
					{
						await Navigation.PushAsync(new Newsfeed.CommentsPage(id.Value));
						return true;
					}
					finally
					{
						SemaphoreSlimLocker.Release();
					}
				}
			}
			if (OpenNativePath(args, source, "/nariai/prisijunge"))
			{
				await SemaphoreSlimLocker.WaitAsync();
				try
				{
					await Navigation.PushAsync(new OnlinePage());
					return true;
				}
				finally
				{
					SemaphoreSlimLocker.Release();
				}
			}
			if (OpenNativePath(args, source, "/members/online"))
			{
				await SemaphoreSlimLocker.WaitAsync();
				try
				{
					await Navigation.PushAsync(new OnlinePage());
					return true;
				}
				finally
				{
					SemaphoreSlimLocker.Release();
				}
			}
			if (OpenNativePath(args, source, "/nariai/visi"))
			{
				await SemaphoreSlimLocker.WaitAsync();
				try
				{
					await Navigation.PushAsync(new AllPage());
					return true;
				}
				finally
				{
					SemaphoreSlimLocker.Release();
				}
			}
			if (OpenNativePath(args, source, "/members/all"))
			{
				await SemaphoreSlimLocker.WaitAsync();
				try
				{
					await Navigation.PushAsync(new AllPage());
					return true;
				}
				finally
				{
					SemaphoreSlimLocker.Release();
				}
			}
			if (OpenNativePath(args, source, "/nariai/populiariausi"))
			{
				await SemaphoreSlimLocker.WaitAsync();
				try
				{
					await Navigation.PushAsync(new PopularPage());
					return true;
				}
				finally
				{
					SemaphoreSlimLocker.Release();
				}
			}
			if (OpenNativePath(args, source, "/members/popular"))
			{
				await SemaphoreSlimLocker.WaitAsync();
				try
				{
					await Navigation.PushAsync(new PopularPage());
					return true;
				}
				finally
				{
					SemaphoreSlimLocker.Release();
				}
			}
			if (OpenNativePath(args, source, "/tgrupe.cfm"))
			{
				await SemaphoreSlimLocker.WaitAsync();
				try
				{
					await Navigation.PushAsync(new PopularPage());
					return true;
				}
				finally
				{
					SemaphoreSlimLocker.Release();
				}
			}
			if (OpenNativePath(args, source, "/nariai/naujausi"))
			{
				await SemaphoreSlimLocker.WaitAsync();
				try
				{
					await Navigation.PushAsync(new Members.NewestPage());
					return true;
				}
				finally
				{
					SemaphoreSlimLocker.Release();
				}
			}
			if (OpenNativePath(args, source, "/members/new"))
			{
				await SemaphoreSlimLocker.WaitAsync();
				try
				{
					await Navigation.PushAsync(new Members.NewestPage());
					return true;
				}
				finally
				{
					SemaphoreSlimLocker.Release();
				}
			}
			// 'data' is read as eight digits of year, month and day; two dashes are inserted to
			// make yyyy-MM-dd before parsing. A value that does not parse falls back to seven days
			// ago, like a missing one, while one shorter than the slice ranges throws. With an
			// ident, the filter from SubscriptionFilter opens the newest members page; otherwise
			// the unfiltered page opens.
			if (OpenNativePath(args, source, "/prenumerataf.cfm"))
			{
				await SemaphoreSlimLocker.WaitAsync();
				try
				{
					if (!Uri.IsWellFormedUriString(source, UriKind.RelativeOrAbsolute)) return false;
					var uri = new Uri(source);
					var query = RouterNavigation.Query(uri);
					if (query != null)
					{
						var date = DateTime.Now.AddDays(-7);
						if (query.TryGetValue("data", out var dateParam))
						{
							dateParam = $"{dateParam[..4]}-{dateParam[4..]}";
							dateParam = $"{dateParam[..7]}-{dateParam[7..]}";
							if (!DateTime.TryParse(dateParam, out date))
							{
								date = DateTime.Now.AddDays(-7);
							}
						}
						var ident = string.Empty;
						if (query.TryGetValue("ident", out var identParam))
						{
							ident = identParam;
						}
						if (!string.IsNullOrEmpty(ident))
						{
							var response = await MemberModel.SubscriptionFilter(ident, date);
							if (response != null)
							{
								var routeParams = new RouteParams(response.Data);
								await Navigation.PushAsync(new Members.NewestPage(routeParams));
								return true;
							}
						}
					}
					await Navigation.PushAsync(new Members.NewestPage());
					return true;
				}
				finally
				{
					SemaphoreSlimLocker.Release();
				}
			}
			// From the delete-profile page this returns to the root; from any other page it opens
			// the account page and closes any open HTML modal.
			if (OpenNativePath(args, source, "/mano-anketa"))
			{
				await SemaphoreSlimLocker.WaitAsync();
				try
				{
					if (GetType() == typeof(DeleteProfileWebPage))
					{
						await Navigation.PopToRootAsync();
						return true;
					}
					await Navigation.PushAsync(new Account.MainPage());
					CloseHtmlModal();
					return true;
				}
				finally
				{
					SemaphoreSlimLocker.Release();
				}
			}
			if (OpenNativePath(args, source, "/account/maininfo"))
			{
				await SemaphoreSlimLocker.WaitAsync();
				try
				{
					await Navigation.PushAsync(new MainInfoPage());
					CloseHtmlModal();
					return true;
				}
				finally
				{
					SemaphoreSlimLocker.Release();
				}
			}
			// Terms and privacy links open the routed text pages in the system browser; if that
			// fails false is returned with the web load still cancelled.
			if (OpenNativePath(args, source, "/naudojimosi_taisykles"))
			{
				await SemaphoreSlimLocker.WaitAsync();
				try
				{
					try
					{
						await Browser.OpenAsync(Router.Url(new RouteRequest("/texts/termsofuse")));
					}
					catch (Exception)
					{
						return false;
					}
					return true;
				}
				finally
				{
					SemaphoreSlimLocker.Release();
				}
			}
			if (OpenNativePath(args, source, "/privatumo_politika"))
			{
				await SemaphoreSlimLocker.WaitAsync();
				try
				{
					try
					{
						await Browser.OpenAsync(Router.Url(new RouteRequest("/texts/privacy")));
					}
					catch (Exception)
					{
						return false;
					}
					return true;
				}
				finally
				{
					SemaphoreSlimLocker.Release();
				}
			}
			// Shows the confirmation alert first and switches to the auth page only after it is
			// dismissed.
			if (OpenNativePath(args, source, "/user/remindpassworddone"))
			{
				await SemaphoreSlimLocker.WaitAsync();
				try
				{
					await DisplayAlert(Translation.T("Pamiršai slaptažodį?"), Translation.T("Slaptažodžio priminimas išsiųstas tavo nurodytu el. paštu!"), Translation.T("Gerai"));
					App.Instance.DisplayAuthPage();
					return true;
				}
				finally
				{
					SemaphoreSlimLocker.Release();
				}
			}
			// Matched as a substring in any case and never cancelled. The 'email' value is
			// base64url text decoded before the Firebase sign-up; a failure is reported and the
			// page still loads. The Uri constructor throws on a relative url.
			if (source.ToLower().Contains("/user/confirm")) {
				var query = RouterNavigation.Query(new Uri(source));
				if (query != null && query.ContainsKey("email")) {
					try {
						Firebase.SignUp(query["email"].FromBase64UrlString());
					}
					catch (Exception e) {
						Reports.Exception(e);
					}
				}
				return true;
			}
			// Stores the credentials from the query and the age when numeric, waits one second,
			// then swaps to the main page and pushes the add-photo page on the new main page's
			// navigation rather than this page's.
			if (OpenNativePath(args, source, "/user/registerdone"))
			{
				await SemaphoreSlimLocker.WaitAsync();
				try
				{
					if (!Uri.IsWellFormedUriString(source, UriKind.RelativeOrAbsolute)) return false;
					var uri = new Uri(source);
					var query = RouterNavigation.Query(uri);
					if (query != null && query.ContainsKey("userId") && query.TryGetValue("ident", out var ident))
					{
						var userIdString = query["userId"];
						try {
							Firebase.SignUp(query["email"].FromBase64UrlString());
						}
						catch (Exception e) {
							Reports.Exception(e);
						}
						if (!string.IsNullOrEmpty(userIdString) && !string.IsNullOrEmpty(ident))
						{
							Auth.Set(userIdString, ident);
						}
						if (query.TryGetValue("age", out var ageStr) && int.TryParse(ageStr, out var age))
						{
							PropertyStorage.Age = age;
						}
					}
					await ExtendedTask.Delay(1000);
					await App.Instance.DisplayMainPage();
					await App.Instance.MainPage.Navigation.PushAsync(new AddPhotoPage());
					return true;
				}
				finally
				{
					SemaphoreSlimLocker.Release();
				}
			}
			// Not cancelled and no semaphore; after the main page is replaced, the checks below
			// still run.
			if (OpenNativePath(args, source, "/account/choosedetailscompleted"))
			{
				await App.Instance.DisplayMainPage(new Account.MainPage());
			}
			if (OpenNativePath(args, source, "/account/addphoto"))
			{
				await SemaphoreSlimLocker.WaitAsync();
				try
				{
					await DisplayAlert(Translation.T("Registruokis"), Translation.T("Sveikiname tapus klubo nariu!"), Translation.T("Prisijunk"));
					App.Instance.DisplayAuthPage();
					return true;
				}
				finally
				{
					SemaphoreSlimLocker.Release();
				}
			}
			// OpenNativePathWithParam cancels only when 'email' exists. The email is activated
			// with a Google token; without a token or with a failed activation nothing else
			// happens, and on success the web view loads the continue-without-activation route.
			var emailParam = OpenNativePathWithParam<string>(args, source, "/google/confirmemail", "email");
			if (emailParam != null)
			{
				var userIdParam = GetParam<string>(source, "ident");
				var token = await SocialAuthModel.GoogleTokenAsync();
				if (string.IsNullOrEmpty(token) || !await GoogleModel.ActivateEmail(token, emailParam)) return true;
				var routeParams = new RouteParams();
				routeParams.Set("email", emailParam);
				routeParams.Set("ident", userIdParam);
				OpenUrl(Router.Url(new RouteRequest("user/continuewithoutactivation", routeParams)));
				return true;
			}
			// Records an assertion report with the url, then switches to the auth flow and opens
			// the login page on the new main page's navigation.
			if (OpenNativePath(args, source, "/prisijunk"))
			{
				await SemaphoreSlimLocker.WaitAsync();
				try
				{
					Reports.Assert(false, GetType(), nameof(App.Instance.DisplayAuthPage), source);
					App.Instance.DisplayAuthPage();
					await App.Instance.MainPage.Navigation.OpenPage(new LoginPage());
					return true;
				}
				finally
				{
					SemaphoreSlimLocker.Release();
				}
			}
			if (OpenNativePath(args, source, "/perziuros"))
			{
				await SemaphoreSlimLocker.WaitAsync();
				try
				{
					await Navigation.OpenPage(typeof(WatchersPage));
					return true;
				}
				finally
				{
					SemaphoreSlimLocker.Release();
				}
			}
			if (OpenNativePath(args, source, "/klubas"))
			{
				await SemaphoreSlimLocker.WaitAsync();
				try
				{
					await Navigation.OpenPage(typeof(AllPage));
					return true;
				}
				finally
				{
					SemaphoreSlimLocker.Release();
				}
			}
			// Clears the four stored filters, shows the preloader, disconnects and returns to the
			// auth page.
			if (OpenNativePath(args, source, "/anketa-panaikinta"))
			{
				await SemaphoreSlimLocker.WaitAsync();
				try
				{
					Router.ResetFilter("Default");
					Router.ResetFilter("Member");
					Router.ResetFilter("Message");
					Router.ResetFilter("Newsfeed");
					PreloaderPage();
					await App.Disconnect();
					App.Instance.DisplayAuthPage();
					return true;
				}
				finally
				{
					SemaphoreSlimLocker.Release();
				}
			}
			// No matcher fired; the web view loads the url unless a matcher above already set
			// Cancel.
			return false;
		}
		
		/// <summary>
		/// Wraps the content with the horizontal navigation strip only when one was supplied.
		/// </summary>
		private static View _Content(View content, HorizontalScrollView navigation)
		{
			return navigation == null ? content : new HorizontalScrollNavigationView(content, navigation);
		}

		private View _LayoutView(string url)
		{
			// A fresh web view each time, so history and scroll position do not survive a rebuild.
			_webView = new CustomWebView
			{
				HorizontalOptions = LayoutOptions.FillAndExpand, 
				VerticalOptions = LayoutOptions.FillAndExpand, 
				Source = new UrlWebViewSource
				{
					Url = url
				}
			};
			_webView.TitleChanged += (sender, title) =>
			{
				Title = title;
			};
			// Removing before adding keeps one subscription each. Adding Navigating copies the
			// handlers attached at this moment; handlers attached to this page's event later are
			// not forwarded until the next rebuild.
			_webView.Navigating -= Navigating;
			_webView.Navigating += Navigating;
			_webView.Navigating -= _OnWebViewOnNavigating;
			_webView.Navigating += _OnWebViewOnNavigating;
			_webView.Navigated += (sender, args) =>
			{
				if (args == null || string.IsNullOrEmpty(args.Url)) return;
				// Hiding the preloader, changing the toolbar and switching pages are UI work, so
				// they are posted to the main thread.
				ExtendedMainThread.BeginInvokeOnMainThread(async () =>
				{
					TogglePreloader();
					try
					{
						_webView.Focus();
					}
					catch
					{
						// ignored
					}
					var source = args.Url.ToLower();
					// Newsfeed urls, except a member's own feed path, get a filter button that
					// loads the authorized filter url in this web view.
					if (source.Contains("srautas") && !source.Contains("nariai/srautas"))
					{
						ToolbarItems.Clear();
						ToolbarItems.Add(new ToolbarItem(Translation.T("Filtras"), PropertyStorage.IsDarkModeEnabled ? "ico_search_toolbar_white.png" : "ico_search_toolbar.png", () =>
						{
							Reports.Click(GetType(), "Filtras");
							ExtendedMainThread.BeginInvokeOnMainThread(() =>
							{
								OpenUrl(Router.Authorized(Auth.Ident, Router.Url(new RouteRequest("newsfeed/filter"))));
							});
						}));
					}
					// Landing on the bare host root counts as a lost session: the app disconnects
					// and shows the auth page.
					if (source.Equals(Settings.Host + "/"))
					{
						PreloaderPage();
						await App.Disconnect();
						Reports.Assert(false, GetType(), nameof(App.Instance.DisplayAuthPage), source);
						App.Instance.DisplayAuthPage();
					}
					// Set after the work above; OnPageLoaded receives the url in its original
					// case.
					IsPageLoaded = true;
					OnPageLoaded(args.Url);
				});
			};
			// The preloader and content fill the same area: proportional bounds (1, 1, 1, 1) with
			// all flags make each one the layout's full size, and TogglePreloader switches which
			// is visible.
			_preloader = new PreloaderLayoutView();
			_content = new StackLayout
			{
				Spacing = 0, 
				HorizontalOptions = LayoutOptions.FillAndExpand, 
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			var layout = new AbsoluteLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Children =
				{
					_preloader,
					_content
				}
			};
			BugFixHelper.BugFix40804(layout, GetType());
			View view;
			// With navbar set, the web view is wrapped in a view that adds navigation controls
			// around it.
			if (!_navbar)
			{
				view = _webView;
			}
			else
			{
				view = new CustomWebViewWithNavbar(_webView);
			}
			_content.Children.Add(view);
			AbsoluteLayout.SetLayoutBounds(_content, new Rectangle(1, 1, 1, 1));
			AbsoluteLayout.SetLayoutFlags(_content, AbsoluteLayoutFlags.All);
			AbsoluteLayout.SetLayoutBounds(_preloader, new Rectangle(1, 1, 1, 1));
			AbsoluteLayout.SetLayoutFlags(_preloader, AbsoluteLayoutFlags.All);
			return new NotifyLayoutView(this, layout);
		}

		/// <summary>
		/// async void is required by the event signature, so exceptions must be caught here; they
		/// are reported with the url. IsPageLoaded is cleared first so it stays false until
		/// Navigated completes.
		/// </summary>
		private async void _OnWebViewOnNavigating(object sender, WebNavigatingEventArgs args)
		{
			if (args == null || string.IsNullOrEmpty(args.Url)) return;
			IsPageLoaded = false;
			try
			{
				if (await _SmsRouting(args)) return;
				await _NativeRouting(args);
			}
			catch (Exception e)
			{
				Reports.Exception(e, args.Url);
			}
		}

		/// <summary>
		/// Show no internet layout
		/// </summary>
		private View _NoInternetView(string url)
		{
			// Retry shows the preloader, waits one second and rebuilds; if still offline the retry
			// view is built again.
			const int delayMilliseconds = 1000;
			return NoInternetLayout(async () =>
			{
				PreloaderPage();
				await ExtendedTask.Delay(delayMilliseconds);
				_Content(url, Helpers.Connectivity.IsConnected);
			});
		}

		/// <summary>
		/// Check if match
		/// </summary>
		private static GroupCollection _Match(string url, Regex pattern)
		{
			// The url is lowercased before matching, so patterns must use lowercase text. Null on
			// no match lets callers make a single check.
			url = url.ToLower();
			return pattern is { } && pattern.IsMatch(url) ? pattern.Match(url).Groups : null;
		}
		
		/// <summary>
		/// Show loader
		/// </summary>
		public void TogglePreloader(bool visible = false)
		{
			// true shows the preloader and hides the content; the default false does the reverse,
			// which is how the Navigated handler hides it. Parts not built yet are skipped.
			if (_content != null)
			{
				_content.IsVisible = !visible;
			}
			if (_preloader != null)
			{
				_preloader.IsVisible = visible;
			}
		}
	}
}
