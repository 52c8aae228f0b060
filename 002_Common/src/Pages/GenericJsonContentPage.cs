/*
 * Base page that loads one JSON document of type T for its route, hands it to subclass hooks, and
 * re-checks whether to reload each time it appears. OnAppearing decides whether to reload and
 * calls SyncOnAppearing, which calls Sync; Sync builds the URL with Url, fetches live data or
 * falls back to the cache, stores it with SetData, and runs BeforeContentCallback, ContentCallback
 * and AfterContentCallback in that order. AfterContentCallback stamps PageUpdatedAt, and Updatable
 * compares that time with AutoUpdateFrequency on the next appearance. IsContentCallbackValid and
 * IsMessageWritingDisabled are checks that subclasses call; each one opens a page or popup when it
 * fails.
 */
using Common.DataModels;
using Common.Extensions;
using Common.Helpers;
using Common.Models;
using Common.Models.Locale;
using Common.Models.Route;
using Common.Models.Views;
using Common.Models.Views.Popup;
using Common.Pages.Account;
using Common.Pages.Guest;
using Common.Pages.Payments;
using Common.Pages.RateApp;
using Newtonsoft.Json;
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Common.Pages
{
	public class GenericJsonContentPage<T> : BaseContentPage where T: class
    {
		/// <summary>
		/// The field is readonly, but the request object is not: RouteRequestPath(string) changes
		/// its Path, and Updatable resets its "page" parameter, so later calls to Url see both
		/// changes.
		/// </summary>
		private readonly RouteRequest _req;
		protected RouteRequest Request => _req;

		protected bool IsLoading { get; set; }

		/// <summary>
		/// AutoUpdateFrequency of zero turns off time-based reloads. For example, with a frequency
		/// of 5 minutes and PageUpdatedAt at 10:00, Updatable returns true from 10:05 on.
		/// </summary>
		protected DateTime PageUpdatedAt { get; set; } = DateTime.MinValue;
		protected TimeSpan AutoUpdateFrequency { get; set; } = TimeSpan.Zero;

		protected GenericJsonContentPage(RouteRequest req)
		{
			// The constructor rejects a request with a null or empty Path before storing it, so
			// Url never runs without a path.
			SetIsLockedOnAppearing(false);

			if (string.IsNullOrEmpty(req.Path))
			{
				throw new Exception($"URL not defined in {GetType()}");
			}

			_req = req;

			// Subscribes to the login-redirect message for the life of the page. On that message
			// it shows the auth page on the main thread, unless the user is authenticated or this
			// page is the WelcomePage.
			Messaging.RedirectToLogin(obj =>
			{
				if (!Auth.IsAuthenticated && GetType() != typeof(WelcomePage))
				{
					ExtendedMainThread.BeginInvokeOnMainThread(() =>
					{
						App.Instance.DisplayAuthPage();
					});
				}
			});
		}

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // If navigation validation fails or the page is locked, OnAppearing returns early and
            // no reload check runs.
            if (!NavigationHelper.ValidatesOnAppearing(Navigation, this, _req))
            {
                return;
            }

            if (PropertyStorage.IsLockedOnAppearing)
            {
                return;
            }

            ExtendedMainThread.BeginInvokeOnMainThread(async () =>
            {
                if (!Auth.IsAuthenticated && GetType() != typeof(WelcomePage))
                {
                    Reports.Assert(
                        false,
                        GetType(),
                        nameof(ApplicationPropertiesController.DisplayAuthPage),
                        "!IsAuthenticated && !WelcomePage"
                    );

                    App.Instance.DisplayAuthPage();
                }

                // Updatable is awaited once here and its result is passed on, so SyncOnAppearing
                // does not evaluate it again; evaluating it twice would repeat its side effect of
                // resetting the "page" parameter.
                bool force = ShouldReloadPage();
                bool updatable = await Updatable();

                // A null _data forces the first load even when no reload flag is set. The filter
                // check also runs when the other conditions are false, because of the HasValue
                // test.
                if (force || updatable || Router.FilterUpdated(ResetFilter()).HasValue || _data == null)
                {
                    await SyncOnAppearing(force, updatable);
                }
            });
        }

        private T _data;

		protected T SetData(T data)
		{
			return _data = data;
		}

		protected T Data()
		{
			return _data;
		}

		/// <summary>
		/// Ištrina cache tokiu id, per viršutinį menu greitos navigacijos mygtuką.
		/// </summary>
		protected virtual Task DropCache(long? id = null)
		{
			return Task.FromResult(true);
		}

		protected async Task SyncOnAppearing(bool force = false, bool? updatable = null)
		{
			// Connectivity.IsConnectionLost also forces an update, so a page shown while offline
			// refreshes once the connection is back.
			bool resolvedUpdateOption = updatable ?? await Updatable();
			bool shouldUpdate = resolvedUpdateOption || force || Connectivity.IsConnectionLost;

			await Sync(_req, shouldUpdate, force);

			// After the sync, a pending reload flag for NavigationPage is turned into a
			// navigation-reload message and then cleared, so it fires only once.
			if (PropertyStorage.ShouldReloadPage(typeof(NavigationPage), $"{nameof(SyncOnAppearing)}"))
			{
				Messaging.SetNavigationReload();

				PropertyStorage.RemoveShouldReloadPage(typeof(NavigationPage));
			}
		}

		protected override bool OnBackButtonPressed()
		{
			// Returning false lets the default back navigation go ahead.
			base.OnBackButtonPressed();

			return false;
		}

		protected virtual Task<bool> Updatable()
		{
			// Atnaujinames po AutoUpdateFrequency

			if (AutoUpdateFrequency != TimeSpan.Zero && PageUpdatedAt + AutoUpdateFrequency < DateTime.Now)
			{
				// The list restarts from page 0 so the auto-refresh reloads the first page and not
				// the last paged position.
				if (_req.Params.ContainsKey("page"))
				{
					_req.Params.Set("page", 0);
				}

				return Task.FromResult(true);
			}

			return Task.FromResult(false);
		}

		protected virtual bool ResetFilter()
		{
			return true;
		}

		protected virtual string FilterPrefix()
		{
			return "Default";
		}

		protected virtual void BeforeContentCallback(T data)
		{

		}

		protected virtual void AfterContentCallback(T data)
		{
			// Paslepia jau esantį loader'į

			OnPageLoaded();

			// PageUpdatedAt is set only after a successful content pass, so a failed load does not
			// delay the next auto-update.
			PageUpdatedAt = DateTime.Now;
		}

		protected NavigationUserItem CurrentMember { get; private set; } = null;

		protected virtual void MemberCallback(NavigationUserItem item)
		{
			CurrentMember = item;
		}

		protected async Task<bool> IsContentCallbackValid(NavigationUserItem item)
		{
			// The user is stored in Auth, and MemberCallback runs, even when item is null.
			// CurrentMember is therefore updated on every call.
			Auth.SetUser(item);

			MemberCallback(item);
			
			if (item != null)
			{
				App.Instance.Geolocation();

				// An expired app shows the expired page and returns false before any rate-app
				// prompt.
				if (item.IsAppExpired)
				{
					App.Instance.DisplayExpiredPage();

					return false;
				}

				if (item.ShowRateAppRequest)
				{
					await _DisplayRateAppRequest();
				}
			}
			else
			{
				// A missing user is treated as logged out: the auth page opens on the main thread
				// and the check fails.
				ExtendedMainThread.BeginInvokeOnMainThread(() =>
				{
					Reports.Assert(false, GetType(), nameof(ApplicationPropertiesController.DisplayAuthPage), nameof(IsContentCallbackValid));

					App.Instance.DisplayAuthPage();
				});

				return false;
			}

			return true;
		}

		protected virtual Task ContentCallback(T data, ContentCallbackType type = ContentCallbackType.Default)
		{
			return Task.FromResult(true);
		}

		public virtual async Task Update(bool force = false)
		{
			// Update always passes updatable as true, so Sync returns early only while the app is
			// asleep with an authenticated user.
			await Sync(_req, true, force);
		}
		
		protected string Url(RouteRequest req)
		{
			// The URL is built from a new request that copies path and host, passes the params
			// through Router.Filter with FilterPrefix, and has no cache setting.
			return Router.Service(new RouteRequest(req.Path, Router.Filter(FilterPrefix(), req.Params), null, req.Host));
		}

		protected string RouteRequestPath()
		{
			return _req.Path;
		}

		protected void RouteRequestPath(string path)
		{
			_req.Path = path;
		}

		protected async Task Sync(RouteRequest req, bool updatable = true, bool force = false)
		{
			string url = Url(req);

			Reports.Call(GetType(), nameof(Sync), url, $"Puslapio ({TitleReports}) duomenų užkrovimas");

			try
			{
				// The && binds first. Sync returns early when an update is not wanted and data is
				// already loaded, or when the app is sleeping while authenticated.
				if (!updatable && _data != null || (PropertyStorage.IsAppSleeping && Auth.IsAuthenticated))
				{
					return;
				}

				T data;

				if (Connectivity.IsConnected)
				{
					Connectivity.IsConnectionLost = false;
					IsLoading = true;

					// A forced sync passes a null cache setting to the fetch, while a normal sync
					// passes req.Cache.
					data = await _Fetch(url, force ? null : req.Cache);

					IsLoading = false;

					BeforeContentCallback(data);
					// SetData stores the result before ContentCallback sees it, so Data() already
					// returns the new value inside the callback.
					await ContentCallback(SetData(data));
					AfterContentCallback(data);
				}
				else
				{
					// Offline, the cache is read by URL. A cache miss shows the no-internet page
					// and the error state, and the callbacks do not run.
					data = await _Cached(url);

					if (data != null)
					{
						BeforeContentCallback(data);
						await ContentCallback(SetData(data));
						AfterContentCallback(data);
					}
					else
					{
						NoInternetPage();
						OnPageError();
					}
				}
			}
			catch (WebException exception)
			{
				// Transport failures show the bad-response page, while parse and other failures
				// are only reported. Cancellations are ignored.
				BadResponsePage(exception, url);
			}
			catch (HttpRequestException exception)
			{
				BadResponsePage(exception, url);
			}
			catch (TaskCanceledException)
			{
				// Dažniausiai įvyksta, kai vartotojas spaudo "Atgal" arba išeina iš programėlės.
			}
			catch (OperationCanceledException)
			{
			}
			catch (JsonReaderException exception)
			{
				Reports.Exception(exception, url);
			}
			catch (JsonException exception)
			{
				Reports.Exception(exception, url);
			}
			catch (Exception exception)
			{
				Reports.Exception(exception, url);
			}
			finally
			{
				// IsLoading is reset here as well, because an exception thrown during the fetch
				// skips the reset after it.
				IsLoading = false;
			}
		}

		protected void ShowBlockMemberPopup(BlockMemberPopupType type, long id, long threadId, bool isBlocked, bool isAnswered, BlockMemberPopup.OnBlock onBlock)
		{
			ExtendedMainThread.BeginInvokeOnMainThread(async () =>
			{
				await Navigation.OpenPopup(new BlockMemberPopup(Navigation, type, id, threadId, isBlocked, isAnswered, onBlock));
			});
		}

		protected void ShowPopularMemberVipPopup()
		{
			ExtendedMainThread.BeginInvokeOnMainThread(async () =>
			{
				await Navigation.OpenPopup(new PopularMemberVipPopup(Navigation));
			});
		}
		
		private async Task<T> _Fetch(string url, RouteRequestCache cache = null)
		{
			// On iOS the plain GenericRestService is used; on other platforms ResilientRestService
			// is used. Both are cancelled through the page's CancellationTokenSource.
			return await (Device.RuntimePlatform == "iOS" ?
				(IRestService<T>) new GenericRestService<T>() :
				(IRestService<T>) new ResilientRestService<T>()
			).GetAsync(new Uri(url), CancellationTokenSource.Token, cache);
		}

		private static async Task<T> _Cached(string url, RouteRequestCache cache = null)
		{
			// Cached reads always use GenericRestService, whatever the platform.
			return await new GenericRestService<T>().GetCachedAsync(new Uri(url), cache);
		}


		public async Task _DisplayRateAppRequest()
		{
			// The prompt is shown only for the default locale.
			if (!Translation.IsLocaleDefault)
			{
				return;
			}

			// A schedule older than one month is moved to one minute from now. For example, a
			// value 40 days old becomes now plus 1 minute, so the check below fails and the first
			// prompt comes on a later call.
			if (PropertyStorage.RateAppRequestNextOccurrence < DateTime.UtcNow.AddMonths(-1))
			{
				PropertyStorage.RateAppRequestNextOccurrence = DateTime.UtcNow.AddMinutes(1);
			}

			if (DateTime.UtcNow > PropertyStorage.RateAppRequestNextOccurrence)
			{
				// The next occurrence is moved 7 days ahead before the sheet opens, so the user is
				// not asked again within a week, whatever the answer. Any answer other than yes or
				// no opens no page.
				PropertyStorage.RateAppRequestNextOccurrence = DateTime.UtcNow.AddDays(7);

				string yes = Translation.T("Taip");
				string no = Translation.T("Ne");

				string result = await DisplayActionSheet(Translation.T("Ar patinka Valdetec.lt pažinčių programėlė?"), Translation.T("Priminti vėliau"), null, yes, no);
				
				if (result == yes)
				{
					await Navigation.PushAsync(new PositiveFeedbackPage());
				}
				
				if (result == no)
				{
					await Navigation.PushAsync(new NegativeFeedbackPage());
				}
			}
		}

		protected async Task<bool> IsMessageWritingDisabled(MemberListItem member, PreWriteCheckupResponse preWriteCheckup)
		{
			Reports.Assert(member != null, typeof(GenericJsonContentPage<T>), nameof(IsMessageWritingDisabled), $"{nameof(member)} == null");
			Reports.Assert(preWriteCheckup != null, typeof(GenericJsonContentPage<T>), nameof(IsMessageWritingDisabled), $"{nameof(preWriteCheckup)} == null");

			// The asserts report a null input, and a null input is then treated as writing
			// disabled.
			if (member == null)
			{
				return true;
			}

			if (preWriteCheckup == null)
			{
				return true;
			}

			// Neužpildyta anketa

			if (preWriteCheckup.Result == PreWriteCheckupResult.IncompleteProfile)
			{
				// Every blocking case starts its popup on the main thread and returns true at
				// once, without waiting for the popup. False is returned only when no case
				// matches.
				ExtendedMainThread.BeginInvokeOnMainThread(async () =>
				{
					Button button = AppButton.Primary(Translation.T("Pildyti anketą"), (sender, args) =>
					{
						ExtendedMainThread.BeginInvokeOnMainThread(async () =>
						{
							await Navigation.ClosePopupAsync();

							// A complete profile opens the edit page. An incomplete one opens the
							// detail chooser, built from a URL to the current user's messages
							// profile.
							if (PropertyStorage.IsProfileComplete)
							{
								await Navigation.PushAsync(new EditDetailsPage(null));
							}
							else
							{
								await Navigation.PushAsync(new ChooseDetailsPage(Router.Url(new RouteRequest("messages/profile", new RouteParams().Set("id", Auth.Id), null, null, true))));
							}
						});
					});

					await Navigation.OpenPopup(new AlertPopup(Navigation, Translation.T("Norėdamas parašyti šiam nariui, pabaik pildyti anketą."), button));
				});

				return true;
			}

			if (preWriteCheckup.Result == PreWriteCheckupResult.RestrictedGenderOrAge)
			{
				ExtendedMainThread.BeginInvokeOnMainThread(async () =>
				{
					Button button = AppButton.Danger(Translation.T("Tapk VIP nariu!"), (sender, args) =>
					{
						ExtendedMainThread.BeginInvokeOnMainThread(async () =>
						{
							await Navigation.ClosePopupAsync();

							await Navigation.PushAsync(Payments.BasePage.CreateVipPage(false));
						});
					});

					await Navigation.OpenPopup(new AlertPopup(Navigation, new[]
					{
						Translation.T("Neatitinki šios narės amžiaus kriterijų."),
						Translation.T("Jei vistiek nori parašyti, tapk VIP nariu!")
					}, button));
				});

				return true;
			}

            if (preWriteCheckup.Result == PreWriteCheckupResult.BlockedByVipFilter)
            {
                ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                {
                    string text;

                    // A Sex value of 1 selects the first wording; any other value selects the
                    // second.
                    if (member.Sex == 1)
                    {
                        text = $"{member.Name} įjungusi VIP nustatymą. Ji nenori gauti žinučių nuo tavo amžiaus ar lyties klubo narių.";
                    }
                    else
                    {
                        text = $"{member.Name} įjungęs VIP nustatymą. Jis nenori gauti žinučių nuo tavo amžiaus ar lyties klubo narių.";
                    }
                    
                    await Navigation.OpenPopup(new AlertPopup(Navigation, text));
                });

                return true;
            }

			if (preWriteCheckup.Result == PreWriteCheckupResult.VipRequired)
			{
				ExtendedMainThread.BeginInvokeOnMainThread(async () =>
				{
					Button button = AppButton.Danger(Translation.T("Tapk VIP nariu!"), (sender, args) =>
					{
						ExtendedMainThread.BeginInvokeOnMainThread(async () =>
						{
							await Navigation.ClosePopupAsync();

							await Navigation.PushAsync(Payments.BasePage.CreateVipPage(false));
						});
					});

					await Navigation.OpenPopup(new AlertPopup(Navigation, Translation.T("Žinutes rašyti gali tik VIP nariai."), button));
				});

				return true;
			}
			
			// Nepatvirtintas el. paštas
			if (preWriteCheckup.Result == PreWriteCheckupResult.UnconfirmedEmail)
			{
				ExtendedMainThread.BeginInvokeOnMainThread(async () =>
				{
					await Navigation.OpenPopup(new AlertPopup(Navigation, Translation.T("Norėdamas parašyti, patvirtink savo el. pašto adresą. Laišką su patvirtinimo nuoroda išsiuntėme tavo nurodytu el. paštu.")));
				});

				return true;
			}

			// Nenoras bendrauti

			if (preWriteCheckup.Result == PreWriteCheckupResult.DontWillingToCommunicate)
			{
				ExtendedMainThread.BeginInvokeOnMainThread(async () =>
				{
					// The first callback opens the profile picture upload and reloads this page
					// through Update when the upload finishes; the second opens the main page on
					// OtherInfoPage.
					await Navigation.OpenPopup(new DontWantToCommunicatePopup(Navigation, preWriteCheckup.DontWantToCommunicateId, preWriteCheckup.DontWantToCommunicateMessageId, () =>
					{
						ExtendedMainThread.BeginInvokeOnMainThread(async () =>
						{
							await UploadProfilePicture(async () =>
							{
								// The last argument is true only when CurrentMember is set and has
								// a non-empty gallery.
								await Update();
							}, null, null, 1, true, true, (CurrentMember != null && !CurrentMember.IsGalleryEmpty));
						});
					}, async () =>
					{
						await App.Instance.DisplayMainPage(typeof(OtherInfoPage));
					}));
				});

				return true;
			}
			
			if (preWriteCheckup.Result == PreWriteCheckupResult.PhotoRequired)
			{
				ExtendedMainThread.BeginInvokeOnMainThread(async () =>
				{
					await Navigation.OpenPopup(new MessagesUploadPhotoPopup(Navigation, () =>
					{
						ExtendedMainThread.BeginInvokeOnMainThread(async () =>
						{
							await Navigation.ClosePopupAsync();

							await UploadProfilePicture(async () =>
							{
								if (!Connectivity.IsConnected)
								{
									await DisplayNoInternetAlert();
								}
							}, null, null, 1, true, true, (CurrentMember != null && !CurrentMember.IsGalleryEmpty));
						});
					}));
				});

				return true;
			}
			
			return false;
		}
    }
}
