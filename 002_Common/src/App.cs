/*
 * Hosts the Xamarin.Forms application as a lazily created singleton that picks the starting page
 * from the authentication state and starts or stops the WebSync connection with the app lifecycle.
 * Instance builds the app once, then Display shows either the main navigation stack (and connects)
 * or the welcome stack. OnSleep tears down the connection, the connectivity subscription and media
 * playback. OnStart and OnResume purge expired cache entries and refresh the location at most
 * hourly, and OnResume also reconnects and refreshes open message pages when the Messages badge
 * count differs. A red snack bar warns when connectivity is lost while a CustomNavigationPage is
 * shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.DataModels;
using Common.Extensions;
using Common.Helpers;
using Common.Helpers.HttpClient;
using Common.Models;
using Common.Models.Db;
using Common.Models.Db.Objects;
using Common.Models.Locale;
using Common.Models.Route;
using Common.Models.Service;
using Common.Models.Views;
using Common.Pages;
using Common.Pages.Guest;
using Common.Pages.Messages;
using Common.Services;
using MediaManager;
using MessagePack;
using MessagePack.Resolvers;
using Plugin.FirebaseCrashlytics;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views.Options;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Common
{
    public class App : Application
    {
        /// <summary>
        /// Screen dimensions read against DeviceOrientation; ScreenSize swaps them when the current
        /// orientation differs from it.
        /// </summary>
        public static double DisplayScreenWidth = 0;
        public static double DisplayScreenHeight = 0;
        public static Size ScreenSize
        {
            get
            {
                var width = DisplayScreenWidth;
                var height = DisplayScreenHeight;

                // Same orientation as recorded: return the values unchanged. Otherwise both lines
                // below always swap, because width and height still hold the stored values, e.g.
                // 400x800 stored in portrait becomes 800x400 in landscape.
                if (DeviceOrientation == Helpers.DeviceInfo.Orientation())
                    return new Size(width, height);

                width = width == DisplayScreenWidth ? DisplayScreenHeight : DisplayScreenWidth;
                height = height == DisplayScreenHeight ? DisplayScreenWidth : DisplayScreenHeight;
                return new Size(width, height);
            }
        }

        public static DeviceOrientations DeviceOrientation;

        /// <summary>
        /// Despite its name, this holds the UTC time before which Geolocation skips a non-forced
        /// update, set one hour ahead each time an update starts.
        /// </summary>
        public DateTime? LastLocationUpdated;

        /// <summary>
        /// volatile so the unlocked null check in Instance sees a fully published reference.
        /// </summary>
        private static volatile App _instance;

        private static readonly object Locker = new object();

        /// <summary>
        /// Receivers of gesture events; on Android DisplayMainPage replaces the list with just the
        /// current navigation page.
        /// </summary>
        public List<IGestureListener> GestureListeners { get; private set; }

        public App()
        {
            // Registered here so Disconnect can resolve both services through
            // DependencyService.Get.
            DependencyService.Register<HttpClientService>();
            DependencyService.Register<HttpClientServiceStream>();
            GestureListeners = new List<IGestureListener>();

            // Preloader placeholder shown until Display, called from Instance, replaces MainPage.
            MainPage = new ContentPage
            {
                BackgroundColor = StyleKit.ContentBackgroundColor,
                Content = new PreloaderLayoutView(),
            };

            // Crash reports are tagged with Auth.Id as it is at construction; later sign-ins do
            // not update it here.
            CrossFirebaseCrashlytics.Current.SetUserId(Auth.Id);
            CrossFirebaseCrashlytics.Current.HandleUncaughtException(true);
            CrossFirebaseCrashlytics.Current.SendUnsentReports();
        }

        public static App Instance
        {
            get
            {
                // Double-checked locking: only the first caller creates the app and runs the setup
                // below in this order: dark mode init, page selection, MessagePack resolver
                // registration, keep-screen-on.
                if (_instance == null)
                    lock (Locker)
                        if (_instance == null)
                        {
                            _instance = new App();

                            DarkModeModel.Init();

                            _instance.Display();

                            // Generated resolvers come first so they take precedence, with
                            // StandardResolver as the fallback for other types.
                            var msgPackResolvers = CompositeResolver.Create(
                                GeneratedResolver.Instance,
                                StandardResolver.Instance
                            );

                            StaticCompositeResolver.Instance.Register(msgPackResolvers);

                            DeviceDisplay.KeepScreenOn = true;
                        }


                return _instance;
            }
        }

        public event EventHandler<AppTheme> ThemeChanged;

        internal void OnThemeChanged(AppTheme theme)
        {
            ThemeChanged?.Invoke(this, theme);
        }

        public void Display()
        {
            if (Auth.IsAuthenticated)
            {
                // Not awaited: the main page loads in the background while Connect runs at once,
                // and any fault is reported on the UI context using its inner exception.
                DisplayMainPage().ContinueWith(task =>
                {
                    if (task.Exception == null)
                        return;

                    Reports.Exception(task.Exception.InnerException, "Common.Display");
                }, TaskScheduler.FromCurrentSynchronizationContext());

                Connect();
                return;
            }

            DisplayAuthPage();
        }

        public async Task DisplayMainPage(Type type)
        {
            // A null type leaves the current page unchanged.
            if (type == null)
                return;

            await DisplayMainPage(RouterNavigation.Page(type));
        }

        public async Task DisplayMainPage(Page page = null)
        {
            PropertyStorage.IsAppSleeping = false;

            // Checked again here because this method is public; an unauthenticated call falls back
            // to the welcome stack.
            if (!Auth.IsAuthenticated)
            {
                DisplayAuthPage();
                return;
            }

            await DeviceTokenModel.EnsureTokenExists();

            var navigationPage = new CustomNavigationPage(new Pages.MainPage());

            // Only Android routes gestures; the list is cleared so only the new navigation page
            // receives them.
            if (Device.RuntimePlatform == Device.Android)
            {
                GestureListeners.Clear();
                GestureListeners.Add(navigationPage);
            }

            MainPage = navigationPage;

            // The requested page, if any, is opened on top of the new main page after a 100 ms
            // delay on the main thread.
            ExtendedMainThread.BeginInvokeOnMainThread(async () =>
            {
                if (page == null)
                    return;

                await ExtendedTask.Delay(100);

                await MainPage.Navigation.OpenMainPage(page);
            });

            // Warn immediately if offline, then resubscribe; removing first keeps repeated calls
            // from attaching the handler twice.
            _NotifyConnectivityLost();
            Xamarin.Essentials.Connectivity.ConnectivityChanged -= _OnConnectivityOnConnectivityChanged;
            Xamarin.Essentials.Connectivity.ConnectivityChanged += _OnConnectivityOnConnectivityChanged;
        }

        public void DisplayAuthPage()
        {
            Auth.Reset();
            PropertyStorage.IsAppSleeping = false;

            // Keeps an existing welcome stack instead of rebuilding it; the comparisons use exact
            // runtime types, so derived page types do not match.
            if (MainPage != null && MainPage.GetType() == typeof(NavigationPage) &&
                ((NavigationPage)MainPage)?.CurrentPage.GetType() == typeof(WelcomePage))
                return;

            MainPage = new CustomNavigationPage(new WelcomePage());
        }

        public void DisplayExpiredPage()
        {
            MainPage = new ExpiredPage();
        }

        public static void Connect()
        {
            WebSync.Connect();
        }

        public static async Task Disconnect()
        {
            var isDbCacheEnabled = Settings.IsDbCacheEnabled;

            if (isDbCacheEnabled)
                await CacheDbModel.Instance.RestoreAsync();
                
            // Logout runs before the HTTP clients and Auth are reset, and Auth.Reset comes last.
            await AuthModel.Logout();
            DependencyService.Get<HttpClientService>().Reset();
            DependencyService.Get<HttpClientServiceStream>().Reset();

            DependencyService.Get<IApplicationInfo>().ClearNotifications();

            IconBadgeHelper.Remove();
            WebSync.Disconnect();
            Auth.Reset();
        }

        public void Geolocation(bool force = false)
        {
            if (!Settings.IsGeolocationEnabled)
                return;

            // The setting check comes first, so force cannot override a disabled setting.
            // Otherwise this runs when never updated, when the stored time has passed, or when
            // forced: an update at 10:00 stores 11:00, so a call at 10:30 is skipped and one at
            // 11:05 runs.
            if (!LastLocationUpdated.HasValue || LastLocationUpdated < DateTime.UtcNow || force)
            {
                Helpers.Geolocation.Update(force).ContinueWith(task =>
                {
                    if (task.Exception == null)
                        return;

                    Reports.Exception(task.Exception.InnerException, "Common.Geolocation");
                }, TaskScheduler.FromCurrentSynchronizationContext());

                // Set as soon as the update starts rather than when it finishes, so a failed
                // update still blocks non-forced retries for an hour.
                LastLocationUpdated = DateTime.UtcNow.AddHours(1);
            }
        }

        protected override void OnStart()
        {
            base.OnStart();
            PropertyStorage.RemoveIsAppSleeping();
            // Expired cache entries are purged before the location refresh, both on the main
            // thread.
            ExtendedMainThread.BeginInvokeOnMainThread(async () =>
            {
                await _DropCacheAction();
                Geolocation();
            });
        }

        protected override void OnSleep()
        {
            PropertyStorage.IsAppSleeping = true;
            PropertyStorage.LastThreadId = null;
            WebSync.Disconnect();
            Messaging.SetOnSleep();
            // Unsubscribed so no offline warnings fire while sleeping; OnResume attaches it again.
            Xamarin.Essentials.Connectivity.ConnectivityChanged -= _OnConnectivityOnConnectivityChanged;
            // Playback and recording are stopped asynchronously on the main thread; base.OnSleep
            // does not wait for them.
            ExtendedMainThread.BeginInvokeOnMainThread(async () =>
            {
                if (CrossMediaManager.Current.IsPlaying())
                    await CrossMediaManager.Current.Stop();

                if (AudioRecorderManager.Current.IsRecording)
                    await AudioRecorderManager.Current.StopRecording();
            });

            base.OnSleep();
        }

        protected override void OnResume()
        {
            base.OnResume();
            PropertyStorage.RemoveIsAppSleeping();

            ExtendedMainThread.BeginInvokeOnMainThread(async () =>
            {
                await ExtendedTask.Delay(100);
                await _DropCacheAction();

                Geolocation();
            });

            // Reconnects even when unauthenticated; only the badge refresh below depends on being
            // signed in.
            WebSync.Connect();
            Messaging.SetOnResume();

            if (!Auth.IsAuthenticated)
                return;

            InstallationModel.UpdateBadges(true, BadgeScope.All, list =>
            {
                try
                {
                    if (list == null)
                        return;

                    // Compares the Messages badge in the returned list with the one in
                    // BadgeStorage; any missing value ends the callback. Example: list holds 3 and
                    // storage holds 5, so open requests, chats and profile pages are refreshed.
                    var oldNumber = list.FirstOrDefault(x => x.Type == BadgeType.Messages);
                    if (oldNumber == null)
                        return;

                    var newNumber = BadgeStorage.Instance.Badges.FirstOrDefault(x => x.Key == BadgeType.Messages);
                    // A default KeyValuePair means storage has no Messages entry.
                    if (newNumber.Equals(new KeyValuePair<BadgeType, NotificationItem>()))
                        return;


                    if (oldNumber.IntValue == newNumber.Value?.IntValue)
                        return;

                    // Pages are looked up from the current MainPage, and the refresh on the main
                    // thread touches only those found.
                    var requestsPage = Current.MainPage?.FindPage<RequestsPage>();
                    var chatsPage = Current.MainPage?.FindPage<ChatsPage>();
                    var profilePage = Current.MainPage?.FindPage<ProfilePage>();

                    if (requestsPage == null && chatsPage == null && profilePage == null)
                        return;

                    ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                    {
                        if (requestsPage != null)
                            await requestsPage.Update(true, true);

                        if (chatsPage != null)
                            await chatsPage.Update(true, true);

                        if (profilePage != null)
                            await profilePage.ResetPageIndexAndUpdate();
                    });
                }
                catch (Exception ex)
                {
                    Reports.Exception(ex);
                }
            }).ContinueWith(task =>
            {
                // Faults of the badge update task itself are reported here; exceptions inside the
                // callback are handled by its own catch.
                if (task.Exception == null)
                    return;

                Reports.Exception(task.Exception.InnerException, "Common.OnResume");
            }, TaskScheduler.FromCurrentSynchronizationContext());

            _NotifyConnectivityLost();
            // Reattaches the handler removed in OnSleep.
            Xamarin.Essentials.Connectivity.ConnectivityChanged += _OnConnectivityOnConnectivityChanged;
        }

        private void _OnConnectivityOnConnectivityChanged(object sender, ConnectivityChangedEventArgs args)
        {
            _NotifyConnectivityLost();
        }

        private void _NotifyConnectivityLost()
        {
            if (Helpers.Connectivity.IsConnected)
                return;

            ExtendedMainThread.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    // The warning is dropped unless MainPage is a CustomNavigationPage; display
                    // errors are swallowed below.
                    if (!(MainPage is CustomNavigationPage navigationPage))
                        return;

                    await navigationPage.DisplaySnackBarAsync(
                        new SnackBarOptions
                        {
                            BackgroundColor = ColorPalette.Red.Background,
                            Duration = TimeSpan.FromSeconds(5),
                            MessageOptions = new MessageOptions
                            {
                                Message = Translation.T("Nėra interneto ryšio"),
                                Foreground = ColorPalette.Red.Text,
                                Font = Font.SystemFontOfSize(15),
                                Padding = new Thickness(20,10),
                            },
                            Actions = new List<SnackBarActionOptions>()
                            {
                                new SnackBarActionOptions
                                {
                                    // Red five-second bar whose X action does no work of its own.
                                    ForegroundColor = ColorPalette.Red.Text,
                                    BackgroundColor = Color.Transparent,
                                    Text = "X",
                                    Action = () => Task.CompletedTask
                                },
                            },
                        });
                }
                catch
                {
                    // ignored
                }
            });
        }

        private static async Task _DropCacheAction()
        {
            // Skipped offline and when the database cache is disabled; otherwise expired entries
            // are fetched and deleted one at a time, awaiting each delete.
            if (!Helpers.Connectivity.IsConnected)
                return;

            if (Settings.IsDbCacheEnabled)
            {
                var expiredItems = await CacheDbModel.Instance.ExpiredAsync(100);
                
                if(expiredItems == null)
                    return;
                
                var itemsDroped = expiredItems.Count;

                foreach (var item in expiredItems)
                    await CacheDbModel.Instance.DeleteAsync(item);
            }
        }

        /// <summary>
        /// The argument is true to lock orientation and false to unlock, raised by the two methods
        /// below.
        /// </summary>
        public event EventHandler<bool> LockOrientationChangeRequested;

        public void LockOrientationChange()
        {
            LockOrientationChangeRequested?.Invoke(this, true);
        }

        public void UnlockOrientationChange()
        {
            LockOrientationChangeRequested?.Invoke(this, false);
        }
    }
}
