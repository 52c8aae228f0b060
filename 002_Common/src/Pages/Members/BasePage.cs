/*
 * Base for paged member lists that load MemberListItem rows through MemberListPaginator and cache
 * their responses under router cache keys. When ads are enabled, each loaded page is also split
 * into screen-row chunks held in a grouped collection, which the collection view shows with a
 * group header selector. The header can show a filter summary and a subscription notice, and
 * tapping a member opens its profile. Each cell can open an action sheet of block, message and
 * follow actions. After a successful server call, each of these drops the related caches and then
 * updates the item in place or removes it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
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
using Common.Models.Toast;
using Common.Models.Views;
using Common.Models.Views.Popup;
using Common.Pages.Friendship;
using Common.Pages.Messages;
using Common.Pages.Stats;
using Common.Pages.Subscriptions;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.CommunityToolkit.UI.Views.Options;
using Xamarin.Forms;
using Button = Xamarin.Forms.Button;
using KeyValuePair = System.Collections.Generic.KeyValuePair<string, System.Action>;

namespace Common.Pages.Members;

public class BasePage : GenericBaseGridListPage<MemberListItem, MemberListPaginator>
{
    /// <summary>
    /// These translated labels are also the keys used to match the chosen sheet button back to its
    /// action. If two labels translated to the same text, only the first matching action would run.
    /// </summary>
    private readonly string _actionSheetClose = Translation.T("Uždaryti");
    private readonly string _actionSheetUnblock = Translation.T("Atblokuoti");
    private readonly string _actionSheetMark = Translation.T("Pažymėti");
    private readonly string _actionSheetMessage = Translation.T("Rašyti žinutę");
    private readonly string _actionSheetBlock = Translation.T("Blokuoti ir pranešti");
    private readonly string _actionSheetUnmark = Translation.T("Atžymėti");

    /// <summary>
    /// This request is copied for each opened profile. When it is null, item taps do nothing.
    /// </summary>
    private readonly Models.Route.RouteRequest _req;

    protected bool IsFilterVisible { get; private set; }

    /// <summary>
    /// The chunked rows are used only when ads are enabled, and they are emptied on every list
    /// reset.
    /// </summary>
    private readonly ObservableRangeCollection<GroupedMemberListItem> _grouped =
        new ObservableRangeCollection<GroupedMemberListItem>();

    protected BasePage(Models.Route.RouteRequest req) : base(req)
    {
        _req = req;

        // Lists refresh every 10 minutes by default. Only the exact types OnlinePage and
        // UnseenPage refresh every 3 minutes.
        AutoUpdateFrequency = new TimeSpan(0, 10, 0);

        if (GetType() == typeof(OnlinePage) || GetType() == typeof(UnseenPage))
        {
            AutoUpdateFrequency = new TimeSpan(0, 3, 0);
        }
    }

    /// <summary>
    /// This is the only constructor that can make the filter summary visible in the header.
    /// </summary>
    protected BasePage(Models.Route.RouteRequest req, bool isFilterVisible) : this(req)
    {
        IsFilterVisible = isFilterVisible;
    }

    protected override string FilterPrefix()
    {
        return "Member";
    }

    protected override void ResetListViewUpdate()
    {
        // The grouped chunks are cleared before the base reset, so old groups are not shown next
        // to freshly loaded data.
        _grouped?.SafeClear(CollectionListView);

        base.ResetListViewUpdate();
    }

    protected override async Task DropCache(long? id = null)
    {
        // With the database cache off, nothing is dropped, not even the profile entry for the
        // given id.
        if (!Settings.IsDbCacheEnabled) return;

        if (id != null)
        {
            await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.MemberProfile, id);
        }

        await CacheDbModel.Instance.DropAsync(new List<RouterRequestCacheKey>
        {
            RouterRequestCacheKey.MemberAll,
            RouterRequestCacheKey.MemberNewest,
            RouterRequestCacheKey.MemberOnline,
            RouterRequestCacheKey.MemberPopular,
            RouterRequestCacheKey.MemberAround,
            RouterRequestCacheKey.MemberBirthday,
            RouterRequestCacheKey.FriendshipOnline,
            RouterRequestCacheKey.FriendshipFriend,
            RouterRequestCacheKey.FriendshipFollowed
        });
    }

    protected override View HeaderTemplate()
    {
        var layout = new StackLayout();
        BugFixHelper.BugFix43060(layout);

        // The summary appears only for filter-enabled pages whose paginator has non-empty search
        // params. Its edit callback picks the filter page by runtime type, and `is` also matches
        // subclasses.
        if (IsFilterVisible && Paginator != null && !string.IsNullOrEmpty(Paginator.SearchParams))
        {
            layout.Children.Add(new MembersFilterView(this, Paginator.SearchParams, async () =>
            {
                if (this is AroundPage)
                {
                    await Navigation.PushAsync(new AroundFilterPage());
                }
                else if (this is BirthdayPage)
                {
                    await Navigation.PushAsync(new BirthdayFilterPage());
                }
                else
                {
                    await Navigation.PushAsync(new FilterPage());
                }
            }));
        }

        // The notice is shown when a subscription title exists and the user is not subscribed yet.
        // Subscribing saves the filter built from SubscriptionParams, opens the subscriptions
        // page, drops the list caches and reloads with cleared data.
        if (Paginator != null && !string.IsNullOrEmpty(Paginator.SubscriptionTitle) && !Paginator.IsSubscribed)
        {
            layout.Children.Add(new NoticeView(Paginator.SubscriptionTitle, Translation.T("Prenumeruoti"),
                async () =>
                {
                    var filter = Router.Filter(FilterPrefix(), new RouteParams(Paginator.SubscriptionParams));
                    // A null filter stops the subscribe flow before anything is saved.
                    if (filter == null) return;

                    await SubscriptionModel.Save(filter);
                    await Navigation.PushAsync(new Common.Pages.Subscriptions.MainPage());

                    await DropCache();

                    await Update(force: false, clearData: true);
                }));
        }

        return BugFixHelper.BugFix43236(layout);
    }

    protected override View EmptyView()
    {
        return NoticeImageView(PropertyStorage.IsDarkModeEnabled ? "ico_unknown_large.png" : "ico_unknown_large_white.png",
            Translation.T("Nėra klubo narių atitinkančių pasirinktus kriterijus."),
            null, null, AppendButtons(), Prepend(), null);
    }

    protected override async Task ItemTappedCallback(MemberListItem data, IGenericPaginator<MemberListItem> list)
    {
        // Taps that CanExecuteItemTapped rejects are ignored, and each accepted tap stamps
        // ItemTappedExecutedAt. The route request is rebuilt from _req's parts so the profile page
        // gets its own instance.
        if (!CanExecuteItemTapped || _req == null) return;

        ItemTappedExecutedAt = DateTime.Now.Ticks;

        await Navigation.PushAsync(new ProfilePage(data,
            new Models.Route.RouteRequest(_req.Path, _req.Params, _req.Cache, _req.Host, _req.Secured), list));
    }

    private View AppendButtons()
    {
        var container = new StackLayout
        {
            HorizontalOptions = LayoutOptions.FillAndExpand
        };

        // The stored member filter is searched for the "pomegis" entry.
        var pomegis = Router.Filter(FilterPrefix(), null).FirstOrDefault(x => x.Key == "pomegis");

        // For example, a value of "0" or an empty value keeps the "change filter" button, while
        // "12" leaves the container empty.
        var ifJeigu = !string.IsNullOrEmpty(pomegis.Value) && pomegis.Value != "0";

        Button button = AppButton.Primary(Translation.T("Keisti filtrą"), async (sender, args) =>
                await Navigation.PushAsync(new FilterPage()),
            null, FontAttributes.None, "ButtonPrimary", GetType(), "Keisti filtrą", 1000);

        if (ifJeigu == false)
        {
            container.Children.Add(button);
        }

        return container;
    }

    protected virtual bool IsAdsEnabled()
    {
        // Ads are turned off for these exact page types, whatever the stored ads setting is.
        var disabled = new List<Type>
        {
            typeof(CommentsPage), typeof(VotingPage), typeof(WatchersPage),
        };
        if (disabled.Contains(GetType())) return false;

        return PropertyStorage.AdsVisibility.HasFlag(AdsVisibility.All) ||
               PropertyStorage.AdsVisibility.HasFlag(AdsVisibility.MemberList);
    }

    protected override void PaginatorCallback(MemberListPaginator data,
        ContentCallbackType type = ContentCallbackType.Default)
    {
        if (!IsAdsEnabled())
        {
            base.PaginatorCallback(data, type);
            return;
        }

        // With no results, the empty state is shown and the base callback is skipped.
        if (PaginatorCallbackNoResults(data))
        {
            ListViewContent(false);
            return;
        }

        // With ScreenCellSize() = 3 and 7 items, the chunks are [3], [3] and [1]. Because iterator
        // starts at 0 on every call, the first constructor argument is true only for the second
        // chunk of each loaded page.
        var iterator = 0;
        var chunk = data.List.ChunkBy(ScreenCellSize())
            .Select(x => new GroupedMemberListItem(iterator++.Equals(1), x)).ToList();

        // Chunks are appended, so later pages extend the groups from earlier pages, and then the
        // base callback handles the flat list.
        _grouped.AddRange(chunk, NotifyCollectionChangedAction.Add);

        base.PaginatorCallback(data, type);
    }

    protected override CollectionView CustomCollectionView(CollectionView layout)
    {
        if (!IsAdsEnabled()) return base.CustomCollectionView(layout);

        // In ads mode the view is switched to grouped and given _grouped through
        // BugFixHelper.BugFix41584 before the base customisation runs.
        layout.IsGrouped = true;

        BugFixHelper.BugFix41584(layout, _grouped);

        return base.CustomCollectionView(layout);
    }

    protected override DataTemplate GroupHeaderTemplate()
    {
        if (!IsAdsEnabled()) return base.GroupHeaderTemplate();

        return new GroupedMemberListItemDataTemplateSelector();
    }

    protected override DataTemplate DataTemplate(CollectionView view)
    {
        // Each cell gets the page type, the screen and cell size, and the action-sheet and
        // title-tap callbacks. The hidden flag defaults to false while there is no paginator.
        return new DataTemplate(() => new MemberListItemDataTemplateViewModel(GetType(), App.ScreenSize, ScreenCellSize(),
            ActionSheetAlert, async item => await ItemTitleTappedCallback(item), Paginator?.IsHidden ?? false,
            Forbidden()));
    }

    protected virtual bool Forbidden()
    {
        return false;
    }

    /// <summary>
    /// By default, tapping a title does the same as tapping the item.
    /// </summary>
    protected virtual async Task ItemTitleTappedCallback(MemberListItem item)
    {
        await ItemTappedCallback(item, Paginator);
    }

    /// <summary>
    /// Subclasses get the list after the mark/unmark pruning and before display, so they can add
    /// actions or remove them.
    /// </summary>
    protected virtual List<KeyValuePair> OnBeforeActionSheetAlert(MemberListItem item, List<KeyValuePair> actions)
    {
        return actions;
    }

    /// <summary>
    /// A null pre-write checkup aborts the whole sheet. Blocked members are offered only unblock,
    /// and everyone else gets every action except unblock. The chosen action runs without being
    /// awaited, so this method can return before that action finishes.
    /// </summary>
    protected virtual async Task ActionSheetAlert(MemberListItem item)
    {
        Helpers.Reports.Assert(item != null, typeof(BasePage), "ActionSheetAlert", "item == null");
        if (item == null) return;

        var self = this;

        var preWriteCheckupResponse = await MessageModel.PreWriteCheckup(item.Id);
        Helpers.Reports.Assert(preWriteCheckupResponse != null, typeof(BasePage), "ActionSheetAlert", "preWriteCheckupResponse == null");
        if (preWriteCheckupResponse == null) return;
        
        var actions = new List<KeyValuePair>
        {
            new(_actionSheetUnblock, async () =>
            {
                if (!Connectivity.IsConnected) return;
                
                var blockResponse = await AccountModel.ToggleBlock(item.Id, null, null);
                if (blockResponse == null) return;

                Helpers.Reports.Click(GetType(), "Atblokuoti");

                // The member's profile cache, the followed-friendship cache and the member list
                // caches are all invalidated.
                await DropCache(item.Id);

                if (Settings.IsDbCacheEnabled)
                {
                    await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.FriendshipFollowed, null);
                }
                await DropCache();

                // On BlockedPage an unblocked member leaves the list. Elsewhere, only the local
                // flag is flipped.
                if (GetType() == typeof(BlockedPage))
                {
                    List.Remove(item);
                }
                else
                {
                    item.IsBlocked = !item.IsBlocked;
                    List.Update(item);
                }
            }),
            new(_actionSheetMessage, async () =>
            {
                // IsMessageWritingDisabled decides from the checkup fetched before the sheet
                // opened, so a refusal stops here without navigating.
                if (await IsMessageWritingDisabled(item, preWriteCheckupResponse)) return;

                var profilePage = new Messages.ProfilePage(item);
                Helpers.Reports.Click(GetType(), profilePage.TitleReports);
                await Navigation.PushAsync(profilePage);
            }),
            new(_actionSheetMark, async () =>
            {
                if (!Connectivity.IsConnected) return;
                
                var markResponse = await AccountModel.ToggleFollow(item.Id);
                if (markResponse == null) return;

                Helpers.Reports.Click(GetType(), "Pažymėti");

                await DropCache(item.Id);

                if (Settings.IsDbCacheEnabled)
                {
                    await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.FriendshipFollowed, null);
                }
                await DropCache();

                // The follow flag is toggled locally instead of reloading the list. A failure to
                // show the toast is swallowed, so it cannot break the action.
                item.IsFollowed = !item.IsFollowed;
                List.Update(item);

                try
                {
                    await self.DisplayToastAsync(new TextToastOptions(
                        Translation.T("Narys įtrauktas į pažymėtų narių sąrašą."), 2));
                }
                catch
                {
                    // ignored
                }
            }),
            new(_actionSheetUnmark, async () =>
            {
                if (!Connectivity.IsConnected) return;
                
                var unmarkResponse = await AccountModel.ToggleFollow(item.Id);
                if (unmarkResponse == null) return;
                
                Helpers.Reports.Click(GetType(), "Atžymėti");

                await DropCache(item.Id);

                if (Settings.IsDbCacheEnabled)
                {
                    await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.FriendshipFollowed, null);
                }
                await DropCache();

                item.IsFollowed = !item.IsFollowed;
                List.Update(item);

                try
                {
                    await self.DisplayToastAsync(new TextToastOptions(
                        Translation.T("Narys ištrintas iš pažymėtų narių sąrašo."), 2));
                }
                catch
                {
                    // ignored
                }
            }),
            new(_actionSheetBlock, async () =>
            {
                // This profile page is built only to read its TitleReports for the click report,
                // and it is never pushed.
                var profilePage = new ProfilePage(item);
                Helpers.Reports.Click(GetType(), profilePage.TitleReports);

                await _BlockActionCallback(item);
            }),
        };

        // Both labels are always in the list here, so First cannot throw. A followed member keeps
        // only unmark, and any other member keeps only mark.
        if (item.IsFollowed)
        {
            actions.Remove(actions.First(x => x.Key == _actionSheetMark));
        }
        else
        {
            actions.Remove(actions.First(x => x.Key == _actionSheetUnmark));
        }

        actions = OnBeforeActionSheetAlert(item, actions);
        
        // For blocked items the sheet shows only unblock, so any actions a subclass added are not
        // offered.
        var actionName = item.IsBlocked 
            ? await DisplayActionSheet(item.Title, _actionSheetClose, null, _actionSheetUnblock)
            : await DisplayActionSheet(item.Title, _actionSheetClose, null, actions.Where(x => x.Key != _actionSheetUnblock).Select(x => x.Key).ToArray());
        // Close, dismiss or an unknown label finds no entry, so Value is null and nothing runs.
        var action = actions.FirstOrDefault(x => x.Key == actionName);
        if (action.Value != null) action.Value();
    }

    /// <summary>
    /// The thread id is fetched first. Admins are blocked right away with reason Other and the list
    /// is reloaded. Other members get a Review popup when a thread id above 0 exists and a Report
    /// popup otherwise. A null thread id means nothing happens.
    /// </summary>
    private async Task _BlockActionCallback(MemberListItem info)
    {
        Helpers.Reports.Assert(info != null, typeof(BaseProfileDetailsPage), "_BlockActionCallback", "info == null");
        if (info == null) return;

        var threadIdResponse = await MessageModel.GetThreadId(info.Id);

        if (info.IsAdmin)
        {
            await AccountModel.ToggleBlock(info.Id, BLockReason.Other, null);
            await DropCache(info.Id);

            await Update(force: false, clearData: true);
        }
        else if (threadIdResponse.HasValue)
        {
            ShowBlockMemberPopup(threadIdResponse > 0 ? BlockMemberPopupType.Review : BlockMemberPopupType.Report,
                info.Id, threadIdResponse.Value, info.IsBlocked, threadIdResponse.Value > 0, async nextThreadId =>
                {
                    await DropCache(info.Id);
                    await Update(force: false, clearData: true);

                    // For example, with the stack [root, Messages.ProfilePage, this page], the
                    // count of 3 and the previous page trigger PopToRootAsync.
                    if (Navigation.NavigationStack.Count > 2 &&
                        Navigation.NavigationStack[^2] is Messages.ProfilePage)
                    {
                        await Navigation.PopToRootAsync();
                    }
                });
        }
    }
}
