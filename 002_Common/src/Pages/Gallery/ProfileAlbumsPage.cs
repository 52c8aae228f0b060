/*
 * Lists one member's albums from the "gallery/profilealbums" route and decides what a tap does
 * based on the album's permission type. The constructor builds a request keyed by the member id,
 * and the base album page loads and paginates the list and calls the overrides here. An allowed
 * album, or one just paid for, opens in an AlbumPage through ItemTappedAfterPayCallback. Before
 * that, a permission request or a payment marks related pages for reload, drops cached data and
 * refreshes this list. A navigation strip passed in by the caller replaces the base one.
 */
using Common.Models;
using Common.Models.Route;
using Common.Models.Service;
using Common.Models.Views;
using System;
using System.Threading.Tasks;
using Common.DataModels;
using Common.Extensions;
using Common.Helpers;
using Common.Models.Locale;
using Common.Models.Gallery;
using Common.Pages.Members;
using Xamarin.Forms;

namespace Common.Pages.Gallery
{
    class ProfileAlbumsPage : BaseAlbumPage
    {
        /// <summary>
        /// Member id the list belongs to; it is reused to rebuild the route when an album is
        /// opened.
        /// </summary>
        readonly long _id;
        /// <summary>
        /// Optional strip from the caller; when left default the base class supplies its own.
        /// </summary>
        readonly HorizontalScrollView _navigation;

        /// <summary>
        /// The cache entry uses the GalleryProfile key with the member id and the short validity,
        /// while ProfilePage uses the same key with CacheValidity.
        /// </summary>
        public ProfileAlbumsPage(long id, HorizontalScrollView navigation = default)
            : base(new RouteRequest("gallery/profilealbums",
                new RouteParams().Set("id", id),
                new RouteRequestCache(RouterRequestCacheKey.GalleryProfile, RouteRequestCache.ShortCacheValidity, id)),
                "ico_photo_white.png", false, false, false)
        {
            this._id = id;
            this._navigation = navigation;
            // TitleReports is assigned inside the call, so the reported name and the stored name
            // are the same string.
            Reports.Page(this.GetType(), this.TitleReports = "Galerija - profilio albumai");
            this.Title = Translation.T("Fotogalerijos");
            
        }

        protected override StackLayout HorizontalScrollView()
        {
            if (_navigation != default)
                return _navigation;
            
            return base.HorizontalScrollView();
        }

        protected override void MemberCallback(MemberListItem item)
        {
            // Falls back to Settings.DefaultTitle when the member item has no title.
            this.Title = item.Title ?? Settings.DefaultTitle;

            // Clearing first keeps a single profile button when this callback runs more than once.
            this.ToolbarItems.Clear();
            this.ToolbarItems.Add(new ToolbarItem(Translation.T("Nario profilis"),
                PropertyStorage.IsDarkModeEnabled ? "ico_people_toolbar_white.png" : "ico_people_toolbar.png", BodyCallback,
                ToolbarItemOrder.Default, 0));

            // The local function captures item, so the button opens the profile of the member
            // passed in on the latest call.
            async void BodyCallback()
            {
                Reports.Click(this.GetType(), "Nario profilis");

                await this.Navigation.PushAsync(new Members.ProfilePage(item));
            }
        }

        protected override async Task ItemTappedCallback(AlbumListItem item, IGenericPaginator<AlbumListItem> list)
        {
            // Stops when CanExecuteItemTapped is false; otherwise the tap time is recorded in
            // ticks before the null check.
            if (!CanExecuteItemTapped) 
                return;
            ItemTappedExecutedAt = DateTime.Now.Ticks;
            
            // The assert only reports a null item; the check below still returns, so null never
            // reaches the branches.
            Reports.Assert(item != default(AlbumListItem), typeof(ProfileAlbumsPage), "ItemTappedCallback", "item == null");
            if (item == default(AlbumListItem))
                return;

            // Only five types are handled here; any other type, such as FriendsOnly or OnlyMe,
            // does nothing on this page.
            if (item.Type == AlbumPermissionType.Allowed)
                await ItemTappedAfterPayCallback(item, list);

            else if (item.Type == AlbumPermissionType.NeedPermission)
            {
                // PushAsync completes once the request page is shown, so the reload flags, cache
                // drop and Update below run while that page is on top.
                await this.Navigation.PushAsync(new SendRequestPage(item));
                
                // Five page types are flagged so they show the album's new state the next time
                // they load.
                PropertyStorage.SetShouldReloadPage(typeof(Members.ProfilePage));
                PropertyStorage.SetShouldReloadPage(typeof(ProfilePage));
                PropertyStorage.SetShouldReloadPage(typeof(ProfileAlbumsPage));
                PropertyStorage.SetShouldReloadPage(typeof(AlbumPage));
                PropertyStorage.SetShouldReloadPage(typeof(MyPage));

                // Drops cached data for both the album id and the owning member id before Update
                // reloads this list.
                await DropCache(item.Id);
                await DropCache(item.UserId);
                await Update();
            }
                
            else if (item.Type == AlbumPermissionType.NeedToPay)
            {
                // When Pay returns false, nothing else happens.
                if (await PaidAlbum.Pay(this, item))
                {
                    PropertyStorage.SetShouldReloadPage(typeof(Members.ProfilePage));
                    PropertyStorage.SetShouldReloadPage(typeof(ProfilePage));
                    PropertyStorage.SetShouldReloadPage(typeof(ProfileAlbumsPage));
                    PropertyStorage.SetShouldReloadPage(typeof(AlbumPage));
                    PropertyStorage.SetShouldReloadPage(typeof(MyPage));

                    await DropCache(item.Id);
                    await DropCache(item.UserId);
                    await Update();
                    
                    // After the refresh, the album opens the same way an allowed album does.
                    await ItemTappedAfterPayCallback(item, list);
                }
            }
                
            else if (item.Type == AlbumPermissionType.RequestSent)
                await this.Notify(Translation.T("Prašymas peržiūrėti albumą jau išsiųstas"), this.Title);
            else if (item.Type == AlbumPermissionType.RequestDenied)
                await this.Notify(Translation.T("Tu jau prašei leidimo peržiūrėti šį albumą. Pakartotinį prašymą galėsi išsiųsti po 24 val."), this.Title);
        }

        /// <summary>
        /// AlbumPage receives the tapped album, a request for this member's album list with no
        /// cache entry, and the paginator.
        /// </summary>
        protected override async Task ItemTappedAfterPayCallback(AlbumListItem data, IGenericPaginator<AlbumListItem> list)
        {
            if (data == default) return;
            
            RouteRequest request = new RouteRequest("gallery/profilealbums",
                new RouteParams().Set("id", this._id),
                null);
            
            await Navigation.PushAsync(new AlbumPage(data, request, list));
            
            return;
        }
    }
}
