/*
 * Shows the signed-in member's albums as a paged list, with a per-album action sheet for adding
 * photos from the picker or camera, renaming, changing privacy or deleting. Both constructors give
 * the base class a request for RouterRequestPath carrying PropertyStorage.Id. The constructor that
 * takes a tabbed parent also affects which footer Append builds. On appearing, a stored last-album
 * id is read, cleared and opened once. Camera uploads and deletes follow the same order: show the
 * preloader, call the model, drop the cached list through DropCache, reload with Update, and flag
 * the account page for reload.
 */
using System;
using System.Threading.Tasks;
using Common.DataModels;
using Common.Extensions;
using Common.Helpers;
using Common.Models;
using Common.Models.DataTemplates;
using Common.Models.Db;
using Common.Models.Locale;
using Common.Models.Route;
using Common.Models.Service;
using Common.Models.Views;
using Xamarin.Forms;

namespace Common.Pages.Gallery
{
    internal class MyPage : BaseAlbumPage
    {
        public const string RouterRequestPath = "gallery/profilealbums";

        /// <summary>
        /// Maximum number of photos per pick, passed to DevicePickPhoto when the choose option is
        /// selected.
        /// </summary>
        private const int PickPhotoLimit = 10;

        private readonly BaseTopTabbedPage _parent;
        private readonly string _actionSheetCamera = Translation.T("Nufotografuoti");
        private readonly string _actionSheetChoose = Translation.T("Pasirinkti nuotrauką");
        private readonly string _actionSheetClose = Translation.T("Uždaryti");
        private readonly string _actionSheetDelete = Translation.T("Ištrinti");
        private readonly string _actionSheetPermissions = Translation.T("Privatumas");
        private readonly string _actionSheetTitle = Translation.T("Keisti pavadinimą");
        private readonly string _gallery = Translation.T("Fotogalerijos");
        /// <summary>
        /// This request has no parameters and is used for the navigation check in OnAppearing and
        /// for AlbumPage in ItemTappedCallback, while the base class gets a separate request that
        /// carries the member id.
        /// </summary>
        private readonly RouteRequest _req = new RouteRequest(RouterRequestPath);

        public MyPage() : base(new RouteRequest(RouterRequestPath,
            new RouteParams().Set("id", PropertyStorage.Id)), "ico_photo_white.png")
        {
            Title = _gallery;
        }

        public MyPage(BaseTopTabbedPage parent, string title = null) : base(
            new RouteRequest(RouterRequestPath, new RouteParams().Set("id", PropertyStorage.Id)), "ico_photo_white.png",
            true)
        {
            _parent = parent;
            // When no title is passed, the translated gallery string is used, with
            // Settings.DefaultTitle as the last fallback.
            Title = title ?? _gallery ?? Settings.DefaultTitle;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // When this check fails, nothing below runs, so neither the page report nor the
            // pending-album redirect happens.
            if (!Helpers.NavigationHelper.ValidatesOnAppearing(Navigation, this, _req)) return;

            Reports.Page(GetType(), TitleReports = "Galerija - profilio albumai");

            ExtendedMainThread.BeginInvokeOnMainThread(async () =>
            {
                // The pending id and name are removed before navigating so the redirect fires only
                // once. An id that does not parse as an int is still removed and nothing is
                // opened.
                var id = PropertyStorage.LastAlbumId;
                if (string.IsNullOrEmpty(id)) return;

                var name = PropertyStorage.LastAlbumName;
                PropertyStorage.RemoveLastAlbumId();
                PropertyStorage.RemoveLastAlbumName();

                if (int.TryParse(id, out var albumId))
                    await Navigation.PushAsync(new AlbumPage(albumId, true, true, name, true));
            });
        }

        protected virtual bool IsAdsEnabled(AdBannerSizeType type) => false;

        protected override Task<bool> Updatable() => Task.FromResult(true);

        protected override DataTemplate DataTemplate(Xamarin.Forms.CollectionView view)
        {
            // Each cell gets _ActionSheetAlert as its callback, and that callback is what opens
            // the per-album edit menu.
            return new
                DataTemplate(() => new AlbumListItemActionSheetDataTemplateViewModel(App.ScreenSize,
                    ScreenCellSize(), CellIcon(), IsMe(), HideTitle(), Parent.AsNavigationPage()?.LikesCache,
                    async obj => await _ActionSheetAlert(obj)));
        }

        protected override async Task ItemTappedCallback(AlbumListItem item, IGenericPaginator<AlbumListItem> list)
        {
            if (!CanExecuteItemTapped) return;
            // The tap time is stamped before the null check, so a null item still records a tap.
            ItemTappedExecutedAt = DateTime.Now.Ticks;

            Reports.Assert(item != null, typeof(MyPage), "ItemTappedCallback", "item == null");
            if (item == null) return;

            await Navigation.PushAsync(new AlbumPage(item, _req, list, true, true));
        }

        protected override View Append()
        {
            // On iOS, when the page is hosted in a tabbed parent, the base footer replaces the
            // create-album button.
            if (_parent is not null && Device.RuntimePlatform == "iOS") return base.Append();

            var buttonCreate = AppButton.Primary(Translation.T("Kurti albumą"), async (sender, args) =>
            {
                await Navigation.PushAsync(new CreateAlbumPage());
                // The reload flag for MyPage is set only after PushAsync for the create page has
                // completed.
                PropertyStorage.SetShouldReloadPage(typeof(MyPage));
            }, null, FontAttributes.None, "ButtonPrimary", GetType(), "Kurti albumą", 1000);

            // On UWP only the create button is shown. Elsewhere a Facebook import button follows
            // it when the current member has import enabled, and an empty StackLayout fills that
            // slot otherwise.
            if (Device.RuntimePlatform == "UWP")
                return new StackLayout
                {
                    Padding = new Thickness(10, 15),
                    Orientation = StackOrientation.Horizontal,
                    Children =
                    {
                        buttonCreate
                    }
                };

            return new StackLayout
            {
                Padding = new Thickness(10, 15),
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    buttonCreate,
                    CurrentMember != null && CurrentMember.IsImportFacebookPhotosEnabled
                        ? _FacebookUploadButton()
                        : new StackLayout()
                }
            };
        }

        protected override async Task DropCache(long? id = null)
        {
            // With the DB cache disabled, nothing is dropped. When an id is given, that album's
            // entry is dropped first, then the whole GalleryProfileAlbum entry.
            if (!Settings.IsDbCacheEnabled) return;
            if (id != null)
                await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.GalleryProfileAlbum, id);
            await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.GalleryProfileAlbum);
        }

        private async Task _ActionSheetAlert(AlbumListItem item)
        {
            Reports.Assert(item != null, typeof(MyPage), "_ActionSheetAlert", "item == null");
            if (item == null) return;

            var actions = new[]
                { _actionSheetChoose, _actionSheetCamera, _actionSheetTitle, _actionSheetPermissions, _actionSheetDelete };
            var actionsDelete = new[] { _actionSheetDelete };

            // An album with AlbumType 0 gets all five actions, and any other type gets only
            // delete. Cancelling returns the close label, which matches no branch below.
            var actionSheet = await DisplayActionSheet(
                Translation.T("Fotoalbumo koregavimas"),
                _actionSheetClose,
                null,
                (item.AlbumType == 0 ? actions : actionsDelete));

            if (actionSheet == _actionSheetChoose)
            {
                // No cache drop or Update follows here, unlike the camera and delete branches.
                await DevicePickPhoto(item.Id, PickPhotoLimit, false, _actionSheetChoose);
                return;
            }

            if (actionSheet == _actionSheetCamera)
            {
                Reports.Click(GetType(), "Nufotografuoti");
                // Capture and upload are queued through ExtendedMainThread with their own
                // try/catch. Any exception is reported, the member is told to try another photo,
                // and the list is refreshed.
                ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        var stream = await DeviceTakePhotoStream();
                        // When no stream is returned, the method exits before the preloader is
                        // shown, so nothing is reloaded.
                        if (stream == null) return;

                        PreloaderPage();

                        var up = await UploadModel.AlbumUpload(item.Id, stream);
                        // A null result skips the cache drop; the list is still refreshed.
                        if (up == null)
                        {
                            await Update(true, true);
                            return;
                        }

                        // On a non-null upload result the album's cache is dropped before the list
                        // reloads and the account page is flagged.
                        await DropCache(item.Id);
                        await Update(true, true);
                        Messaging.SetAccountPageReload();
                    }
                    catch (Exception e)
                    {
                        Reports.Exception(e);
                        await Notify(Translation.T("Nuotraukos įkelti nepavyko, pabandykite pasirinkti kitą nuotrauką."),
                            _actionSheetCamera);
                        await Update(true, true);
                    }
                });
            }
            else if (actionSheet == _actionSheetTitle)
            {
                var page = new ChangeTitlePage(item.Id);
                Reports.Click(GetType(), page.TitleReports);
                await Navigation.PushAsync(page);
            }
            else if (actionSheet == _actionSheetPermissions)
            {
                var page = new ChangePermissionPage(item.Id);
                Reports.Click(GetType(), page.TitleReports);
                // The account reload flag is set before the permission page opens, whether or not
                // anything is changed there.
                Messaging.SetAccountPageReload();
                await Navigation.PushAsync(page);
            }
            else if (actionSheet == _actionSheetDelete)
            {
                var isConfirmed =
                    await Confirm(Translation.T("Ar tikrai nori trinti šį albumą?"), Translation.T(item.Title));
                // Declining changes nothing. On confirm, DeleteAlbum is awaited before the flags,
                // cache drop and reload. The reload uses Update(false, true), unlike Update(true,
                // true) in the camera branch.
                if (isConfirmed)
                {
                    PreloaderPage();
                    await GalleryModel.DeleteAlbum(item.Id);
                    Reports.Click(GetType(), "Ištrinti");
                    PropertyStorage.SetShouldReloadPage(typeof(MyPage));
                    Messaging.SetAccountPageReload();
                    await DropCache(item.Id);
                    await Update(false, true);
                }
            }
        }

        private View _FacebookUploadButton()
        {
            var title = string.Format(Translation.T("Įkelti iš {0}"), "Facebook");

            // The click first obtains a token through FacebookTokenAsync, then opens a WebPage at
            // the authorized facebook/token route with that token as a parameter.
            return AppButton.Facebook(title, async (sender, args) => await FacebookTokenAsync(async token =>
            {
                await Navigation.PushAsync(new WebPage(
                    Router.Authorized(Auth.Ident, Router.Url(new RouteRequest("facebook/token",
                        new RouteParams().Set("token", token)))), title));
            }), null, null, GetType(), "Įkelti iš Facebook");
        }
    }
}
