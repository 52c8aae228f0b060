/*
 * Shows the photos of one gallery album, loaded by the base page through a "gallery/album" route
 * request keyed by album id with a short-lived cache entry. The base page calls the overrides
 * here: MemberCallback sets the title and owner once member data arrives, Append builds the
 * add-photo button and owner notices, HorizontalScrollView lets the user switch between sibling
 * albums, and DataTemplate wires the comment and edit actions for each photo. After an upload,
 * deletion, cover change or payment, the page drops cached album and profile entries, flags other
 * pages for reload and refreshes itself.
 */
using Xamarin.Forms;
using System;
using System.Linq;
using Common.DataModels;
using Common.Extensions;
using Common.Models;
using Common.Models.Locale;
using Common.Models.Route;
using Common.Models.DataTemplates;
using Common.Models.Views;
using Common.Models.Gallery;
using System.Threading.Tasks;
using Common.Helpers;
using Common.Pages.Account;
using Common.Pages.Members;
using Common.Models.Service;
using Common.Models.Db;


#nullable enable

namespace Common.Pages.Gallery
{
    /// <summary>
    /// Holds mutable state that later steps depend on: _item is replaced when another album is
    /// tapped in the strip, _list is replaced by the strip callback, and _actions can be switched
    /// on by MemberCallback.
    /// </summary>
    internal class AlbumPage : BaseAlbumPage
    {

        /// <summary>
        /// Passed to DevicePickPhoto as its limit, so one pick from the device gallery is capped at
        /// this many photos.
        /// </summary>
        private const int PickPhotoLimit = 10;

        /// <summary>
        /// Controls whether Append builds the add-photo button and notices; starts from the
        /// constructor argument and becomes true in MemberCallback when the album owner is the
        /// logged-in user.
        /// </summary>
        private bool _actions;

        /// <summary>
        /// Request for the sibling-album strip; only the item constructor sets it, so a page built
        /// from a bare id shows the base strip instead.
        /// </summary>
        private readonly RouteRequest? _listRequest;

        /// <summary>
        /// When set, MemberCallback writes the title to this tabbed parent and returns before any
        /// toolbar or ownership handling.
        /// </summary>
        private readonly TabbedPage? _parent;

        /// <summary>
        /// Forwarded as the justCreated flag on uploads; uploads also treat an empty, loaded
        /// sibling list as just created.
        /// </summary>
        private readonly bool _justCreated;

        private AlbumListItem? _item;

        /// <summary>
        /// Owner id taken from member data; the profile button prefers it over the album's own
        /// UserId.
        /// </summary>
        private long? _ownerId;

        private IGenericPaginator<AlbumListItem>? _list;

        /// <summary>
        /// Action sheet labels are kept as fields because the chosen option comes back as a string
        /// and is matched against these exact values.
        /// </summary>
        private readonly string _actionSheetCamera = Translation.T("Nufotografuoti");

        private readonly string _actionSheetChoose = Translation.T("Pasirinkti nuotrauką");

        private readonly string _actionSheetClose = Translation.T("Uždaryti");

        private readonly string _actionSheetCover = Translation.T("Rodyti albumo viršelyje");

        private readonly string _actionSheetDelete = Translation.T("Ištrinti");

        private readonly string _actionSheetProfile = Translation.T("Padaryti profilio nuotrauka");

        /// <summary>
        /// Opens an album from a list item; the route request and its cache entry are both keyed by
        /// item.Id under the album cache key, the same key DropCache clears.
        /// </summary>
        public AlbumPage(
            AlbumListItem item,
            RouteRequest? listRequest = null,
            IGenericPaginator<AlbumListItem>? list = null,
            bool actions = false,
            bool isMe = false,
            TabbedPage? parent = null
        ) : base(
            req: new RouteRequest(
                path: "gallery/album",
                param: new RouteParams().Set("id", item.Id),
                cache: new RouteRequestCache(RouterRequestCacheKey.GalleryProfileAlbum, RouteRequestCache.ShortCacheValidity, id: item.Id)
            ),
            cellIcon: "ico_vote_white.png",
            isMe: isMe
        )
        {
            _item = item;
            _listRequest = listRequest;
            _list = list;
            _actions = actions;
            _parent = parent;
            // Pages opened from an existing list item are never treated as newly created albums.
            _justCreated = false;
            Title = item.Title;
            Reports.Page(GetType(), TitleReports = "Galerija - albumas");
        }

        /// <summary>
        /// Opens an album by id alone; no sibling list or list request is stored, so the strip
        /// falls back to the base view.
        /// </summary>
        public AlbumPage(
            long id,
            bool actions = false,
            bool isMe = false,
            string? title = null,
            bool justCreated = false
        ) : base(
            req: new RouteRequest(
                path: "gallery/album",
                param: new RouteParams().Set("id", id),
                cache: new RouteRequestCache(RouterRequestCacheKey.GalleryProfileAlbum, RouteRequestCache.ShortCacheValidity, id: id)
            ),
            cellIcon: "ico_vote_white.png",
            isMe: isMe
        )
        {
            _item = new AlbumListItem
            {
                Id = id,
                Title = Translation.T(title)
            };
            _actions = actions;
            _justCreated = justCreated;
            Title = title;
            Reports.Page(GetType(), TitleReports = "Galerija - albumas");
        }

        /// <summary>
        /// Does nothing when the database cache is off. With an id, it drops the album and profile
        /// entries for that id only; without one, it drops every entry under both keys. A single
        /// call therefore clears both kinds of entry for whatever id is passed, whether that id is
        /// an album id or a user id.
        /// </summary>
        protected override async Task DropCache(long? id = null)
        {
            if (!Settings.IsDbCacheEnabled) return;
            if (id != null)
            {
                await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.GalleryProfileAlbum, id);
                await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.GalleryProfile, id);
                return;
            }
            await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.GalleryProfileAlbum);
            await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.GalleryProfile);
        }

        /// <summary>
        /// Picks the empty-state notice from the paginator's permission status; the denied and
        /// pending notices also carry a profile button, and any other status, including a null
        /// paginator, shows the plain no-photos notice.
        /// </summary>
        protected override View EmptyView()
        {
            switch (Paginator?.PermissionStatus)
            {
                case AlbumPermissionStatus.Denied:
                    return NoticeImageView(PropertyStorage.IsDarkModeEnabled ? "ico_delete_large.png" : "ico_delete_large_white.png", Translation.T("Prašymas peržiūrėti albumą buvo atmestas."), null, null, _Profile());
                case AlbumPermissionStatus.Pending:
                    return NoticeImageView(PropertyStorage.IsDarkModeEnabled ? "ico_like_large.png" : "ico_like_large_white.png", Translation.T("Prašymas peržiūrėti albumą išsiųstas. Lauk atsakymo!"), null, null, _Profile());
                default:
                    return NoticeImageView(PropertyStorage.IsDarkModeEnabled ? "ico_unknown_large.png" : "ico_unknown_large_white.png", Translation.T("Nuotraukų nėra"));
            }
        }

        /// <summary>
        /// Runs when member data for the album owner arrives; a null item is ignored. The title
        /// uses the album title when it is non-empty, otherwise the member title, falling back to
        /// the default title.
        /// </summary>
        protected override void MemberCallback(MemberListItem? item)
        {
            if (item == null) return;
            _ownerId = item.Id;
            // Inside a tabbed parent only the parent title changes; the owner check below does not
            // run.
            if (_parent != null)
            {
                _parent.Title = item.Title ?? Settings.DefaultTitle;
                return;
            }
            Title = Translation.T(_item != null && !string.IsNullOrEmpty(_item.Title) ? _item.Title : item.Title) ?? Settings.DefaultTitle;
            // Auth.Id must parse as a long here. For another member's album the toolbar is
            // replaced with a single profile button; for the user's own album the page switches
            // into owner mode instead.
            if (item.Id != long.Parse(Auth.Id))
            {
                ToolbarItems.Clear();
                ToolbarItems.Add(new ToolbarItem(Translation.T("Nario profilis"), PropertyStorage.IsDarkModeEnabled ? "ico_people_toolbar_white.png" : "ico_people_toolbar.png", async () =>
                {
                    Reports.Click(GetType(), "Nario profilis");
                    await Navigation.PushAsync(new Members.ProfilePage(item));
                }));
                return;
            }
            _actions = true;
            IsMe(true);
        }

        /// <summary>
        /// The debounce timestamp is recorded before the null checks, so even a tap that is dropped
        /// starts a new debounce window. The paginator list only serves as a non-empty guard; the
        /// carousel receives a fresh photo list fetched for the photo's album and opens at the
        /// photo whose Id matches the tapped one. Any missing piece ends the tap silently.
        /// </summary>
        protected override async Task ItemTappedCallback(AlbumListItem? data, IGenericPaginator<AlbumListItem>? list)
        {
            if (!CanExecuteItemTapped) return;
            ItemTappedExecutedAt = DateTime.Now.Ticks;
            if (data == null) return;
            if (data.AlbumId == null) return;
            if (list == null) return;
            if (list.List == null) return;
            if (!list.List.Any()) return;
            var response = await GalleryModel.GetAlbumPhotos(data.AlbumId.Value);
            if (response?.Data?.List == null) return;
            if (!response.Data.List.Any()) return;
            var item = response.Data.List.FirstOrDefault(x => x.Id == data.Id);
            if (item == null) return;
            await Navigation.PushAsync(new PhotoCarouselPage(item, response.Data.List, Parent?.AsNavigationPage()?.LikesCache));
        }

        /// <summary>
        /// After a successful payment the tap is handled exactly like a normal tap.
        /// </summary>
        protected override async Task ItemTappedAfterPayCallback(AlbumListItem? data, IGenericPaginator<AlbumListItem>? list)
        {
            await ItemTappedCallback(data, list);
        }

        /// <summary>
        /// Without owner actions the page gets an empty layout. Otherwise the button opens a sheet
        /// offering a device pick or a camera shot.
        /// </summary>
        protected override View Append()
        {
            var layout = new StackLayout();
            if (_actions == false)
            {
                return layout;
            }
            var button = AppButton.Primary(
                Translation.T("Pridėti nuotrauką"),
                new EventHandler(async (sender, args) =>
                {
                    var choice = await DisplayActionSheet(Title, _actionSheetClose, null, _actionSheetChoose, _actionSheetCamera);
                    if (choice == _actionSheetChoose)
                    {
                        // Example: a page opened by id with justCreated false has no _list, so
                        // this is false; a page whose loaded sibling list is empty gets true.
                        var justCreated = _justCreated || (_list?.List != null && !_list.List.Any());
                        await DevicePickPhoto(_item!.Id, PickPhotoLimit, justCreated, _actionSheetChoose);
                    }
                    else if (choice == _actionSheetCamera)
                    {
                        Reports.Click(GetType(), "Nufotografuoti");
                        // The camera flow runs on the main thread; a null stream, resize result or
                        // upload result ends it without reloading. On success the whole album and
                        // profile cache is dropped (no id is given) before a forced reload.
                        ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                        {
                            try
                            {
                                var stream = await DeviceTakePhotoStream();
                                if (stream == null) return;
                                PreloaderPage();
                                var justCreated = _justCreated || (_list?.List != null && !_list.List.Any());
                                var data = await ImageUtils.Resize(stream);
                                if (data == null) return;
                                var upload = await UploadModel.AlbumUpload(_item!.Id, data, justCreated);
                                if (upload == null) return;
                                PropertyStorage.SetShouldReloadPage(typeof(MyPage));
                                Messaging.SetAccountPageReload();
                                await DropCache();
                                await Update(force: true);
                            }
                            catch (Exception exception)
                            {
                                Reports.Exception(exception);
                                await Notify(Translation.T("Nuotraukos įkelti nepavyko, pabandykite pasirinkti kitą nuotrauką."), _actionSheetCamera);
                            }
                        });
                    }
                }),
                null,
                FontAttributes.None,
                "ButtonPrimary",
                GetType(),
                "Pridėti nuotrauką",
                1000
            );
            // Owner notices depend on both AlbumType and the permission Type, so more than one can
            // appear; a Porno album that needs to be paid for shows two. The NeedPermission notice
            // is left out for Porno albums, whose own notice already covers that case.
            if (IsMe() && _item!.AlbumType == AlbumType.Porno)
            {
                layout.Children.Add(new AlertView(Translation.T("Čia patenka tos nuotraukos, kuriose gali būti pavaizduotas netinkamas turinys, todėl jos negali būti rodomos viešai. Nuotraukas vis tiek galės peržiūrėti tie nariai, kuriems suteiksi leidimą."), null, null, null, null, null, null, new Thickness(4d), false));
            }
            if (IsMe() && _item!.Type == AlbumPermissionType.NeedToPay)
            {
                layout.Children.Add(new AlertView(Translation.T("Nuotraukos nerodomos viešai. Šias nuotraukas kiti nariai galės pamatyti, tik sumokėję tavo nurodytą kreditų kiekį, kreditai pasieks tavo sąskaitą po peržiūros."), null, null, null, null, null, null, new Thickness(4d), false));
            }
            if (IsMe() && _item!.Type == AlbumPermissionType.OnlyMe)
            {
                layout.Children.Add(new AlertView(Translation.T("Nuotraukos nerodomos viešai. Nuotraukas gali peržiūrėti tik tu."), null, null, null, null, null, null, new Thickness(4d), false));
            }
            if (IsMe() && _item!.Type == AlbumPermissionType.FriendsOnly)
            {
                layout.Children.Add(new AlertView(Translation.T("Nuotraukos nerodomos viešai. Nuotraukas gali peržiūrėti tik tavo draugai."), null, null, null, null, null, null, new Thickness(4d), false));
            }
            if (IsMe() && _item!.Type == AlbumPermissionType.NeedPermission && _item.AlbumType != AlbumType.Porno)
            {
                layout.Children.Add(new AlertView(Translation.T("Nuotraukos nerodomos viešai. Nuotraukas galės peržiūrėti tie nariai, kuriems suteiksi leidimą."), null, null, null, null, null, null, new Thickness(4d), false));
            }
            // The button sits in a padded wrapper below any notices.
            layout.Children.Add(new StackLayout
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                Padding = new Thickness(10d, 15d),
                Children = { button }
            });
            return layout;
        }

        /// <summary>
        /// The sibling strip is used only when a list and its request exist and the album is not
        /// known to belong to the logged-in user: _item is null, Auth.Id is not numeric, or UserId
        /// differs. Otherwise the base strip is returned.
        /// </summary>
        protected override StackLayout HorizontalScrollView()
        {
            if (_listRequest != null && _list != null && (_item == null || long.TryParse(Auth.Id, out var myId) == false || _item.UserId != myId))
            {
                return new HorizontalScrollView(
                    req: _listRequest,
                    data: _list,
                    callbackAction: callback =>
                    {
                        // Keeps the latest paginator so later taps search the refreshed list.
                        _list = callback;
                    },
                    tapAction: async (sender, id) =>
                    {
                        PreloaderPage();

                        if (_list?.List == null || !_list.List.Any())
                        {
                            return;
                        }

                        // The tapped album becomes the page's current album before its access type
                        // is checked.
                        _item = _list.List.SingleOrDefault(x => x.Id == id);

                        if (_item == null) return;

                        // Albums that are allowed, or restricted albums viewed by their owner, are
                        // loaded in place by re-pointing the route request at the tapped id.
                        // Because the owner case is checked first, the NeedPermission and
                        // NeedToPay branches below only apply to other members.
                        if (_item.Type == AlbumPermissionType.Allowed || (
                            IsMe() && (
                                _item.Type == AlbumPermissionType.OnlyMe ||
                                _item.Type == AlbumPermissionType.NeedPermission ||
                                _item.Type == AlbumPermissionType.NeedToPay
                            )
                        ))
                        {
                            UpdateRouteRequestParams(new RouteParams().Set("id", id));
                            await Update(force: true);
                        }
                        else if (_item.Type == AlbumPermissionType.NeedPermission)
                        {
                            await Navigation.PushAsync(new SendRequestPage(_item));
                        }
                        else if (_item.Type == AlbumPermissionType.NeedToPay)
                        {
                            // Only an explicit true result continues; false or null leaves the
                            // page as it is.
                            var paid = await PaidAlbum.Pay(this, _item);

                            if (paid == true)
                            {

                                // Every page that may show this album or its access state is
                                // flagged for reload.
                                PropertyStorage.SetShouldReloadPage(typeof(ProfilePage));
                                PropertyStorage.SetShouldReloadPage(typeof(ProfileAlbumsPage));
                                PropertyStorage.SetShouldReloadPage(typeof(AlbumPage));
                                PropertyStorage.SetShouldReloadPage(typeof(MyPage));

                                // Both calls drop album and profile entries: one keyed by the
                                // album id, one by the owner's user id.
                                await DropCache(_item.Id);

                                await DropCache(_item.UserId);

                                // After the refresh the paid album is passed to the tap handler,
                                // so the photo view opens without a second tap.
                                await Update(force: false);

                                await ItemTappedAfterPayCallback(_item, _list);
                            }
                        }
                        else if (_item.Type == AlbumPermissionType.RequestSent)
                        {
                            await Notify(Translation.T("Prašymas peržiūrėti albumą jau išsiųstas"), Title);
                        }
                        else if (_item.Type == AlbumPermissionType.RequestDenied)
                        {
                            await Notify(Translation.T("Tu jau prašei leidimo peržiūrėti šį albumą. Pakartotinį prašymą galėsi išsiųsti po 24 val."), Title);
                        }
                    },
                    tapActionCenter: async () =>
                    {
                        // The centre button of the strip simply leaves this page.
                        await Navigation.PopAsync(animated: true);
                    },
                    selected: _item?.Id
                );
            }

            return base.HorizontalScrollView();
        }

        /// <summary>
        /// Each cell receives the screen and cell sizes, icon, ownership flag and likes cache, plus
        /// two callbacks: one opens comments for the photo, the other opens the edit menu.
        /// </summary>
        protected override DataTemplate? DataTemplate(CollectionView view)
        {
            return new DataTemplate(() => new AlbumListItemPhotoDataTemplateViewModel(
                App.ScreenSize,
                this.ScreenCellSize(),
                CellIcon(),
                IsMe(),
                HideTitle(),
                Parent?.AsNavigationPage()?.LikesCache,
                async (obj) =>
                {
                    await Navigation.PushAsync(new CommentsPage(obj.Id, Translation.T("Komentarai")));
                },
                async (obj) =>
                    {
                        // The edit menu offers three actions; closing the sheet returns a value
                        // that matches none of them, so nothing happens.
                        var action = await DisplayActionSheet(Translation.T("Nuotraukos koregavimas"), _actionSheetClose, null, _actionSheetProfile, _actionSheetCover, _actionSheetDelete);
                        if (action == _actionSheetProfile)
                        {
                            Reports.Click(GetType(), "Padaryti profilio nuotrauka");
                            // The photo's gallery media is uploaded as the profile picture, and
                            // when that finishes the app opens the main page on the main thread.
                            await UploadProfilePicture(Media.Gallery(obj.Photo,
                                null,
                                null,
                                "profile"
                            ), () =>
                            {
                                ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                                {
                                    await Navigation.PushAsync(new MainPage());
                                });
                            });
                        }
                        else if (action == _actionSheetCover)
                        {
                            Reports.Click(GetType(), "Rodyti albumo viršelyje");
                            PreloaderPage();
                            // The result of the cover call is shown to the user as it is, then the
                            // page refreshes without forcing.
                            var set = await GalleryModel.SetAlbumCover(obj.Id, _item!.Id);
                            await Notify(set, Title);
                            await Update(force: false);
                        }
                        else if (action == _actionSheetDelete)
                        {
                            // Deletion is blocked while offline before the preloader is shown. A
                            // null delete result leaves the caches untouched and shows the page again.
                            if (Connectivity.IsConnected == false)
                            {
                                await DisplayNoInternetAlert();
                                return;
                            }
                            PreloaderPage();
                            // _item.Id is the album id the photo is removed from.
                            var delete = await GalleryModel.Delete(obj.Id, _item!.Id);
                            if (delete == null)
                            {
                                await Update(force: false);
                                return;
                            }
                            // The click is reported and other pages are flagged only after a
                            // non-null delete result; only this album's cache entries are dropped.
                            Reports.Click(GetType(), "Ištrinti");
                            PropertyStorage.SetShouldReloadPage(typeof(MyPage));
                            Messaging.SetAccountPageReload();
                            await DropCache(_item.Id);
                            await Update(force: false);
                        }
                    }
            ));
        }

        /// <summary>
        /// Builds the profile button used by the denied and pending empty views; the target id is
        /// the owner id from member data, then the album's UserId, then 0.
        /// </summary>
        private StackLayout _Profile()
        {
            return new StackLayout
            {
                Children = { new StackLayout
                {
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    Padding = new Thickness(10d, 15d),
                    Children = { AppButton.Primary(
                        Translation.T("Peržiūrėti profilį"),
                        async (sender, args) =>
                        {
                            await Navigation.PushAsync(new Members.ProfilePage(_ownerId ?? _item?.UserId ?? 0));
                        },
                        null,
                        FontAttributes.None,
                        "ButtonPrimary",
                        GetType(),
                        "Peržiūrėti profilį",
                        1000
                    ) }
                } }
            };
        }
    }
}
