/*
 * Shows album view requests still awaiting an answer from "gallery/requests" as the first tab of
 * RequestPage. Each row template gets three callbacks: one opens the action sheet, one approves
 * through GalleryModel.AllowAlbumView, and one rejects through GalleryModel.DenyAlbumView. Both
 * server calls use the item's SubId and SubType. The "GalleryRequests" filter prefix is shared
 * with RequestOpenedPage and RequestFilterPage, so an album chosen on the filter page narrows this
 * list and can be cleared from here. RequestFilterPage flags this page for reload when it closes.
 */
using Common.Models;
using Common.Models.Db;
using Common.Models.Route;
using Common.Models.Service;
using Common.Models.Views;
using Common.Pages.Members;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.DataModels;
using Common.Extensions;
using Common.Helpers;
using Common.Models.DataTemplates;
using Common.Models.Locale;
using static Common.Models.Settings;
using static Common.Models.RouterRequestCacheKey;
using Xamarin.Forms;
using FFImageLoading.Forms;

namespace Common.Pages.Gallery
{
    class RequestPendingPage : BasePage
    {
        /// <summary>
        /// Route path for this list.
        /// </summary>
        public const string RouterRequestPath = "gallery/requests";

        public RequestPendingPage()
            : base(new RouteRequest(RouterRequestPath), false)
        {
            this.Title = Translation.T("Nepatvirtinti");
        }

        protected override string FilterPrefix() => "GalleryRequests";

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The page is reported each time the tab appears.
            Reports.Page(this.GetType(), this.TitleReports = "Nepatvirtinti albumų prašymai");
        }

        /// <summary>
        /// Does nothing while the DB cache is off.
        /// </summary>
        protected override async Task DropCache(long? id = default)
        {
            if (!Settings.IsDbCacheEnabled)
                return;
            
            // Drops every GalleryRequest entry, then the MessageProfile entries for the id as
            // given, including a null id.
            await CacheDbModel.Instance.DropAsync(GalleryRequest);
            await CacheDbModel.Instance.DropAsync(MessageProfile, id);
        }

        /// <summary>
        /// The button goes above a non-empty list; an empty list shows it through EmptyView
        /// instead.
        /// </summary>
        protected override View Prepend() 
            =>  this.List == default || this.List.Count == 0
                ? new StackLayout()
                : this.GetTurnOffFilterButton();

        protected override View EmptyView()
            => NoticeImageView(PropertyStorage.IsDarkModeEnabled ? "ico_unknown_large.png" : "ico_unknown_large_white.png",
                Translation.T("Prašymų peržiūrėti albumus kol kas nėra."), null, null, this.GetTurnOffFilterButton());

        protected View GetTurnOffFilterButton()
        {
            // Shows the reset button only when the shared filter holds an album id.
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
                                // When offline, an alert is shown and the filter is kept.
                                if (!Helpers.Connectivity.IsConnected)
                                {
                                    await this.DisplayNoInternetAlert();
                                    return;
                                }

                                Router.ResetFilter(this.FilterPrefix());
                                await Update(true, true);
                            }, null, FontAttributes.None, "ButtonPrimary", this.GetType(), "Išjungti filtrą", 1000)    
                    }
                }
                : new StackLayout();
        }
        
        /// <summary>
        /// Callbacks are passed in this order: action sheet, approve, reject.
        /// </summary>
        protected override DataTemplate DataTemplate(CollectionView view)
            => new DataTemplate(() =>
                new MemberListItemRequestPendingDataTemplateViewModel(this.GetType(), App.ScreenSize, this.ScreenCellSize(), async (obj) =>
                {
                    await this.ActionSheetAlert(obj);
                },(obj) =>
                {
                    // The lambda is not async, so the local function is started and its task
                    // discarded.
                    _ = Callback(obj);

                    async Task Callback(MemberListItem item)
                    {
                        // A row without SubId is ignored.
                        if (!item.SubId.HasValue)
                            return;
                
                        if (!Helpers.Connectivity.IsConnected)
                        {
                            await this.DisplayNoInternetAlert();
                            return;
                        }
                    
                        // The preloader is shown before the server call.
                        this.PreloaderPage();

                        // GetValueOrDefault passes 0 when the item has no SubType.
                        var error = await GalleryModel.AllowAlbumView((long)item.SubId, item.Id, item.SubType.GetValueOrDefault());
                        if (error == default)
                            return;
                        
                        // Cache for the member id is dropped before the list reloads.
                        await this.DropCache(item.Id);
                        await this.Update();
                    }
                }, (obj) =>
                {
                    // Started the same way as the approve callback.
                    _ = Callback(obj);

                    async Task Callback(MemberListItem item)
                    {
                        // The same SubId and connectivity guards as approval.
                        if (!item.SubId.HasValue)
                            return;
                        
                        if (!Helpers.Connectivity.IsConnected)
                        {
                            await this.DisplayNoInternetAlert();
                            return;
                        }
                    
                        this.PreloaderPage();

                        // SubId is cast to long after the HasValue check, and SubType defaults to
                        // 0 when absent.
                        var error = await GalleryModel.DenyAlbumView((long)item.SubId, item.Id, item.SubType.GetValueOrDefault());
                        if (error == default)
                            return;
                        
                        // The error message is shown before the cache drop and reload.
                        await this.Notify(error, this.Title);
                        
                        await this.DropCache(item.Id);
                        await this.Update();
                    }
                })
            );
    }
}
