/*
 * Serves as the base page for the app's content screens. It supplies shared screen states
 * (preloader, notice, no-results, no-internet and bad-response layouts), alerts and confirmations,
 * delayed navigation pops, and reload and rotation checks that subclasses poll. Both constructors
 * end in _Constructor, which sets the title and nav bar and calls the virtual BeforeContent, so a
 * preloader is shown until a subclass replaces Content. The profile-photo flow starts at the
 * action-sheet overload of UploadProfilePicture, goes through the pick/take helpers or a gallery
 * page, then the stream overload of _UploadProfile checks the size and passes bytes to the byte
 * overload, whose CropPage callbacks upload, drop caches, flag pages for reload and close the
 * modal.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Common.DataModels;
using Common.Helpers;
using Common.Helpers.HttpClient;
using Common.Models;
using Common.Models.Db;
using Common.Models.Views;
using Common.Pages.Account;
using Common.Pages.Gallery;
using Common.Services;
using NativeMedia;
using SkiaSharp;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Connectivity = Common.Helpers.Connectivity;
using DeviceInfo = Common.Helpers.DeviceInfo;
using EmailMessage = Xamarin.Essentials.EmailMessage;
using FlyoutPage = Xamarin.Forms.FlyoutPage;
using ImageUtils = Common.Models.Gallery.ImageUtils;
using Locale = Common.Models.Locale;
using Page = Xamarin.Forms.Page;
using Service = Common.Models.Service;

namespace Common.Pages
{
    public class BaseContentPage : ContentPage
    {
        /// <summary>
        /// Only CancelServiceRequests cancels this source, and it is never replaced here, so once
        /// cancelled it stays cancelled for the rest of the page's life.
        /// </summary>
        protected readonly CancellationTokenSource CancellationTokenSource = new CancellationTokenSource();
        /// <summary>
        /// UploadProfilePicture tells the chosen action apart by comparing the returned label with
        /// these fields, so the labels must stay distinct from each other and from
        /// _actionSheetClose.
        /// </summary>
        private readonly string _actionSheetCamera = Locale.Translation.T("Fotografuoti");
        private readonly string _actionSheetChoose = Locale.Translation.T("Įkelti nuotrauką");
        private readonly string _actionSheetChooseFromGallery = Locale.Translation.T("Pasirinkti iš fotogalerijos");
        private readonly string _actionSheetDelete = Locale.Translation.T("Trinti");
        private readonly string _actionSheetClose = Locale.Translation.T("Uždaryti");
        /// <summary>
        /// Set only by the palette constructor; otherwise null, and PreloaderPage then falls back
        /// to StyleKit colours.
        /// </summary>
        private readonly ColorPaletteColor _palette;
        private readonly string _noInternetText = Locale.Translation.T("Prisijunk prie WiFi arba mobiliojo ryšio " +
                                                                       "duomenų tinklo norėdamas atnaujinti programėlės turinį.");
        private readonly string _noInternetTitle = Locale.Translation.T("Nėra interneto ryšio");
        /// <summary>
        /// OnAppearing's subscription reads this field at the moment each message arrives, so it
        /// can be assigned or replaced after the page has appeared.
        /// </summary>
        public Action<string, string> WebsyncHandler;
        /// <summary>
        /// Baseline for ScreenRotated: captured at construction and overwritten on every
        /// ScreenRotated call.
        /// </summary>
        private DeviceOrientations _deviceOrientation;

        /// <summary>
        /// Only this constructor hooks PropertyChanged for the iOS safe-area padding; the palette
        /// constructor below does not.
        /// </summary>
        protected BaseContentPage()
        {
            _deviceOrientation = DeviceInfo.Orientation();

            // Vengiamas Status bar perlindimas sistemos tekstu modaliniame lange:
            // https://developer.apple.com/documentation/uikit/view_controllers/supporting_safe_area_insets
            // https://stackoverflow.com/a/58677634/2375391
            PropertyChanged += BaseContentPage_PropertyChanged;
            _Constructor();
        }

        /// <summary>
        /// Copies the iOS safe-area insets into Padding whenever they change. The type check uses
        /// the exact runtime type, so a subclass of one of the listed pages still gets the padding.
        /// </summary>
        private void BaseContentPage_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Vengiamas Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SafeAreaInsets sukeliamas
            // nesuderinamumas su konkrečiu puslapiu ir funkcionalumu.
            if (e.PropertyName == "SafeAreaInsets")
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    var types = new List<Type>
                    {
                        typeof(PhotoCarouselItemPage), typeof(PhotoZoomPage), typeof(Games.ItemPage)
                    };
                    if (!types.Contains(GetType()))
                        Padding = On<iOS>().SafeAreaInsets();
                }
            }
        }

        /// <summary>
        /// The palette is stored before _Constructor runs, so the preloader built by BeforeContent
        /// already uses its background and text colours.
        /// </summary>
        protected BaseContentPage(ColorPaletteColor palette)
        {
            _palette = palette;
            _deviceOrientation = DeviceInfo.Orientation();
            _Constructor();
        }

        /// <summary>
        /// Set to true by both OnPageLoaded and OnPageError and never reset here, so it means the
        /// load finished, whether or not it succeeded.
        /// </summary>
        public bool IsPageLoaded { get; set; }

        public string TitleReports { get; set; }

        public delegate void PageLoadedEventHandler(string url);

        public event PageLoadedEventHandler PageLoaded;

        public delegate void PageErrorEventHandler();

        public event PageErrorEventHandler PageError;

        public virtual bool OnBackPressed()
        {
            return true;
        }

        /// <summary>
        /// Clears any background image so the plain colour shows. A null palette falls back to
        /// StyleKit colours, and the text is passed on as is, null included.
        /// </summary>
        protected void PreloaderPage(ColorPaletteColor palette = null, string text = null)
        {
            BackgroundImageSource = null;
            BackgroundColor = palette?.Background ?? StyleKit.ContentBackgroundColor;

            var color = palette?.Text ?? StyleKit.ContentTextColor;
            Content = new PreloaderLayoutView(color, text, BackgroundColor);
        }

        /// <summary>
        /// When NavigationHelper rejects this appearance, the web-sync subscription is left as it
        /// was.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (!NavigationHelper.ValidatesOnAppearing(Navigation, this)) return;

            // Unsubscribing first keeps a single subscription even when OnAppearing runs again
            // through InvokeOnAppearing or the retry buttons.
            Messaging.WebSyncUnsubscribe();
            Messaging.WebSyncSubscribe((sender, args) => { WebsyncHandler?.Invoke(sender, args); });
        }

        /// <summary>
        /// Waits 300 ms and then pops only when a page sits above the root, so the root page is
        /// never popped. Exceptions are swallowed, so callers cannot tell whether a pop happened.
        /// </summary>
        protected async Task NavigationPopAsync()
        {
            try
            {
                await ExtendedTask.Delay(300);
                if (Navigation.NavigationStack.Count > 1)
                {
                    await Navigation.PopAsync();
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Same pattern for the modal stack: waits 300 ms and pops only if a modal is open,
        /// swallowing any exception.
        /// </summary>
        protected async Task NavigationPopModalAsync()
        {
            try
            {
                await ExtendedTask.Delay(300);
                if (Navigation.ModalStack.Count > 0)
                {
                    await Navigation.PopModalAsync();
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// The flag lives in shared PropertyStorage, not on this page, so every path that sets it
        /// must clear it again; the pick, take and confirm helpers below set it true before leaving
        /// for another screen and false when they return.
        /// </summary>
        protected void SetIsLockedOnAppearing(bool value = true)
        {
            PropertyStorage.IsLockedOnAppearing = value;
        }

        /// <summary>
        /// Every branch returns 200, so the cell width differs only where a subclass overrides
        /// this.
        /// </summary>
        protected virtual double CellViewSize()
        {
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    return 200;
                case Device.Android:
                    return 200;
            }

            return 200;
        }

        protected virtual void BeforeShouldReload()
        {
        }

        /// <summary>
        /// Uses the overridable CellViewSize, so a subclass that changes the cell width also
        /// changes the column count.
        /// </summary>
        protected int ScreenCellSize()
        {
            return ScreenCellSize(CellViewSize());
        }

        /// <summary>
        /// Counts how many cells of the given width fit across the screen, rounded to nearest with
        /// Math.Round's default banker's rounding. Examples: width 411 / 200 = 2.055 gives 2, width
        /// 360 / 200 = 1.8 gives 2, and width 500 / 200 = 2.5 also gives 2. The size must be
        /// positive.
        /// </summary>
        protected static int ScreenCellSize(double size)
        {
            return Convert.ToInt32(Math.Round(App.ScreenSize.Width / size));
        }

        protected virtual bool IgnoreShouldReloadPage()
        {
            return false;
        }

        /// <summary>
        /// Consumes the pending reload flag stored for this concrete type. When the flag is set,
        /// BeforeShouldReload runs and the flag is removed before the ignore check, so a page that
        /// ignores reloads still loses the flag and still gets BeforeShouldReload.
        /// </summary>
        protected bool ShouldReloadPage()
        {
            var type = GetType();
            var should = PropertyStorage.ShouldReloadPage(type);
            if (should)
            {
                BeforeShouldReload();
                PropertyStorage.RemoveShouldReloadPage(type);
            }

            if (IgnoreShouldReloadPage()) return false;

            return should;
        }

        /// <summary>
        /// Compares the current orientation with the stored one and then stores it. A second call
        /// with no rotation in between returns false, and the first call compares against the
        /// orientation captured in the constructor.
        /// </summary>
        protected bool ScreenRotated()
        {
            var orientation = DeviceInfo.Orientation();
            var orientationChanged = !_deviceOrientation.Equals(orientation);
            _deviceOrientation = orientation;
            return orientationChanged;
        }

        /// <summary>
        /// A null container or null or empty text shows nothing, so callers can pass server
        /// responses straight through.
        /// </summary>
        protected async Task Notify(GenericContainer<string> data, string title)
        {
            if (data == null) return;

            await Notify(data.Data, title);
        }

        protected async Task Notify(string text, string title)
        {
            if (string.IsNullOrEmpty(text)) return;

            await DisplayAlert(title, text, Locale.Translation.T("Gerai"));
        }

        /// <summary>
        /// Returns true when the accept button is tapped. A null title gives an alert with no
        /// heading, and null button texts fall back to translated defaults.
        /// </summary>
        public async Task<bool> Confirm(string text, string title = null, string accept = null, string cancel = null)
        {
            return await DisplayAlert(title, text,
                accept ?? Locale.Translation.T("Taip"),
                cancel ?? Locale.Translation.T("Atšaukti")
            );
        }

        /// <summary>
        /// Joins the parts with a blank line between them; for example {"A", "B"} becomes "A\n\nB".
        /// </summary>
        protected async Task<bool> Confirm(string[] texts, string title = null, string accept = null,
            string cancel = null)
        {
            return await Confirm(string.Join("\n\n", texts), title, accept, cancel);
        }

        /// <summary>
        /// Returns at once without awaiting. The wait of delay milliseconds (3000 by default) and
        /// the badge reload message run later on the main thread.
        /// </summary>
        protected static void ReloadNavigationBadges(int delay = 3000)
        {
            ExtendedMainThread.BeginInvokeOnMainThread(async () =>
            {
                await ExtendedTask.Delay(delay);
                Messaging.SetNavigationBadgeReload();
            });
        }

        /// <summary>
        /// When offline, only the no-internet alert is shown and neither callback runs. The error
        /// callback given to the auth model is empty, so any failure shows up here only as a null
        /// or empty token, which triggers failedCallback.
        /// </summary>
        protected async Task GoogleTokenAsync(Action<string> successCallback, Action failedCallback)
        {
            if (!Connectivity.IsConnected)
            {
                await DisplayNoInternetAlert();
                return;
            }

            var token = await Service.SocialAuthModel.GoogleTokenAsync(err => { });
            if (string.IsNullOrEmpty(token))
            {
                failedCallback?.Invoke();
                return;
            }

            successCallback?.Invoke(token);
        }

        /// <summary>
        /// Same flow as GoogleTokenAsync; failedCallback is optional, so a failed login can also
        /// end with no callback at all.
        /// </summary>
        protected async Task FacebookTokenAsync(Action<string> successCallback, Action failedCallback = null)
        {
            if (!Connectivity.IsConnected)
            {
                await DisplayNoInternetAlert();
                return;
            }

            var token = await Service.SocialAuthModel.FacebookTokenAsync(err => { });
            if (string.IsNullOrEmpty(token))
            {
                failedCallback?.Invoke();
                return;
            }

            successCallback?.Invoke(token);
        }

        /// <summary>
        /// A null uri or no connection ends the method; offline shows the no-internet alert. A null
        /// download or an empty save result ends silently, success shows a confirmation, and
        /// exceptions are reported and swallowed.
        /// </summary>
        protected async Task SavePhotoToAlbum(Uri uri)
        {
            if (uri == null) return;

            if (!Connectivity.IsConnected)
            {
                await DisplayNoInternetAlert();
                return;
            }

            // Prefixes "fhd_" to a trailing run of lowercase letters before ".jpg"; for example
            // ".../abc.jpg" becomes ".../fhd_abc.jpg". A URI not ending that way is left
            // unchanged.
            uri = new Uri(Regex.Replace(uri.ToString(), @"[a-z]+\.jpg$", "fhd_$0"));

            try
            {
                var (data, _) = await DependencyService.Get<HttpClientServiceStream>().GetBytesAsync(uri);
                if (data == null) return;

                var result = await DependencyService.Get<IMediaService>().Save(data);
                if (string.IsNullOrEmpty(result))
                {
                    return;
                }

                await Notify(Locale.Translation.T("Nuotrauka sėkmingai išsaugota."), Locale.Translation.T("Atsisiųsti"));
            }
            catch (Exception e)
            {
                Reports.Exception(e);
            }
        }

        /// <summary>
        /// Downloads the image and passes the bytes to the byte overload of _UploadProfile, which
        /// does its own size check. An empty url, or no connection (after the alert), returns
        /// without any callback. After that, a null download and every caught exception end by
        /// invoking uploaded, and only unexpected exception types are reported.
        /// </summary>
        protected async Task UploadProfilePicture(string url, Action uploaded = null, Action canceled = null,
            int position = 1, bool saveToUserGallery = true)
        {
            if (string.IsNullOrEmpty(url)) return;  

            if (!Connectivity.IsConnected)
            {
                await DisplayNoInternetAlert();
                return;
            }

            try
            {
                var (data, _) = await DependencyService.Get<HttpClientServiceStream>().GetBytesAsync(new Uri(url));
                if (data == null)
                {
                    uploaded?.Invoke();
                    return;
                }

                await _UploadProfile(data, position, uploaded, canceled, saveToUserGallery);
            }
            catch (IOException)
            {
                uploaded?.Invoke();
            }
            catch (HttpRequestException)
            {
                uploaded?.Invoke();
            }
            catch (TaskCanceledException)
            {
                uploaded?.Invoke();
            }
            catch (OperationCanceledException)
            {
                uploaded?.Invoke();
            }
            catch (Exception e)
            {
                Reports.Exception(e);
                uploaded?.Invoke();
            }
        }

        /// <summary>
        /// Pushes a preview page showing the stream with cancel and send buttons, and returns as
        /// soon as the page is pushed, not when the user decides. Each button pops the preview
        /// first, then runs its callback, then clears the appearing lock set at the start.
        /// </summary>
        protected async Task DevicePickPhotoConfirm(Stream stream, Action confirm, Action cancel = null)
        {
            SetIsLockedOnAppearing(true);

            var buttons = new Grid
            {
                Margin = 30,
                ColumnDefinitions =
                {
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)}
                },
                RowDefinitions =
                {
                    new RowDefinition {Height = new GridLength(1, GridUnitType.Star)}
                }
            };

            buttons.Children.Add(AppButton.Primary(Locale.Translation.T("Atšaukti"), async (sender, e) =>
            {
                await NavigationPopAsync();
                cancel?.Invoke();
                SetIsLockedOnAppearing(false);
            }, null, FontAttributes.None, "ButtonPrimary", GetType(), "Atšaukti", 1000), 0, 0);
            buttons.Children.Add(AppButton.Danger(Locale.Translation.T("Siųsti"), async (sender, e) =>
            {
                await NavigationPopAsync();
                confirm?.Invoke();
                SetIsLockedOnAppearing(false);
            }, null, FontAttributes.None, "ButtonDanger", GetType(), "Siųsti", 1000), 1, 0);

            var content = new ContentPage
            {
                Title = Title,
                Content = new PhotoView(stream, buttons)
            };

            await Navigation.PushAsync(content);
        }

        /// <summary>
        /// Lets the user pick up to limit images, with the picker cancelled after five minutes.
        /// Returns null when nothing is picked, on timeout or cancel, and on any exception;
        /// otherwise each file is read fully into bytes. Null arrays are skipped, so the list can
        /// be shorter than the number of files picked.
        /// </summary>
        protected async Task<List<byte[]>> DevicePickPhotosAsync(int limit)
        {
            var cts = new CancellationTokenSource();

            try
            {
                var request =
                    new MediaPickRequest(limit, MediaFileType.Image)
                    {
                        PresentationSourceBounds = System.Drawing.Rectangle.Empty,
                        UseCreateChooser = true,
                        Title = Locale.Translation.T("Pasirinkti")
                    };

                cts.CancelAfter(TimeSpan.FromMinutes(5));
                var result = await MediaGallery.PickAsync(request, cts.Token);

                if (result?.Files?.Any() != true)
                    return null;

                var files = result.Files.ToArray();

                var list = new List<byte[]>();
                foreach (var file in files)
                {
                    // The read stream is disposed by the using block before the file itself is
                    // disposed.
                    await using (var stream = await file.OpenReadAsync())
                    {
                        var data = FFImageLoading.StreamExtensions.ToByteArray(stream);
                        if (data == null) continue;
                        list.Add(data);
                    }

                    file.Dispose();
                }

                return list;
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception)
            {
            }
            finally
            {
                cts.Dispose();
            }

            return null;
        }

        /// <summary>
        /// Returns null in four cases: picking unsupported (after a notice), the user backing out
        /// with a null or unreadable stream (silently), no connection (after the alert, checked
        /// only after picking), or a failure (after a notice). The lock is cleared on both the
        /// normal and the exception path.
        /// </summary>
        protected async Task<Stream> DevicePickPhotoStream()
        {
            if (!await DeviceMedia.IsPickPhotoSupported())
            {
                await Notify(Locale.Translation.T("Veiksmas negalimas"), _actionSheetChoose);
                return null;
            }

            try
            {
                // Sets the lock so that returning from the system picker does not trigger this
                // page's appearing logic. If PickPhotoStream throws, the lock is cleared below.
                SetIsLockedOnAppearing(true);
                var stream = await DeviceMedia.PickPhotoStream();
                SetIsLockedOnAppearing(false);

                if (stream == null || !stream.CanRead) return null;

                if (!Connectivity.IsConnected)
                {
                    await DisplayNoInternetAlert();
                    return null;
                }

                return stream;
            }
            catch (Plugin.Media.Abstractions.MediaFileNotFoundException)
            {
            }
            catch (Plugin.Media.Abstractions.MediaPermissionException)
            {
            }
            catch (Exception e)
            {
                Reports.Exception(e);
            }

            SetIsLockedOnAppearing(false);
            await Notify(Locale.Translation.T("Nuotraukos pasirinkti nepavyko, pabandykite " +
                                            "pasirinkti kitą nuotrauką."), _actionSheetCamera);
            return null;
        }

        /// <summary>
        /// Camera counterpart of DevicePickPhotoStream, with the same lock handling and the same
        /// null results.
        /// </summary>
        protected async Task<Stream> DeviceTakePhotoStream()
        {
            if (!await DeviceMedia.IsTakePhotoSupported())
            {
                await Notify(Locale.Translation.T("Veiksmas negalimas"), _actionSheetCamera);
                return null;
            }

            try
            {
                SetIsLockedOnAppearing(true);
                var stream = await DeviceMedia.TakePhotoStream("app.example");
                SetIsLockedOnAppearing(false);

                if (stream == null || !stream.CanRead) return null;

                if (!Connectivity.IsConnected)
                {
                    await DisplayNoInternetAlert();
                    return null;
                }

                return stream;
            }
            catch (Plugin.Media.Abstractions.MediaFileNotFoundException)
            {
            }
            catch (Plugin.Media.Abstractions.MediaPermissionException)
            {
            }
            catch (Exception e)
            {
                Reports.Exception(e);
            }

            SetIsLockedOnAppearing(false);
            await Notify(Locale.Translation.T("Nuotraukos pasirinkti nepavyko, pabandykite " +
                                            "pasirinkti kitą nuotrauką."), _actionSheetChoose);
            return null;
        }

        /// <summary>
        /// Builds the action sheet from the flags, and adds a delete entry and an editing title
        /// only when a delete callback is given. Pick and camera work is scheduled with
        /// BeginInvokeOnMainThread, so this method returns before the photo is chosen. Errors
        /// inside those branches are reported and shown without invoking canceled.
        /// </summary>
        protected async Task UploadProfilePicture(Action uploaded = null, Action canceled = null,
            Action<int> delete = null, int position = 1, bool chooseAction = true, bool cameraAction = true,
            bool galleryAction = true)
        {
            var actions = new List<string>();
            if (chooseAction) actions.Add(_actionSheetChoose);
            if (cameraAction) actions.Add(_actionSheetCamera);
            if (galleryAction) actions.Add(_actionSheetChooseFromGallery);
            if (delete != null)
            {
                actions.Add(_actionSheetDelete);
            }

            var action = await DisplayActionSheet(
                delete != null ? Locale.Translation.T("Nuotraukos koregavimas") : Locale.Translation.T("Nuotraukos įkėlimas"),
                _actionSheetClose, null, actions.ToArray());
            // A dismissed sheet returns null. canceled runs, and then no branch below matches, so
            // nothing else happens.
            if (action == null || action == _actionSheetClose)
            {
                canceled?.Invoke();
            }

            if (action == _actionSheetChoose)
            {
                Reports.Click(GetType(), "Pasirinkti nuotrauką");
                ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        var stream = await DevicePickPhotoStream();
                        if (stream == null)
                        {
                            canceled?.Invoke();
                            return;
                        }

                        await _UploadProfile(stream, position, uploaded, canceled, true);
                    }
                    catch (Exception e)
                    {
                        Reports.Exception(e);
                        await Notify(Locale.Translation.T("Nuotraukos įkelti nepavyko, pabandykite " +
                                                        "pasirinkti kitą nuotrauką."), _actionSheetCamera);
                    }
                });
            }
            else if (action == _actionSheetCamera)
            {
                Reports.Click(GetType(), "Nufotografuoti");
                ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        var stream = await DeviceTakePhotoStream();
                        if (stream == null)
                        {
                            canceled?.Invoke();
                            return;
                        }

                        await _UploadProfile(stream, position, uploaded, canceled, true);
                    }
                    catch (Exception e)
                    {
                        Reports.Exception(e);
                        await Notify(Locale.Translation.T("Nuotraukos įkelti nepavyko, pabandykite " +
                                                        "pasirinkti kitą nuotrauką."), _actionSheetCamera);
                    }
                });
            }
            else if (action == _actionSheetChooseFromGallery)
            {
                // canceled runs here straight away, before the gallery page is even pushed. A
                // photo chosen there re-enters through the URL overload with saveToUserGallery set
                // to false.
                canceled?.Invoke();
                ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                {
                    // Inside a FlyoutPage the push goes onto the Detail page's navigation stack,
                    // and the same stack is popped once a photo is chosen.
                    var navigation = Parent is FlyoutPage flyout ? flyout.Detail.Navigation : Navigation;
                    await navigation.PushAsync(new ProfilePhotoPage(position, async photo =>
                    {
                        await navigation.PopAsync();
                        await UploadProfilePicture(photo, uploaded, canceled, position, false);
                    }));
                });
            }
            else if (action == _actionSheetDelete)
            {
                delete?.Invoke(position);
            }
        }

        /// <summary>
        /// Reads the input twice, once to measure the image and once to copy its bytes, and rewinds
        /// before each read when the stream can seek. For example, 1080x1920 passes, while 480x800
        /// fails the 500-wide minimum and shows the size alert followed by canceled. Only
        /// BadImageFormatException is handled here; other exceptions reach the caller.
        /// </summary>
        private async Task _UploadProfile(Stream input, int position, Action uploaded, Action canceled,
            bool saveToUserGallery = true)
        {
            try
            {
                using (var ms = new MemoryStream())
                {
                    if (input.CanSeek)
                    {
                        input.Seek(0, SeekOrigin.Begin);
                    }

                    await input.CopyToAsync(ms);
                    var size = await ImageUtils.Size(ms);
                    if (size.Width >= 500 && size.Height >= 750)
                    {
                        using (var ms2 = new MemoryStream())
                        {
                            if (input.CanSeek)
                            {
                                input.Seek(0, SeekOrigin.Begin);
                            }

                            await input.CopyToAsync(ms2);
                            await _UploadProfile(ms2.ToArray(), position, uploaded, canceled, saveToUserGallery);
                        }
                    }
                    else
                    {
                        await DisplayAlert(Locale.Translation.T("Klaida"), Locale.Translation.T(string.Format(
                            Locale.Translation.T("Atsiprašome, bet tavo siunčiama nuotrauka neatitinka mūsų reikalavimų. " +
                                               "Nuotrauka turi būti ne mažesnio kaip {0}x{1} taškų formato."), 500,
                            750)), Locale.Translation.T("Uždaryti"));
                        canceled?.Invoke();
                    }
                }
            }
            catch (BadImageFormatException)
            {
                await DisplayAlert(Locale.Translation.T("Klaida"), Locale.Translation.T("Nuotraukos įkelti nepavyko, pabandykite " +
                                               "pasirinkti kitą nuotrauką."), Locale.Translation.T("Uždaryti"));
                canceled?.Invoke();
            }
        }

        /// <summary>
        /// Checks the 500x750 minimum again by decoding with SkiaSharp, because the URL path skips
        /// the stream check. It then opens CropPage modally with three callbacks: cropped bytes, a
        /// picked suggestion string, and cancel.
        /// </summary>
        private async Task _UploadProfile(byte[] input, int position, Action uploaded, Action canceled,
            bool saveToUserGallery)
        {
            var min = new Size(500, 750);

            var bitmap = SKImage.FromEncodedData(input);
            if (bitmap.Width < 500 || bitmap.Height < 750)
            {
                await DisplayAlert("Klaida", Locale.Translation.T("Atsiprašome, bet tavo siunčiama nuotrauka neatitinka " +
                                               "mūsų reikalavimų. Nuotrauka turi būti ne mažesnio kaip " +
                                               "500x750 taškų formato."), Locale.Translation.T("Uždaryti"));
                canceled?.Invoke();
                return;
            }

            await Navigation.PushModalAsync(new CropPage(input, min, position, saveToUserGallery, cropped =>
            {
                // Null cropped data does nothing, so the crop modal stays open.
                if (cropped == null) return;
                ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                {
                    // Both success callbacks follow the same steps: send, show the server reply,
                    // drop cached profile and navigation entries when the DB cache is on, set the
                    // default photo for position 1, wait 4 s, flag MenuPage and Account.MainPage
                    // for reload, send reload messages, close the modal, then invoke uploaded.
                    using var ms = new MemoryStream(cropped);

                    var result = await Service.AccountModel.UploadProfileCropped(ms, position);
                    await Notify(result, Locale.Translation.T("Nuotrauka"));
                    if (Settings.IsDbCacheEnabled)
                    {
                        await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.AccountProfile);
                        await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.Navigation);
                    }

                    if (position == 1)
                    {
                        await Service.AccountModel.SetDefaultPhoto();
                    }

                    await ExtendedTask.Delay(4000);

                    PropertyStorage.SetShouldReloadPage(typeof(MenuPage));
                    PropertyStorage.SetShouldReloadPage(typeof(Account.MainPage));

                    Messaging.SetNavigationReload();
                    Messaging.SetAccountPageReload();
                    await NavigationPopModalAsync();
                    uploaded?.Invoke();
                });
            }, picked =>
            {
                // A null or empty suggestion does nothing and leaves the modal open.
                if (string.IsNullOrEmpty(picked)) return;

                ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                {
                    var response = await Service.AccountModel.SetCropPhotoSuggestion(picked);
                    await Notify(response, Locale.Translation.T("Nuotrauka"));
                    if (Settings.IsDbCacheEnabled)
                    {
                        await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.AccountProfile);
                        await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.Navigation);
                    }

                    if (position == 1)
                    {
                        await Service.AccountModel.SetDefaultPhoto();
                    }

                    await ExtendedTask.Delay(4000);

                    PropertyStorage.SetShouldReloadPage(typeof(MenuPage));
                    PropertyStorage.SetShouldReloadPage(typeof(Account.MainPage));

                    Messaging.SetNavigationReload();
                    Messaging.SetAccountPageReload();
                    await NavigationPopModalAsync();
                    uploaded?.Invoke();
                });
            }, async () =>
            {
                // The modal pop is scheduled rather than awaited, so RestoreProfilePhoto and
                // canceled can run before the crop page has closed.
                ExtendedMainThread.BeginInvokeOnMainThread(async () => await NavigationPopModalAsync());
                await Service.AccountModel.RestoreProfilePhoto();
                canceled?.Invoke();
            }));
        }

        /// <summary>
        /// Chooses the icon file from the dark-mode flag and shows it with the translated
        /// no-results text.
        /// </summary>
        protected void NoResultsPage()
        {
            NoticeImagePage(PropertyStorage.IsDarkModeEnabled ? "ico_unknown_large.png" : "ico_unknown_large_white.png",
                Locale.Translation.T("Jokių rezultatų"));
        }

        /// <summary>
        /// Null or empty text falls back to the no-results message. Both branches reach the same
        /// NoticeView overload, since header and footer default to null.
        /// </summary>
        protected View NoResultsView(string text = null, View prepend = null, View append = null, View header = null,
            View footer = null)
        {
            if (string.IsNullOrEmpty(text))
            {
                text = Locale.Translation.T("Jokių rezultatų");
            }

            return header != null || footer != null
                ? NoticeView(text, null, prepend, append, header, footer)
                : NoticeView(text, null, prepend, append);
        }

        protected View NoticeImageView(string image, string text, string title = null, View prepend = null,
            View append = null, View header = null, View footer = null)
        {
            // Builds the image variant of NoticeLayoutView, then adds header, footer and debug
            // wrapping through _NoticeView.
            return _NoticeView(new NoticeLayoutView(image, text, title, prepend, append), header, footer);
        }

        /// <summary>
        /// Resets the background colour along with the content, so a palette or background set
        /// earlier by the page does not stay behind the notice.
        /// </summary>
        protected void NoticeImagePage(string image, string text, string title = null, View prepend = null,
            View append = null, View header = null, View footer = null)
        {
            BackgroundColor = StyleKit.ContentBackgroundColor;
            Content = NoticeImageView(image, text, title, prepend, append, header, footer);
        }

        protected View NoticeView(string text, string title, View prepend = null, View append = null,
            View header = null, View footer = null)
        {
            // Builds the text-only NoticeLayoutView; a null title is passed through as is.
            return _NoticeView(new NoticeLayoutView(text, title, prepend, append), header, footer);
        }

        protected void NoticePage(string text, string title = null, View prepend = null, View append = null, View header = null,
            View footer = null)
        {
            BackgroundColor = StyleKit.ContentBackgroundColor;
            Content = NoticeView(text, title, prepend, append, header, footer);
        }

        /// <summary>
        /// Wraps an existing view instead of building a NoticeLayoutView, for callers with custom
        /// notice content.
        /// </summary>
        protected View NoticeView(View view, View header = null, View footer = null)
        {
            return _NoticeView(view, header, footer);
        }

        protected void NoticePage(View view, View header = null, View footer = null)
        {
            BackgroundColor = StyleKit.ContentBackgroundColor;
            Content = NoticeView(view, header, footer);
        }

        /// <summary>
        /// With a header or footer, stacks header, view and footer top to bottom with no spacing,
        /// skipping any that are null. Without either, the view is returned as is, even when null.
        /// When the debug log setting is on, the result is wrapped in a DebugLogLayoutView tagged
        /// with this page's type.
        /// </summary>
        private View _NoticeView(View view, View header = null, View footer = null)
        {
            if (header != null || footer != null)
            {
                var stack = new StackLayout
                {
                    Spacing = 0,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };

                if (header != null)
                    stack.Children.Add(header);

                if (view != null)
                    stack.Children.Add(view);

                if (footer != null)
                    stack.Children.Add(footer);

                if (Settings.IsDebugLogEnabled)
                    return new DebugLogLayoutView(stack, GetType());

                return stack;
            }

            if (Settings.IsDebugLogEnabled)
                return new DebugLogLayoutView(view, GetType());

            return view;
        }

        /// <summary>
        /// Building this layout sets the shared Connectivity.IsConnectionLost flag as a side
        /// effect. The retry button runs callback instead of the default when one is given; the
        /// default shows the preloader, waits one second and reruns OnAppearing so the subclass's
        /// load logic starts over.
        /// </summary>
        protected StackLayout NoInternetLayout(Action callback = null)
        {
            var layout = new NoticeLayoutView(_noInternetText, _noInternetTitle);

            Connectivity.IsConnectionLost = true;
            layout.Children.Add(AppButton.Primary(Locale.Translation.T("Bandyk dar kartą"), async (sender, e) =>
            {
                if (callback != null)
                {
                    callback();
                    return;
                }

                PreloaderPage();
                await ExtendedTask.Delay(1000);
                OnAppearing();
            }, null, FontAttributes.None, "ButtonPrimary", GetType(), "Bandyk dar kartą", 1000));

            return layout;
        }

        /// <summary>
        /// Uses the default retry, so tapping it reruns this page's OnAppearing.
        /// </summary>
        protected void NoInternetPage()
        {
            BackgroundColor = StyleKit.ContentBackgroundColor;

            var layout = NoInternetLayout();
            if (Settings.IsDebugLogEnabled)
            {
                Content = new DebugLogLayoutView(layout, GetType());
                return;
            }

            Content = layout;
        }

        /// <summary>
        /// Reuses the same texts as the no-internet layout, as a blocking alert instead of page
        /// content.
        /// </summary>
        protected async Task DisplayNoInternetAlert()
        {
            await Notify(_noInternetText, _noInternetTitle);
        }

        /// <summary>
        /// The retry action matches NoInternetLayout's default. The report action opens an email
        /// draft with the given text; if composing throws, the text goes to Reports.UserError
        /// instead. The confirmation alert is shown in both cases.
        /// </summary>
        protected void BadResponsePage(Exception exception, string url = null)
        {
            var layout = new BadResponseLayoutView(() =>
            {
                ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                {
                    PreloaderPage();
                    await ExtendedTask.Delay(1000);
                    OnAppearing();
                });
            }, text =>
            {
                ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        await Email.ComposeAsync(new EmailMessage
                        {
                            To = new List<string>
                            {
                                "support@app.example"
                            },
                            Subject = "APP: app.example",
                            Body = text
                        });
                    }
                    catch (Exception)
                    {
                        Reports.UserError(text);
                    }

                    await Notify(Locale.Translation.T("Pranešimas apie klaidą išsiųstas!"),
                        Locale.Translation.T("Pranešti apie klaidą"));
                });
            }, exception, url);

            BackgroundColor = StyleKit.ContentBackgroundColor;
            if (Settings.IsDebugLogEnabled)
            {
                Content = new DebugLogLayoutView(layout, GetType());
                return;
            }

            Content = layout;
        }

        /// <summary>
        /// Marks the page loaded before raising PageLoaded, so handlers already see IsPageLoaded as
        /// true.
        /// </summary>
        protected void OnPageLoaded(string url = null)
        {
            IsPageLoaded = true;
            PageLoaded?.Invoke(url);
        }

        /// <summary>
        /// An error also counts as loaded, so anything waiting on IsPageLoaded stops waiting.
        /// </summary>
        protected void OnPageError()
        {
            IsPageLoaded = true;
            PageError?.Invoke();
        }

        /// <summary>
        /// Called from the base constructor, so an override runs before the subclass constructor
        /// body, though after the subclass field initializers.
        /// </summary>
        protected virtual void BeforeContent()
        {
            PreloaderPage(_palette);
        }

        /// <summary>
        /// Shared tail of both constructors; for the palette constructor, _palette must already be
        /// set before this runs.
        /// </summary>
        private void _Constructor()
        {
            Title = Settings.DefaultTitle;
            ContentPageHelper.UpdateNavigationPage(this, null, null, "icon_transparent.png");
            BeforeContent();
        }

        /// <summary>
        /// Lets outside code rerun the appearing logic. It goes through the same NavigationHelper
        /// check and web-sync resubscription as a real appearance.
        /// </summary>
        public void InvokeOnAppearing()
        {
            OnAppearing();
        }

        /// <summary>
        /// Cancels the shared source, which only affects operations that were given its token.
        /// </summary>
        public void CancelServiceRequests()
        {
            CancellationTokenSource?.Cancel();
        }
    }
}
