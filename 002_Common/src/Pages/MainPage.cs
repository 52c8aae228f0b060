/*
 * Builds the app's root tabbed page from a stats tab, a question-game tab (only when
 * PropertyStorage.Adult), and members, messages and menu tabs. Each tab's header title and icons
 * come from a table keyed by page type. Tab switches update the title and icons, clear some badges
 * and toggle the Android navigation bar. Badge events from BadgeStorage set tab badges and flag
 * dependent pages for reload. URLs from Messaging go through _OpenUrl, which selects a tab
 * (possibly nested in a child tabbed page), pushes a routed page, opens an external browser, or
 * shows a WebPage.
 */
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;

using Common;
using Common.Models;
using Common.Models.Service;
using Common.Models.Locale;
using Common.Models.Route;
using Common.DataModels;
using Common.Helpers;
using Common.Pages.Stats;
using Common.Pages.Members;
using Common.Pages.Messages;
using Common.Pages.Games;
using Common.Pages.QuestionGame;

namespace Common.Pages
{
	public class MainPage : BaseTabbedPage
	{
		/// <summary>
		/// URL waiting for the inner tabbed page to raise PageLoaded; it is cleared after opening
		/// so it opens only once.
		/// </summary>
		private string _urlToNavigateWhenLoaded = null;

		/// <summary>
		/// Lookups use the exact runtime type, so a subclass of a listed page gets no entry. A page
		/// type missing from this table leaves the header title unchanged and its tab icon
		/// untouched.
		/// </summary>
		private readonly Dictionary<Type, MainPageStructure> _structure = new Dictionary<Type, MainPageStructure>()
		{
			{
				typeof(Common.Pages.Stats.MainPage),
				new MainPageStructure(Translation.T("Veiksmai anketoje"), "ico_visibility.png", "ico_visibility_active.png")
			},
			{
				typeof(Common.Pages.QuestionGame.MainPage),
				new MainPageStructure(Translation.T("Ar norėtum susitikti?"), "ico_game.png", "ico_game_active.png")
			},
			{
				typeof(Common.Pages.Members.MainPage),
				new MainPageStructure(Translation.T("Narių paieška"), "ico_people.png", "ico_people_active.png")
			},
			{
				typeof(Common.Pages.Messages.MainPage),
				new MainPageStructure(Translation.T("Žinutės"), "ico_message.png", "ico_message_active.png")
			},
			{
				typeof(MenuPage),
				new MainPageStructure(Translation.T("Meniu"), "ico_menu.png", "ico_menu.png")
			}
		};

		public MainPage() : base(true)
		{
			_Constructor();
		}

		/// <summary>
		/// Opens any pending URL, then detaches from the current inner tabbed page's PageLoaded.
		/// </summary>
		private async void _InnerPageLoaded(string url)
		{
			if (!string.IsNullOrEmpty(_urlToNavigateWhenLoaded))
			{
				await _OpenUrl(_urlToNavigateWhenLoaded);
				_urlToNavigateWhenLoaded = null;
			}

			if (CurrentPage is BaseTabbedPage _page)
			{
				_page.PageLoaded -= _InnerPageLoaded;
			}
		}

		private void _Constructor()
		{
			//Stats Page
			var statsPage = new Common.Pages.Stats.MainPage { Title = Translation.T("Peržiūros") };

			//Question Game page
			var questionGamePage = new Common.Pages.QuestionGame.MainPage { Title = Translation.T("Susitikime") };

			//Members page
			var membersPage = new Common.Pages.Members.MainPage { Title = Translation.T("Nariai") };

			//Messages page
			var messagesPage = new Common.Pages.Messages.MainPage { Title = Translation.T("Žinutės") };

			//Menu Page
			var menuPage = new MenuPage { Title = Translation.T("Meniu") };

			CurrentPageChanged += (sender, e) =>
			{
				// The handler runs on the main thread, and CurrentPage is checked for null because
				// the selection can be empty by the time the queued work runs.
				ExtendedMainThread.BeginInvokeOnMainThread(() =>
				{
					if (CurrentPage == null) return;

					var _type = CurrentPage.GetType();

					_UpdateTitle(CurrentPage);
					_UpdateIcon(CurrentPage);

					// The question-game badge is cleared on view only for adult users, matching
					// the condition that adds that tab.
					if (_type == typeof(Common.Pages.Stats.WatchersPage) || ((PropertyStorage.Adult) && _type == typeof(Common.Pages.Games.QuestionGamePage)))
					{
						BadgeStorage.Instance.Reset(CurrentPage);
					}

					if (_type == typeof(Common.Pages.Messages.MainPage))
					{
						if (CurrentPage is Common.Pages.Messages.MainPage _page)
						{
							_page.TriggerOnce();
						}
					}

					// On Android the navigation bar is hidden only while the menu tab is selected.
					if (Device.RuntimePlatform == Device.Android)
					{
						NavigationPage.SetHasNavigationBar(this, _type != typeof(MenuPage));
					}
				}, nameof(_Constructor));
			};
			// Sets a title before any child exists, so the header shows the messages title until a
			// tab becomes current.
			_UpdateTitle(messagesPage);

			// Stats is inserted at index 0 after the first Add, so it leads the tab order in both
			// layouts: stats, question game (adult only), members, messages, menu.
			if (Common.Models.PropertyStorage.Adult)
			{
				Children.Add(questionGamePage);
				Children.Insert(0, statsPage);
				Children.Add(membersPage);
				Children.Add(messagesPage);
				Children.Add(menuPage);
			}
			else
			{
				Children.Add(membersPage);
				Children.Insert(0, statsPage);
				Children.Add(messagesPage);
				Children.Add(menuPage);
			}

			// Syncs the header and icons with whichever child is current once all tabs are added.
			_UpdateTitle(CurrentPage);
			_UpdateIcon(CurrentPage);

			if (CurrentPage is BaseTabbedPage _page)
			{
				// Only a current child that is itself a BaseTabbedPage can release the pending
				// URL, and the handling is queued to the main thread.
				_page.PageLoaded += url =>
				{
					ExtendedMainThread.BeginInvokeOnMainThread(() =>
					{
						_InnerPageLoaded(url);
					}, nameof(_Constructor));
				};
			}

			// Captured by the handler below so that membersPage.Reload runs only on the first
			// badge update.
			bool firstUpdate = true;
			BadgeStorage.Instance.BadgeUpdated += badges =>
			{
				int newValue = 0;
				foreach (var _badge in badges)
				{
					// Stats and Messages badges are written only when the normalized incoming
					// count differs from the number already shown on the tab. For example, shown 3
					// with incoming 3 changes nothing, while incoming 5 sets a red badge and flags
					// the dependent pages for reload.
					switch (_badge.Value.Type)
					{
						case BadgeType.Stats:
							newValue = BadgeStorage.Instance.NumericValue(statsPage);
							if (TabBadgeHelper.Normalize(_badge.Value.IntValue) != newValue)
							{
								BadgeStorage.Instance.Set(statsPage, _badge.Value.Value.ToString(), ColorPalette.Red.Background);
								PropertyStorage.SetShouldReloadPage(typeof(WatchersPage));
								PropertyStorage.SetShouldReloadPage(typeof(VotingPage));
								PropertyStorage.SetShouldReloadPage(typeof(CommentsPage));
							}
							break;

						case BadgeType.Messages:
							newValue = BadgeStorage.Instance.NumericValue(messagesPage);
							if (TabBadgeHelper.Normalize(_badge.Value.IntValue) != newValue)
							{
								BadgeStorage.Instance.Set(messagesPage, _badge.Value.Value.ToString(), ColorPalette.Red.Background);
								PropertyStorage.SetShouldReloadPage(typeof(Common.Pages.Messages.ProfilePage));
								PropertyStorage.SetShouldReloadPage(typeof(Common.Pages.Messages.ChatsPage));
							}
							break;

						case BadgeType.QuestionGameNew:
							// Non-adult users have no question-game tab, so its badge is ignored.
							// Otherwise a Red notification shows the value and any other type
							// clears the badge.
							if (PropertyStorage.Adult == false) break;
							if (_badge.Value.NotificationType == NotificationType.Red)
							{
								BadgeStorage.Instance.Set(questionGamePage, _badge.Value.Value.ToString(), ColorPalette.Red.Background);
							}
							else
							{
								BadgeStorage.Instance.Reset(questionGamePage);
							}
							break;
					}
				}

				if (firstUpdate)
				{
					membersPage.Reload();
				}
				firstUpdate = false;
			};

			// Empty URLs are dropped, and others are opened on the main thread.
			Messaging.SubscribeNavigateTo((_, url) =>
			{
				if (string.IsNullOrEmpty(url)) return;

				ExtendedMainThread.BeginInvokeOnMainThread(async () =>
				{
					await _OpenUrl(url);
				}, nameof(_Constructor));
			});

			// First badge fetch runs after 1000 ms with forceReload. The continuation runs on the
			// current synchronization context and reports the inner exception of the task's
			// AggregateException.
			_UpdateBadgesAsync(1000, true).ContinueWith(task => 
			{
				if (task.Exception == null) return;
				Reports.Exception(task.Exception.InnerException, $"{nameof(MainPage)}.{nameof(_UpdateBadgesAsync)}");
			}, TaskScheduler.FromCurrentSynchronizationContext());
		}

		/// <summary>
		/// Does nothing without connectivity or while the app is sleeping; otherwise waits delay ms
		/// and asks InstallationModel to refresh badges.
		/// </summary>
		private static async Task _UpdateBadgesAsync(int delay = 0, bool forceReload = false)
		{
			if (!Common.Helpers.Connectivity.IsConnected) return;
			if (PropertyStorage.IsAppSleeping && PropertyStorage.IsAppSleeping) return;

			await ExtendedTask.Delay(delay);
			await InstallationModel.UpdateBadges(forceReload);
		}

		/// <summary>
		/// Routed URLs select or push a page, external routes open in the system browser, and
		/// anything else is shown in a WebPage.
		/// </summary>
		private async Task _OpenUrl(string url)
		{
			var navigation = new RouterNavigation(url);
			if (navigation.Exists())
			{
				// If the root MainPage on the stack holds the target type as a tab or nested tab,
				// the code waits 500 ms, pops to root and selects that page instead of pushing a
				// new one.
				Page mainPage = Navigation.NavigationStack.FirstOrDefault(x => x.GetType() == typeof(MainPage));
				if (mainPage is MainPage _page)
				{
					if (_page.HasPage(navigation.Type()))
					{
						await ExtendedTask.Delay(500);
						await Navigation.PopToRootAsync();
						var pageType = navigation.Type();
						await _page.OpenPage(pageType);

						if (pageType == typeof(Common.Pages.QuestionGame.GamePage))
						{
							// For a question-game URL, an id of 6 or 7 digits is extracted, so
							// "id=1234567" opens profile 1234567. Without a match only the game
							// page is shown.
							var regex = Regex.Match(url, "id=(?<id>\\d{6,7})");
							var page = _page.FindPage(pageType);
							if (page is Common.Pages.QuestionGame.GamePage _questionGamePage && regex.Success)
							{
								await _questionGamePage.OpenProfile(Int32.Parse(regex.Groups["id"].Value));
							}
						}

						return;
					}
				}

				Page newPage = navigation.Page();
				Page lastPage = Navigation.NavigationStack.LastOrDefault();

				// A profile for the same UserId already on top is left as is. A different user's
				// profile pops to root first so profiles do not stack.
				if (newPage is Common.Pages.Messages.ProfilePage _newPage)
				{
					if (lastPage is Common.Pages.Messages.ProfilePage _lastPage)
					{
						if (_newPage.UserId == _lastPage.UserId) return;

						await Navigation.PopToRootAsync();
						await _NavigateToAsync(newPage);
						return;
					}
				}

				await _NavigateToAsync(newPage);
			}
			else if (navigation.External())
			{
				var u = Router.Url(new RouteRequest(navigation));
				var autorized = Router.Authorized(Auth.Ident, u, true);
				try
				{
					// Failures to launch the browser are swallowed, so the call returns normally.
					await Browser.OpenAsync(autorized, BrowserLaunchMode.External);
				}
				catch (Exception) { }
			}
			else
			{
				// Paths starting with "/" are prefixed with Settings.Host, so "/help" becomes
				// Settings.Host + "/help". Full URLs pass through unchanged, and both forms are
				// authorized with Auth.Ident.
				var _url = url.StartsWith("/", StringComparison.Ordinal) ? Settings.Host + url : url;
				var _autorized = Router.Authorized(Auth.Ident, _url, true);
				await _NavigateToAsync(new WebPage(_autorized));
			}
		}

		private void _UpdateTitle(Page page)
		{
			var type = page.GetType();
			// The header changes only when the type has a non-empty title in the table.
			string title = _structure.TryGetValue(type, out var structure) ? structure.Title : null;
			if (!string.IsNullOrEmpty(title))
			{
				Title = title;
			}
		}

		private void _UpdateIcon(Page page)
		{
			var type = page.GetType();
			// Each listed child gets its active icon if its type equals the given page's type, and
			// its inactive icon otherwise.
			foreach (var _page in Children)
			{
				var _type = _page.GetType();
				if (_structure.ContainsKey(_type))
				{
					var structure = _structure[_type];
					_page.IconImageSource = _type == type ? structure.IconActive : structure.Icon;
				}
			}
		}

		private async Task _NavigateToAsync(Page page)
		{
			var type = page.GetType();
			// Tab page types select the existing tab instance rather than pushing the passed-in
			// object. The object is pushed only when no child of that type exists.
			if (_structure.ContainsKey(type))
			{
				var _page = _ChildrenPage(type);
				if (_page != null)
				{
					CurrentPage = _page;
					return;
				}
			}
			await Navigation.PushAsync(page);
		}

		private Page _ChildrenPage(Type type)
		{
			return Children.FirstOrDefault(x => x.GetType() == type);
		}

		public bool HasPage(Type type)
		{
			// Searches direct children first, then one level into children that are
			// BaseTabbedPage. Deeper nesting is not searched.
			if (Children.Any(x => x.GetType() == type) == false)
			{
				return Children
					.Where(x => x is BaseTabbedPage)
					.Cast<BaseTabbedPage>()
					.SelectMany(x => x.Children)
					.Any(x => x.GetType() == type);
			}
			return true;
		}

		public bool HasPage(Page page)
		{
			if (page == null) return false;
			var type = page.GetType();
			return HasPage(type);
		}

		/// <summary>
		/// A direct tabbed child is selected with its first inner page, and that inner page is
		/// returned. Otherwise the type is flagged for reload, its containing tab's inner page is
		/// selected, and after 100 ms the outer tab is selected. Null is returned when the type is
		/// neither a tabbed child nor nested in one.
		/// </summary>
		public async Task<Page> OpenPage(Type type)
		{
			var page = Children.FirstOrDefault(x => x.GetType() == type);
			if (page is BaseTabbedPage _parent)
			{
				CurrentPage = _parent;
				_parent.CurrentPage = _parent.Children.First();
				return _parent.Children.First();
			}

			_parent = Children
				.Where(x => x is BaseTabbedPage)
				.Cast<BaseTabbedPage>()
				.FirstOrDefault(x => x.Children.Any(y => y.GetType() == type));

			PropertyStorage.SetShouldReloadPage(type);

			if (_parent != null)
			{
				_parent.CurrentPage = _parent.Children.First(x => x.GetType() == type);
				await ExtendedTask.Delay(100);
				CurrentPage = _parent;
				return _parent.CurrentPage;
			}

			return null;
		}

		/// <summary>
		/// Same lookup as OpenPage(Type) without changing the selection, though a nested type is
		/// still flagged for reload.
		/// </summary>
		public Page FindPage(Type type)
		{
			if (Children.FirstOrDefault(x => x.GetType() == type) is BaseTabbedPage _page)
			{
				return _page.Children.First();
			}

			_page = Children
				.Where(x => x is BaseTabbedPage)
				.Cast<BaseTabbedPage>()
				.FirstOrDefault(x => x.Children.Any(y => y.GetType() == type));

			PropertyStorage.SetShouldReloadPage(type);

			if (_page != null)
			{
				return _page.Children.First(x => x.GetType() == type);
			}

			return null;
		}

		[Obsolete]
		public async Task OpenPage(Page page)
		{
			await OpenPageByType(page.GetType());
		}

		/// <summary>
		/// A direct tabbed child is flagged along with its first inner page, then selected,
		/// reloaded and scrolled to top. For a nested type, a loaded WebPage already current in its
		/// parent is reloaded in place. Otherwise the type is flagged and selected inside the
		/// parent. After 100 ms the parent, or the direct child if there is no parent, becomes the
		/// current tab.
		/// </summary>
		public async Task OpenPageByType(Type type)
		{
			var page = Children.FirstOrDefault(x => x.GetType() == type);
			if (page is BaseTabbedPage _parent)
			{
				PropertyStorage.SetShouldReloadPage(type);
				PropertyStorage.SetShouldReloadPage(_parent.Children.First().GetType());
				CurrentPage = _parent;
				_parent.Reload();
				(_parent.CurrentPage as IScrollablePage)?.ScrollToTop();
			}
			else
			{
				_parent = Children
					.Where(x => x is BaseTabbedPage)
					.Cast<BaseTabbedPage>()
					.FirstOrDefault(x => x.Children.Any(y => y.GetType() == type));

				if (_parent?.CurrentPage is WebPage _page && _page.IsPageLoaded)
				{
					_page.Reload();
				}
				else
				{
					PropertyStorage.SetShouldReloadPage(type);
					if (_parent != null)
					{
						_parent.CurrentPage = _parent.Children.First(x => x.GetType() == type);
					}
				}
				await ExtendedTask.Delay(100); 
				CurrentPage = _parent ?? page;
			}
		}
	}
}
