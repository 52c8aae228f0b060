/*
 * Shows approved album view requests from "gallery/openedrequests" as the second tab of
 * RequestPage. Each row opens an action sheet, to which this page adds a revoke action. That
 * action calls GalleryModel.DenyAlbumView, shows any error, then drops the GalleryRequest cache
 * and reloads. Filter state under "GalleryRequests" is shared with the pending tab and
 * RequestFilterPage. When that state holds an album id, a button above the list or in the empty
 * view resets the filter and updates the list.
 */
using Common.Models;
using Common.Models.Db;
using Common.Models.Route;
using Common.Models.Service;
using Common.Models.Views;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using Common.Helpers;
using Common.Models.DataTemplates;
using Common.Models.Locale;
using Common.Pages.Members;
using static Common.Models.RouterRequestCacheKey;
using Common.DataModels;
using Xamarin.Forms;

namespace Common.Pages.Gallery
{
    class RequestOpenedPage : BasePage
    {
        public const string RouterRequestPath = "gallery/openedrequests";

        /// <summary>
        /// Translated once per page instance and used as the action sheet label.
        /// </summary>
        readonly string _actionSheetRemovePermissions = Translation.T("Uždrausti");

        public RequestOpenedPage()
            : base(new RouteRequest(RouterRequestPath), false)
        {
            this.Title = Translation.T("Patvirtinti");
        }

        /// <summary>
        /// The page is reported each time the tab appears, not once at construction.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            Reports.Page(this.GetType(), this.TitleReports = "Patvirtinti albumų prašymai");
        }

        protected override string FilterPrefix() => "GalleryRequests";

        /// <summary>
        /// The button goes above a non-empty list; an empty list shows the same button through
        /// EmptyView.
        /// </summary>
        protected override View Prepend() 
            =>  this.List == default || this.List.Count == 0
                ? new StackLayout()
                : this.GetTurnOffFilterButton();

        protected override View EmptyView()
            => NoticeImageView(PropertyStorage.IsDarkModeEnabled ? "ico_unknown_large.png" : "ico_unknown_large_white.png",
                Translation.T("Patvirtintų prašymų peržiūrėti albumus kol kas nėra."), null,null, this.GetTurnOffFilterButton());
        
        protected View GetTurnOffFilterButton()
        {
            // When the stored filter for the prefix has no album id, an empty layout is returned.
            var filter = Router.Filter(this.FilterPrefix());
            return filter.ContainsKey(RequestFilterPage.KeyParamAlbumId)
                ? new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = StyleKit.ContentBackgroundColor,
                    Padding = 10,
                    Children =
                    {
                        AppButton.Primary(Translation.T("Išjungti filtrą"),
                            async (sender, args) =>
                            {
                                // When offline, an alert is shown and the filter is left in place.
                                if (!Helpers.Connectivity.IsConnected)
                                {
                                    await this.DisplayNoInternetAlert();
                                    return;
                                }

                                // The reset happens before Update, so the reload runs without the
                                // album filter.
                                Router.ResetFilter(this.FilterPrefix());
                                await Update(true, true);
                            }, null, FontAttributes.None, "ButtonPrimary", this.GetType(), "Išjungti filtrą", 1000)    
                    }
                }
                : new StackLayout();
        }

        /// <summary>
        /// Drops every GalleryRequest entry whatever id is passed.
        /// </summary>
        protected override async Task DropCache(long? id = default)
        {
            if (!Settings.IsDbCacheEnabled)
                return;
            
            await CacheDbModel.Instance.DropAsync(GalleryRequest);
        }

        /// <summary>
        /// The revoke action is appended to the caller's list, which is then returned.
        /// </summary>
        protected override List<KeyValuePair<string, Action>> OnBeforeActionSheetAlert(MemberListItem item, List<KeyValuePair<string, Action>> actions)
        {
            actions.Add(new KeyValuePair<string, Action>(_actionSheetRemovePermissions, async () =>
            {
                // A row without SubId does nothing.
                if (!item.SubId.HasValue)
                    return;
                
                if (!Helpers.Connectivity.IsConnected)
                {
                    await this.DisplayNoInternetAlert();
                    return;
                }

                // The preloader is shown before the server call.
                this.PreloaderPage();

                // SubId is cast to long after the HasValue check; the third argument is 0 here,
                // while the pending page passes SubType.
                var error = await GalleryModel.DenyAlbumView((long)item.SubId, item.Id, 0);
                // The cache is dropped and the list reloaded after any error message has been
                // shown.
                if (error != default)
                    await this.Notify(error, this.Title);
                
                await this.DropCache();
                await this.Update();
            }));
            
            return actions;
        }

        protected override DataTemplate DataTemplate(CollectionView view)
            => new DataTemplate(() =>
                new MemberListItemRequestOpenedDataTemplateViewModel(this.GetType(), App.ScreenSize, this.ScreenCellSize(), async (obj) =>
                {
                    // Each row's callback opens the action sheet for its item.
                    await this.ActionSheetAlert(obj);
                })
            );
    }
}
