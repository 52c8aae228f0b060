/*
 * Filter form for the album request lists. A picker of albums adds the chosen album id under
 * KeyParamAlbumId to the "GalleryRequests" filter parameters. That prefix is shared with
 * RequestPendingPage and RequestOpenedPage, whose turn-off-filter buttons look for the same key.
 * Closing the form flags the pending list for reload and drops the GalleryRequest cache.
 */
using Common.Models;
using Common.Models.Db;
using Common.Models.Route;
using Common.Models.Service;
using Common.Models.Views;
using System;
using System.Threading.Tasks;
using Common.DataModels;
using Common.Helpers;
using Common.Models.Locale;
using static Common.Models.RouterRequestCacheKey;
using Xamarin.Forms;
using FFImageLoading.Forms;

namespace Common.Pages.Gallery
{
    class RequestFilterPage : GenericBaseFilterPage<GenericPaginator<AlbumListItem>>
    {
        /// <summary>
        /// Both request pages check for this key to decide whether to show their turn-off-filter
        /// button.
        /// </summary>
        public const string KeyParamAlbumId = "albumId";

        public RequestFilterPage()
            : base(new RouteRequest("gallery/requestfilter"))
        {
            Reports.Page(this.GetType(), this.TitleReports = "Galerija - filtras");
        }

        protected override string FilterPrefix() => "GalleryRequests";

        protected override StackLayout Form(ScrollView parent, GenericPaginator<AlbumListItem> data)
        {
            var frm = new StackLayout();

            Models.Views.AppForm.Label(frm, Translation.T("Pasirink albumą"));
            
            var albumPicker = new Picker
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Style = StyleKit.ContentPickerStyle()
            };
            // The paginator's list supplies the picker items, each shown by its Title.
            albumPicker.ItemsSource = data.List;
            albumPicker.ItemDisplayBinding = new Binding("Title");
            albumPicker.SelectedIndexChanged += (s, a) =>
            {
                // A cleared selection or an item of another type adds nothing.
                if (!(albumPicker.SelectedItem is AlbumListItem selected))
                    return;

                // The album id is stored as a string under the shared key.
                FilterParams.Add(new System.Collections.Generic.KeyValuePair<string, string>(KeyParamAlbumId, selected.Id.ToString()));
            };
            
            frm.Children.Add(albumPicker);
            
            return frm;
        }
        
        /// <summary>
        /// The gender and location sections are replaced by empty layouts.
        /// </summary>
        protected override StackLayout FormGender(FilterItem data) 
            => new StackLayout();
        
        protected override StackLayout FormLocation(FilterItem data) 
            => new StackLayout();

        protected override async Task CloseCallback()
        {
            // Only RequestPendingPage is flagged, and every GalleryRequest entry is dropped.
            PropertyStorage.SetShouldReloadPage(typeof(RequestPendingPage));
            await CacheDbModel.Instance.DropAsync(new System.Collections.Generic.List<RouterRequestCacheKey>(){ GalleryRequest });
        }
    }
}
