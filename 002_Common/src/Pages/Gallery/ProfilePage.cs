/*
 * Shows a member's gallery from the "gallery/profile" route and routes each album tap according to
 * its permission type. Two constructors take either a MemberItem or a bare id and build the same
 * cached request. When the paginator reports more than three public albums, Prepend adds a button
 * that opens the full ProfileAlbumsPage, and the empty view reuses it. A successful payment sets
 * reload flags and drops the GalleryProfileAlbum and GalleryProfile cache entries. The album then
 * opens through _OpenAlbumPage.
 */
using Common.Models;
using Common.Models.Db;
using Common.Models.Route;
using Common.Models.Service;
using Common.Models.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.DataModels;
using Common.Extensions;
using Common.Helpers;
using Common.Models.Locale;
using Common.Models.Gallery;
using Common.Pages.Members;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Common.Pages.Gallery
{
    class ProfilePage : BaseAlbumPage
    {
        /// <summary>
        /// Member id used for the albums button and for the route.
        /// </summary>
        private readonly long _id;
        private readonly HorizontalScrollView _navigation;

        /// <summary>
        /// item.Id is read in the base call, so a null item throws before the body runs.
        /// </summary>
        public ProfilePage(MemberItem item, HorizontalScrollView navigation = default, string title = default)
            : base(new RouteRequest("gallery/profile",
                    new RouteParams().Set("id", item.Id),
                    new RouteRequestCache(RouterRequestCacheKey.GalleryProfile, RouteRequestCache.CacheValidity, item.Id)),
                "ico_photo_white.png", false, true, false)
        {
            this._id = item.Id;
            this._navigation = navigation;
            Reports.Page(this.GetType(), this.TitleReports = "Galerija - profilio albumai");
            // A title from the caller wins; otherwise the translated default is used.
            this.Title = title ?? Translation.T("Fotogalerijos");
            
        }

        public ProfilePage(long id, HorizontalScrollView navigation = default, string title = default)
            : base(new RouteRequest("gallery/profile",
                    new RouteParams().Set("id", id),
                    new RouteRequestCache(RouterRequestCacheKey.GalleryProfile, RouteRequestCache.CacheValidity, id)),
                "ico_photo_white.png", false, true, false)
        {
            this._id = id;
            this._navigation = navigation;
            Reports.Page(this.GetType(), this.TitleReports = "Galerija - profilio albumai");
            this.Title = title ?? Translation.T("Fotogalerijos");
        }

        protected override StackLayout HorizontalScrollView()
        {
            // A strip passed to the constructor replaces the base navigation.
            if (_navigation != default)
                return _navigation;

            return base.HorizontalScrollView();
        }

        /// <summary>
        /// The empty view passes Prepend(), so the albums button still shows when this list is
        /// empty but the public album count is above three.
        /// </summary>
        protected override View EmptyView()
            => NoticeImageView(PropertyStorage.IsDarkModeEnabled ? "ico_unknown_large.png" : "ico_unknown_large_white.png",
                Translation.T("Nuotraukų nėra."), prepend: Prepend());

        /// <summary>
        /// Left empty, so member data changes neither the title nor the toolbar here, unlike
        /// ProfileAlbumsPage.
        /// </summary>
        protected override void MemberCallback(MemberListItem item)
        {
        }

        protected override View Prepend()
        {
            // The button needs a paginator with PublicAlbumCount above 3: a count of 3 gives an
            // empty layout, a count of 4 gives the button.
            if (Paginator == default(GenericPaginator<AlbumListItem>) || Paginator.PublicAlbumCount <= 3)
                return new StackLayout();

            return new StackLayout
            {
                Padding = new Thickness(10, 15),
                Children =
                {
                    AppButton.Primary(Translation.T("Nario albumai"),
                        async (sender, args) =>
                        {
                            // No navigation strip is passed, so ProfileAlbumsPage falls back to
                            // the base one.
                            await Navigation.PushAsync(new ProfileAlbumsPage(this._id));
                        },
                        null,
                        FontAttributes.None,
                        "ButtonPrimary",
                        this.GetType(),
                        "Nario albumai",
                        1000
                    )    
                }
            };
        }

        

        protected override async Task ItemTappedCallback(AlbumListItem data, IGenericPaginator<AlbumListItem> list)
        {
            // Three guards (null item, null paginator, null or empty list) each make the tap do
            // nothing; this page does not check CanExecuteItemTapped.
            if (data == default(AlbumListItem)) 
                return;

            if (list == default(IGenericPaginator<AlbumListItem>))
                return;
            
            if (list.List == default(List<AlbumListItem>) || !list.List.Any())
                return;
            
            //open new page by type
            if (data.Type == AlbumPermissionType.NeedPermission)
            {
                // No reload flags or cache drop follow the request page here, unlike
                // ProfileAlbumsPage.
                await this.Navigation.PushAsync(new SendRequestPage(data));
            }
            
            else if (data.Type == AlbumPermissionType.RequestSent)
                await this.Notify(Translation.T("Prašymas peržiūrėti albumą jau išsiųstas"), data.Title);
            
            else if (data.Type == AlbumPermissionType.RequestDenied)
                await this.Notify(Translation.T("Tu jau prašei leidimo peržiūrėti šį albumą. Pakartotinį prašymą galėsi išsiųsti po 24 val."), data.Title);
            
            else if (data.Type == AlbumPermissionType.NeedToPay)
            {
                if (await PaidAlbum.Pay(this, data))
                {
                    // Four page types are flagged, then the album id and owner id entries are
                    // dropped and the list reloads before the album opens.
                    PropertyStorage.SetShouldReloadPage(typeof(ProfilePage));
                    PropertyStorage.SetShouldReloadPage(typeof(ProfileAlbumsPage));
                    PropertyStorage.SetShouldReloadPage(typeof(AlbumPage));
                    PropertyStorage.SetShouldReloadPage(typeof(MyPage));

                    await DropCache(data.Id);
                    await DropCache(data.UserId);
                    await Update();
                    
                    await ItemTappedAfterPayCallback(data, list);
                }
            }

            else if (data.Type == AlbumPermissionType.Allowed
                     || data.Type == AlbumPermissionType.FriendsOnly
                     || data.Type == AlbumPermissionType.OnlyMe)
                await _OpenAlbumPage(data);

            else
            {
                // Any remaining type is shown as photos: ToList converts the item, and a null
                // result stops the tap.
                var photos = this.ToList(data);
                if (photos == default)
                    return;
                // The null-conditional chain passes a null likes cache when there is no parent or
                // no navigation page.
                var page = new PhotoCarouselPage(data, photos, this.Parent?.AsNavigationPage()?.LikesCache);
                await this.Navigation.PushAsync(page);
            }
        }

        protected override async Task ItemTappedAfterPayCallback(AlbumListItem data, IGenericPaginator<AlbumListItem> list)
        {
            // Flags this page's own type for reload before opening the album.
            PropertyStorage.SetShouldReloadPage(this.GetType());
            await _OpenAlbumPage(data);
       }

        /// <summary>
        /// Does nothing while the DB cache is off.
        /// </summary>
        protected override async Task DropCache(long? id = default)
        {
            if (!Settings.IsDbCacheEnabled)
                return;
            
            // With an id, only that id's entries under both keys are dropped; without one, every
            // entry under both keys is. For example, a paid album drops by data.Id and then by
            // data.UserId.
            if (id.HasValue)
            {
                await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.GalleryProfileAlbum, id);
                await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.GalleryProfile, id);
                return;
            }
            
            await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.GalleryProfileAlbum);
            await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.GalleryProfile);
        }

        private async Task _OpenAlbumPage(AlbumListItem item)
        {
            Reports.Assert(item != default(AlbumListItem), typeof(ProfilePage), "_OpenAlbumPage", "item == null");
            
            if (item == default(AlbumListItem))
                return;
            
            // IsMe() fills two AlbumPage arguments, and the title is the album's own.
            await Navigation.PushAsync(new AlbumPage(item.Id, this.IsMe(), this.IsMe(), item.Title));
        }
    }
}
