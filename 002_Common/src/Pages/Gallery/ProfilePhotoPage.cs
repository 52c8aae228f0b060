/*
 * Lets the user pick a photo for a given position from the "gallery/selectprofilephoto" route. The
 * choice is returned through a callback instead of opening a page. A tap converts the item's photo
 * into a string with Media.Gallery and passes it to that callback.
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
using static Common.Models.RouterRequestCacheKey;
using Common.Pages.Members;
using static Common.Models.Settings;
using Xamarin.Forms;
using FFImageLoading.Forms;
using Plugin.Media;

namespace Common.Pages.Gallery
{
    class ProfilePhotoPage : BaseAlbumPage
    {
        private readonly Action<string> _photoSelectedCallback;
        
        /// <summary>
        /// The route is built without a cache entry, and the position goes into its parameters.
        /// </summary>
        public ProfilePhotoPage(int position, Action<string> photoSelected)
            : base(new RouteRequest("gallery/selectprofilephoto",
                    new RouteParams().Set("position", position),
                    null),
                "ico_photo_white.png", true, true, true)
        {
            Reports.Page(this.GetType(), this.TitleReports = "Galerija - Pasirink nuotrauka");
            this.Title = Translation.T("Pasirink nuotrauką");
            this._photoSelectedCallback = photoSelected;
        }

        protected override Task ItemTappedCallback(AlbumListItem data, IGenericPaginator<AlbumListItem> list)
        {
            // The same tap gate as the other album pages; nothing is awaited, so completed tasks
            // are returned.
            if (!CanExecuteItemTapped) 
                return Task.CompletedTask;
            ItemTappedExecutedAt = DateTime.Now.Ticks;
            
            if (data == default(AlbumListItem))
                return Task.CompletedTask;

            // The null-conditional call means a null callback makes the tap do nothing.
            this._photoSelectedCallback?.Invoke(Media.Gallery(data.Photo, null, null, "profile", "fhd_"));
            return Task.CompletedTask;
        }

        
    }
}
