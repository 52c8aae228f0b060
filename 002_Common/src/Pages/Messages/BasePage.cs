/*
 * Shared base for the message thread list pages (ChatsPage, RequestsPage and others, told apart by
 * exact runtime type). It shows paged ThreadListItem lists and mixes non-thread items into the
 * first page: an EroClub message, a custom suggestion and an ad banner. A single-tap mode opens
 * profiles, and a multiple-selection mode lets the toolbar hide or delete up to 30 threads in
 * bulk. Entering multiple mode strips the non-thread items from the live List, and leaving it puts
 * them back from the stored Paginator and rebuilds the collection header. Every list change is
 * followed by DropCache and, for bulk actions, a badge refresh.
 */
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
using Plugin.FirebaseCrashlytics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Connectivity = Common.Helpers.Connectivity;

namespace Common.Pages.Messages
{
    /// <summary>
    /// Generic list page over ThreadListItem rows and ThreadListPaginator pages. Most UI changes go
    /// through ExtendedMainThread.BeginInvokeOnMainThread, so list edits made inside those lambdas
    /// happen after the calling method has moved on.
    /// </summary>
    public class BasePage :
        GenericBaseListPage<ThreadListItem, ThreadListPaginator>
    {
        /// <summary>
        /// True only while the collection view is in multiple-selection mode, which
        /// ChangeSelectionMode(SelectionMode) switches on and off.
        /// </summary>
        public bool IsSelectionModeTurnedOn => CollectionViewSelectionMode == SelectionMode.Multiple;
        private readonly string _toolbarItemCancel =
            Translation.T(@"Atšaukti");
        /// <summary>
        /// Item types that are not real threads. Update skips them when looking for the slot where
        /// a new thread belongs, so inserted threads land after any leading banner or suggestion
        /// items.
        /// </summary>
        private readonly List<Type> _ignored =
            new List<Type> {
                typeof(ThreadAdBannerListItem),
                typeof(ThreadCustomSuggestionListItem),
                typeof(ThreadEroClubMessageListItem),
            };
        /// <summary>
        /// Page size written into the "perpage" request parameter by SetParamsBeforeRequest and
        /// ResetPage.
        /// </summary>
        protected const int PerPage = 20;
        /// <summary>
        /// Position in the first page where _AddAdBanner and _RestoreAdBanner insert the banner; it
        /// is counted after any EroClub or custom suggestion item already placed at index 0.
        /// </summary>
        private const int IndexOfAdBanner = 2;
        private QuickieSuggestionCellView
            _quickieSuggestionCellView;
        private UnreadMessagesSuggestionCellView
            _unreadMessagesSuggestionCellView;
        private MessagesFilterView _filterStatusCellView;
        private readonly MessagesToolbar _toolbar;
        private readonly MessagesToolbarView _toolbarViewModel;
        /// <summary>
        /// Builds the toolbar and the bulk-action toolbar view before the header elements, because
        /// ChangeSelectionMode and _UpdateHeader later rely on all of them existing.
        /// </summary>
        protected BasePage(RouteRequest req, string title) : base(req)
        {
            Title = title ?? Settings.DefaultTitle;
            CollectionViewSelectionMode = SelectionMode.Single;
            // The toolbar receives SetParamsBeforeRequest so it can reset paging to page 0 before
            // asking for a new request.
            _toolbar = new MessagesToolbar(this, SetParamsBeforeRequest);
            _toolbar.Create(ChangeSelectionMode);
            // The three callbacks are, in order, hide selected, delete selected and cancel
            // selection. The first two refresh the message badges only after the removal has
            // finished.
            _toolbarViewModel = new MessagesToolbarView(GetType(), () =>
                {
                    ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                    {
                        await HideSelectedItems();
                        await InstallationModel.UpdateBadges(
                            resetUpdatedAt: true,
                            BadgeScope.Messages);
                    });
                }, () =>
                {
                    ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                    {
                        await DeleteSelectedItems();
                        await InstallationModel.UpdateBadges(
                            resetUpdatedAt: true,
                            BadgeScope.Messages);
                    });
                }, () =>
                {
                    ExtendedMainThread.BeginInvokeOnMainThread(() =>
                    {
                        ChangeSelectionMode(SelectionMode.Single);
                    });
                });
            // Header views are built from the "Message" filter as it stands at construction; the
            // unread-suggestion toggle keeps using this captured filter afterwards.
            _CreateHeaderElements(Router.Filter("Message"));
        }

        /// <summary>
        /// Inserts or moves one thread into the list, for example after a new message arrives. Any
        /// row with the same ThreadId is queued for removal first, and if that empties the list a
        /// full reload is triggered. ChatsPage then ignores threads the receiver never answered and
        /// RequestsPage ignores threads already answered, so a thread that changed category is only
        /// removed here. Otherwise the item is queued for insertion, the cache is dropped, and on
        /// iOS the list is scrolled to the top.
        /// </summary>
        public new async Task Update(ThreadListItem item, bool scroll = true)
        {
            if (item == null || List == null) return;

            // Searches a snapshot copy so the lookup does not run over the observable List while
            // queued main-thread actions may change it.
            List<ThreadListItem> threads = List.ToList();

            var existing = threads.FirstOrDefault(
                x => x.ThreadId == item.ThreadId);
            if (existing != null)
            {
                ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                {
                    int index = List.IndexOf(existing);
                    if (index >= 0 && index < List.Count) List.RemoveAt(index);
                    if (List.Count == 0) await Update(true);
                });
            }

            if (this.GetType() == typeof(ChatsPage) &&
                !item.IsReceiverAnsweredAtLeastOnce) return;
            if (this.GetType() == typeof(RequestsPage) &&
                item.IsAnsweredAtLeastOnce) return;

            // Finds the first real thread row, skipping the _ignored types. For example, with
            // [EroClub, thread A, thread B] this is A at index 1, so the new item goes in at 1,
            // above A and below the EroClub item.
            var existingIndex = List.FirstOrDefault(
                x => !_ignored.Contains(x.GetType()));
            if (existingIndex != null)
            {
                var index = List.IndexOf(existingIndex);

                if (index >= 0 && index <= List.Count)
                {
                    ExtendedMainThread.BeginInvokeOnMainThread(() =>
                    {
                        // The bounds are checked again inside the queued action because List may
                        // have changed between queuing and running.
                        if (index >= 0 && index <= List.Count)
                            List.Insert(index, item);
                    });
                }
            }
            else
            {
                ExtendedMainThread.BeginInvokeOnMainThread(() =>
                {
                    if (List.Count > 0)
                        List.Insert(List.Count - 1, item);
                    else
                        List.Insert(0, item);
                });
            }

            await DropCache();

            // Scroll list to the top
            if (scroll && Device.RuntimePlatform == Device.iOS)
            {
                // Scroll failures are swallowed on purpose so a failed scroll never breaks the
                // update.
                try
                {
                    ExtendedMainThread.BeginInvokeOnMainThread(() =>
                    {
                        if (List.Count > 0)
                        {
                            this.CollectionListView.ScrollTo(
                                0, -1, ScrollToPosition.MakeVisible, true);
                        }
                    });
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Removes a thread by id directly on the calling thread, then clears the list caches. If
        /// nothing is left, a full reload is queued so the empty view or fresh data appears. An
        /// unknown id still drops the cache.
        /// </summary>
        public async Task Delete(long threadId)
        {
            if (List == null) return;

            List<ThreadListItem> threads = List.ToList();

            var existingIndex = threads.FirstOrDefault(
                x => x.ThreadId == threadId);
            if (existingIndex != null)
            {
                var index = List.IndexOf(existingIndex);
                if (index == -1) return;
                List.RemoveAt(index);
            }

            await DropCache();

            if (List.Count == 0)
            {
                ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                {
                    await Update(true);
                });
            }

            return;
        }

        /// <summary>
        /// Pull-to-refresh always leaves multiple-selection mode and refreshes the message badges.
        /// On RequestsPage it also asks the parent MainPage's QuickiePage to update.
        /// </summary>
        protected override void OnPulledToRefresh(RefreshView view)
        {
            ExtendedMainThread.BeginInvokeOnMainThread(async () =>
            {
                ChangeSelectionMode(SelectionMode.Single);
                await InstallationModel.UpdateBadges(
                    resetUpdatedAt: true,
                    BadgeScope.Messages);

                if (GetType() == typeof(RequestsPage))
                {
                    var parent = Parent as MainPage;
                    parent?.QuickiePage?.Update(true);
                }
            });
        }

        /// <summary>
        /// Leaving the page drops any multiple-selection state, so the toolbar and parent are back
        /// in normal mode when the user returns.
        /// </summary>
        protected override void OnDisappearing()
        {
            ExtendedMainThread.BeginInvokeOnMainThread(() =>
            {
                ChangeSelectionMode(SelectionMode.Single);
            });

            base.OnDisappearing();
        }

        /// <summary>
        /// Threshold passed to the base list for its remaining-items handling; this page uses 8
        /// where the page size is 20.
        /// </summary>
        protected override int RemainingItemsThreshold()
        {
            return 8;
        }

        /// <summary>
        /// Overridden with no action, so nothing extra runs here before a reload.
        /// </summary>
        protected override void BeforeShouldReload()
        {
            return;
        }

        /// <summary>
        /// A non-null member refresh also updates the toolbar, passing the toggle that switches
        /// between single and multiple selection.
        /// </summary>
        protected override void MemberCallback(
            NavigationUserItem item)
        {
            if (item != null)
                _toolbar.Update(item, ChangeSelectionMode);

            base.MemberCallback(item);
        }

        /// <summary>
        /// Paginator is stored before the null check, so a null page leaves Paginator null and
        /// later restore calls skip it.
        /// </summary>
        protected override void PaginatorCallback(
            ThreadListPaginator data,
            ContentCallbackType type = ContentCallbackType.Default)
        {
            // Selection-mode switching is disabled while the page is evaluated and re-enabled only
            // when there is content to show.
            Paginator = data;
            _toolbar.DisableSwitchSelectMode();

            if (data == null)
            {
                ListViewContent(false);
                return;
            }

            // An empty first page counts as empty only when there is also no titled EroClub
            // message. A first page holding only an EroClub message still goes on and is
            // displayed.
            if (data.HasPreviousPage == false)
            {
                if (data.List == null || !data.List.Any())
                {
                    // Empty results
                    if (data.EroClubMessage == null ||
                        string.IsNullOrEmpty(
                            data.EroClubMessage.Title))
                    {
                        ListViewContent(false);
                        return;
                    }
                }
            }

            _toolbar.EnableSwitchSelectMode();

            // Paging state is copied from the response so the base list knows whether further
            // pages can be requested.
            ContentCallbackType = type;

            HasPreviousPage = data.HasPreviousPage;
            HasNextPage = data.HasNextPage;
            PreviousPage = data.PreviousPage;
            NextPage = data.NextPage;

            // Extra items go into data.List, the incoming page, before it is handed to the list.
            // Only the first page gets the suggestion and EroClub items, while every page may get
            // an ad banner at IndexOfAdBanner.
            if (data.HasPreviousPage == false)
            {
                _AddCustomSuggestion(Paginator);
                _AddEroClub(Paginator);
            }

            _AddAdBanner(Paginator);

            // Follow-up pages are appended through _KeepSelectedItems so rows already selected
            // stay selected after the list is refreshed. The first page replaces the content
            // outright.
            if (data.HasPreviousPage)
            {
                // Next pages
                _KeepSelectedItems(ListViewDataCallback);
            }
            else
            {
                ListViewContent(true);
            }

            _UpdateHeader(data);

            BugFix();

            IsPageLoaded = true;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Stops here if navigation validation rejects the page. Otherwise, if another part of
            // the app flagged this page type for reload, paging is reset to page 0.
            if (NavigationHelper.ValidatesOnAppearing(
                this.Navigation, this, Request) == false)
            {
                return;
            }

            if (PropertyStorage.ShouldReloadPage(
                this.GetType()))
            {
                SetParamsBeforeRequest();
            }
        }

        /// <summary>
        /// Does nothing when the database cache is off. With an id, the cached message profile for
        /// that id is dropped too. The three message list caches (all, unread, important) are
        /// always cleared, so the next load fetches fresh lists.
        /// </summary>
        protected override async Task DropCache(long? id = null)
        {
            if (Settings.IsDbCacheEnabled == false)
                return;

            if (id != null)
            {
                await CacheDbModel.Instance.DropAsync(
                    RouterRequestCacheKey.MessageProfile, id);
            }

            await CacheDbModel.Instance.DropAsync(new List<RouterRequestCacheKey> {
                RouterRequestCacheKey.MessageAll,
                RouterRequestCacheKey.MessageUnread,
                RouterRequestCacheKey.MessageImportant
            });
        }

        /// <summary>
        /// Places the bulk-action toolbar view above the list; it stays hidden until multiple mode
        /// calls Show.
        /// </summary>
        protected override View Prepend()
        {
            return _toolbarViewModel;
        }

        /// <summary>
        /// Template for the EroClub row. The first callback opens the given url, wrapped by
        /// Router.Authorized with the user's ident, in the external browser, ignoring launch
        /// failures. The second callback hides the message on the server and refreshes the badges.
        /// Both remove the row from every sibling page, not just this one.
        /// </summary>
        protected virtual DataTemplate EroClubDataTemplate()
        {
            return new DataTemplate(() =>
            {
                return new EroClubCellView(async (url) =>
                {
                    var uri = new Uri(Router.Authorized(Auth.Ident, url));

                    try
                    {
                        await Browser.OpenAsync(uri, BrowserLaunchMode.External);
                    }
                    catch (Exception)
                    {
                    }

                    _RemoveItem(typeof(ThreadEroClubMessageListItem),
                        insideAllPages: true);
                }, async () =>
                {
                    _RemoveItem(typeof(ThreadEroClubMessageListItem),
                        insideAllPages: true);

                    await MessageModel.HideEroClub();
                    await InstallationModel.UpdateBadges(
                        resetUpdatedAt: true,
                        BadgeScope.Messages);
                });
            });
        }

        /// <summary>
        /// Each ad banner row gets a fresh 300x280 banner view from the Thread source.
        /// </summary>
        protected virtual DataTemplate AdBannerDataTemplate()
        {
            return new DataTemplate(() =>
            {
                return new AdBannerView(
                    AdBannerSizeType.Size300X280,
                    AdBannerSourceType.Thread);
            });
        }

        /// <summary>
        /// Template for the custom suggestion row. The action string is turned into a
        /// RouterNavigation and opened only if it resolves to an existing page; empty actions are
        /// ignored. Dismissing the row removes it from all sibling pages.
        /// </summary>
        protected virtual DataTemplate CustomSuggestionDataTemplate()
        {
            return new DataTemplate(() =>
            {
                return new CustomSuggestionCellView(async (action) =>
                {
                    if (string.IsNullOrEmpty(action))
                        return;

                    var router = new RouterNavigation(action);
                    if (router.Exists() == false)
                        return;

                    await this.Navigation.OpenPage(router.Page());
                }, () => {
                    _RemoveItem(typeof(ThreadCustomSuggestionListItem),
                        insideAllPages: true);
                });
            });
        }

        /// <summary>
        /// The filter is read once when the template is built and passed to every thread row view.
        /// </summary>
        protected override DataTemplate DataTemplate(CollectionView view)
        {
            var filterParams = Router.Filter(FilterPrefix());

            DataTemplate dataTemplate =
                new DataTemplate(() =>
                {
                    return new ThreadListItemDataTemplateViewModel(
                        this.GetType(),
                        (item) =>
                        {
                            // The item view can ask to start selection. This only happens from
                            // single mode: the item is marked selected first, so the count shown
                            // when multiple mode opens already includes it.
                            ExtendedMainThread.BeginInvokeOnMainThread(() =>
                            {
                                if (CollectionViewSelectionMode ==
                                    SelectionMode.Single)
                                {
                                    item.IsSelected = true;
                                    ChangeSelectionMode(SelectionMode.Multiple);
                                }
                            });
                        },
                        filterParams);
                });

            var eroClubTemplate = EroClubDataTemplate();

            var customSuggestionTemplate = CustomSuggestionDataTemplate();

            var adBannerTemplate = AdBannerDataTemplate();

            // The selector picks one of the four templates per row, so each item type in List
            // needs a matching template here.
            return new ThreadListItemDataTemplateSelector(
                standardTemplate: dataTemplate,
                eroClubMessageTemplate: eroClubTemplate,
                customSuggestionTemplate: customSuggestionTemplate,
                adBannerTemplate: adBannerTemplate);
        }

        /// <summary>
        /// In single mode a tap opens the thread's profile, unless tapping is disabled or message
        /// writing is blocked for that user. In multiple mode it toggles the item's selection and
        /// updates the toolbar total. Exceptions are reported rather than thrown.
        /// </summary>
        protected override async Task ItemTappedCallback(ThreadListItem data,
            IGenericPaginator<ThreadListItem> list)
        {
            try
            {
                if (data == null || data.User == null)
                    return;

                switch (CollectionViewSelectionMode)
                {
                    case SelectionMode.Single:
                        {
                            if (CanExecuteItemTapped == false) break;

                            if (await IsMessageWritingDisabled(data.User,
                                PreWriteCheckupResponse.CanWrite))
                            {
                                break;
                            }

                            // Caches are dropped before navigating, so the lists reload fresh on
                            // return.
                            await DropCache();

                            if (data.User == null)
                                return;

                            ProfilePage profilePage = new ProfilePage(data);

                            // When a message is sent or the user is blocked from the profile,
                            // QuickiePage reloads if it currently shows this member. Blocking also
                            // removes the thread through ThreadCallbackDataHelper.
                            profilePage.MessageSent += async () =>
                            {
                                await QuickiePage.ReloadIfCurrentMemberMatches(
                                    data.User.Id);
                            };

                            profilePage.UserBlocked += async (userId) =>
                            {
                                await QuickiePage.ReloadIfCurrentMemberMatches(
                                    data.User.Id);

                                await ThreadCallbackDataHelper.DeleteCallback(
                                    data.ThreadId, this.Navigation);
                            };

                            // The thread and its user are marked as read locally before the
                            // profile is pushed.
                            data.IsNew = false;
                            data.User.IsNew = false;

                            await this.Navigation.PushAsync(profilePage);
                            break;
                        }
                    case SelectionMode.Multiple:
                        {
                            if (_toolbar == null) break;

                            var count = List.Count(x => x.IsSelected);

                            // Caps the selection at 30. With 30 rows selected, tapping a 31st
                            // shows an alert and leaves it unselected, but tapping an already
                            // selected row deselects it and the total drops to 29.
                            if (count >= 30 && !data.IsSelected)
                            {
                                await DisplayAlert(
                                    Translation.T("Klaida"),
                                    Translation.T(
                                        "Galima pasirinkti iki 30 žinučių."),
                                    Translation.T("Gerai"));
                                break;
                            }

                            data.IsSelected = !data.IsSelected;
                            count = List.Count(x => x.IsSelected);

                            _toolbarViewModel.UpdateTotal(count);
                            break;
                        }
                }
            }
            catch (Exception exception)
            {
                Reports.Exception(exception);
            }
        }

        /// <summary>
        /// Creates the three header views used by _UpdateHeader and NoResults: the filter status
        /// view, the Quickie suggestion and the unread-requests suggestion.
        /// </summary>
        private void _CreateHeaderElements(RouteParams currentFilter)
        {
            if (_filterStatusCellView == null &&
                GetType() == typeof(ChatsPage) ||
                GetType() == typeof(RequestsPage))
            {
                _filterStatusCellView = new MessagesFilterView(() =>
                {
                }, async () =>
                {
                    // Clearing the filter reloads this page, then updates all tabs of the parent
                    // MainPage and refreshes the badges, so the other tabs stop using the old
                    // filter.
                    Router.ResetFilter(FilterPrefix());
                    await Update(true, true);

                    var parent = this.Parent as MainPage;
                    if (parent != null)
                        await parent.UpdateAll();

                    await InstallationModel.UpdateBadges(
                        resetUpdatedAt: true,
                        BadgeScope.Messages);
                });
            }

            // When the page sits inside a MainPage, the Quickie suggestion switches that MainPage
            // to its Quickie tab.
            Action tabChanger = async () =>
            {
                var parent = this.Parent as MainPage;
                if (parent != null)
                {
                    parent.OpenQuickieTab();
                }
                else
                {
                    if (this.Parent is Pages.MainPage rootMainPage)
                    {
                        await this.Navigation.PushAsync(
                            new MainPage(typeof(QuickiePage)));
                        this.Navigation.RemovePage(
                            this.Navigation.NavigationStack[0]);
                    }
                }
            };

            _quickieSuggestionCellView =
                new QuickieSuggestionCellView(tabChanger);

            // Toggles the "type" filter between "UnreadRequests" and "Requests". The direction
            // comes from currentFilter captured at construction, not from the filter at the time
            // of the tap.
            _unreadMessagesSuggestionCellView =
                new UnreadMessagesSuggestionCellView(
                    currentFilter.Get<string>("type") == "UnreadRequests",
                    async () =>
                    {
                        var newFilter = new RouteParams();
                        if (currentFilter.Get<string>("type")
                            == "UnreadRequests")
                        {
                            newFilter.Set("type", "Requests");
                        }
                        else
                        {
                            newFilter.Set("type", "UnreadRequests");
                        }

                        Router.SetFilter("Message", newFilter);
                        await Update(true, true);
                    });
        }

        /// <summary>
        /// Rebuilds the list header. The filter view is refreshed for every page, but the rest runs
        /// only for the first page (CurrentPage 0). hasCustomSuggestion is null when List is null,
        /// and in that case the Quickie suggestion stays hidden.
        /// </summary>
        private void _UpdateHeader(ThreadListPaginator data)
        {
            // Update header
            if (data == null) return;

            bool? hasCustomSuggestion = List?.Any(x =>
                x.GetType() == typeof(ThreadCustomSuggestionListItem));

            _filterStatusCellView?.Update(Router.Filter(FilterPrefix()));

            if (data.CurrentPage != 0) return;

            // Hide last seen message badge
            if (_unreadMessagesSuggestionCellView != null)
                _unreadMessagesSuggestionCellView.IsVisible = false;

            // Update filter views
            var isQuickieCellViewVisible =
                Paginator?.GameCount >= 8 &&
                _filterStatusCellView != null &&
                _filterStatusCellView.IsVisible == false &&
                hasCustomSuggestion.HasValue && hasCustomSuggestion.Value == false &&
                GetType() != typeof(ChatsPage) &&
                GetType() != typeof(RequestsPage);

            if (_quickieSuggestionCellView != null)
                _quickieSuggestionCellView.IsVisible = isQuickieCellViewVisible;

            // Header views are stacked in a fixed order: filter status, unread suggestion, Quickie
            // suggestion, then the optional notice, then any subclass additions.
            var headerCollection = new StackLayout();

            if (_filterStatusCellView != null &&
                _filterStatusCellView.IsVisible)
                headerCollection.Children.Add(_filterStatusCellView);
            if (_unreadMessagesSuggestionCellView != null &&
                _unreadMessagesSuggestionCellView.IsVisible)
                headerCollection.Children.Add(_unreadMessagesSuggestionCellView);
            if (_quickieSuggestionCellView != null &&
                _quickieSuggestionCellView.IsVisible)
                headerCollection.Children.Add(_quickieSuggestionCellView);

            var filter = Router.Filter(FilterPrefix());

            // The notice needs all of: a "rimti" key in the current filter, RequestsPage,
            // PropertyStorage.Sex equal to 1, no active message filter, and at least 10 rows in
            // the stored page. Its button replaces the whole "Message" filter with rimti=true and
            // reloads this page and the sibling tabs.
            if (filter.ContainsKey("rimti"))
            {
                if (GetType() == typeof(RequestsPage))
                {
                    if (PropertyStorage.Sex == 1 &&
                        Router.Filter(FilterPrefix()).IsMessageFilterActive() == false &&
                        Paginator?.List?.Count >= 10)
                    {
                        headerCollection.Children.Add(
                            new NoticeView(
                                Translation.T(
                                    "Ieškantys ilgalaikių santykių"),
                        Translation.T("Rodyti"), async () => {
                            var newFilter = new RouteParams();
                            newFilter.Set("rimti", true);
                            Router.SetFilter("Message", newFilter);
                            await Update(true, true);

                            var parent = this.Parent as MainPage;
                            if (parent != null)
                                await parent.UpdateAll();

                            await InstallationModel.UpdateBadges(
                                resetUpdatedAt: true,
                                BadgeScope.Messages);
                        }));
                    }
                }
            }

            // Subclasses can add their own views before the layout is wrapped and set as the
            // header.
            UpdateCustomCollectionHeaderView(headerCollection);

            CollectionListView.Header =
                BugFixHelper.BugFix43236(headerCollection);
        }

        /// <summary>
        /// Extension point called at the end of _UpdateHeader with the header layout still open for
        /// additions; the base version adds nothing.
        /// </summary>
        protected virtual void UpdateCustomCollectionHeaderView(
            StackLayout layout)
        {
            // Do nothing
        }

        /// <summary>
        /// Reports whether newer threads exist by comparing the server's newest thread id with
        /// PropertyStorage.LastThreadId, and stores the new id either way. For example, stored "A"
        /// and received "B" returns true, saves "B" and flags ChatsPage for reload; a second call
        /// that again receives "B" returns false. Being offline, a missing or empty response,
        /// cancellation or any error returns false, and errors are also reported.
        /// </summary>
        protected override async Task<bool> Updatable()
        {
            try
            {
                if (Connectivity.IsConnected == false)
                    return false;

                var response = await MessageModel.NewestThreadId(
                    Router.Filter(FilterPrefix()));
                if (response == null)
                    return false;

                if (string.IsNullOrEmpty(response.Data))
                    return false;

                var isTheSame = response.Data ==
                    PropertyStorage.LastThreadId;

                PropertyStorage.LastThreadId = response.Data;

                if (isTheSame == false)
                {
                    PropertyStorage.SetShouldReloadPage(
                        typeof(ChatsPage));
                }

                return isTheSame == false;
            }
            catch (TaskCanceledException)
            {
                return false;
            }
            catch (OperationCanceledException)
            {
                return false;
            }
            catch (Exception exception)
            {
                Reports.Exception(exception);
                return false;
            }
        }

        /// <summary>
        /// Key under which this page's filter is stored in Router; it is also the literal "Message"
        /// used directly elsewhere in this class.
        /// </summary>
        protected override string FilterPrefix()
        {
            return "Message";
        }

        /// <summary>
        /// ChatsPage and RequestsPage get their own empty-state text and subtext; every other page
        /// gets a single line with no subtext.
        /// </summary>
        protected override View EmptyView()
        {
            var type = this.GetType();

            if (type == typeof(ChatsPage))
            {
                return NoResults(
                    text: Translation.T("Susirašinėjimų nėra."),
                    subText: Translation.T(
                        "Šioje skiltyje rodomi tavo susirašinėjimai su " +
                        "kitais nariais."));
            }
            else if (type == typeof(RequestsPage))
            {
                return NoResults(
                    text: Translation.T("Užklausų nėra."),
                    subText: Translation.T(
                        "\"Užklausose\" rasi naujų, su tavimi susipažinti " +
                        "norinčių, narių žinutes. Jei nariui atrašysi, " +
                        "žinutės persikels į \"Susirašinėjimai\"."));
            }
            else
            {
                return NoResults(
                    text: Translation.T("Žinučių nėra."));
            }
        }

        /// <summary>
        /// Builds the empty state. For ChatsPage and RequestsPage the filter status view is placed
        /// inside it and refreshed, so the filter can still be cleared when nothing matches. With a
        /// subtext, the subtext goes in the first text slot of NoticeImageView and the text in the
        /// second; without one, the text alone goes in the first slot.
        /// </summary>
        protected View NoResults(string text, string subText = null)
        {
            var type = this.GetType();

            var content = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            if (_filterStatusCellView != null)
            {
                if (type == typeof(ChatsPage) ||
                    type == typeof(RequestsPage))
                {
                    content.Children.Add(_filterStatusCellView);
                    _filterStatusCellView.Update(
                        Router.Filter(FilterPrefix()));
                }
            }

            if (subText == null)
            {
                return NoticeImageView(
                        PropertyStorage.IsDarkModeEnabled ?
                            "ico_message_large.png" :
                            "ico_message_large_white.png",
                        text, null, null, _AppendButtons(), content);
            }

            return NoticeImageView(
                    PropertyStorage.IsDarkModeEnabled ?
                        "ico_message_large.png" :
                        "ico_message_large_white.png",
                    subText, text, null, _AppendButtons(), content);
        }

        /// <summary>
        /// The button to turn off the filter appears only when the filter contains "fromfilter" and
        /// the page is neither ChatsPage nor RequestsPage; otherwise an empty layout is returned.
        /// </summary>
        private StackLayout _AppendButtons()
        {
            var type = this.GetType();

            var filter = Router.Filter(FilterPrefix());
            if (!filter.ContainsKey("fromfilter") ||
                type == typeof(ChatsPage) ||
                type == typeof(RequestsPage))
            {
                return new StackLayout();
            }

            var buttonsContainer = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            buttonsContainer.Children.Add(AppButton.Primary(
                Translation.T("Išjungti filtrą"),
                async (object sender, EventArgs args) =>
                {
                    // Offline taps show an alert and change nothing. Online taps clear the local
                    // filter, turn the filter off on the server, flag QuickiePage for reload if
                    // this is another page, and reload this one.
                    if (Connectivity.IsConnected == false)
                    {
                        await DisplayNoInternetAlert();
                        return;
                    }

                    Router.ResetFilter(FilterPrefix());
                    await MessageModel.TurnOffFilter();

                    if (type != typeof(QuickiePage))
                    {
                        PropertyStorage.SetShouldReloadPage(typeof(QuickiePage));
                    }

                    await Update(true, true);
                }, null, FontAttributes.None, "ButtonPrimary", type,
                "Išjungti filtrą", 1000));

            return buttonsContainer;
        }

        /// <summary>
        /// Shared body of hide and delete. Thread ids are collected before the rows are removed and
        /// then passed to the callback. The page then returns to single mode, which restores
        /// suggestion and banner rows, reloads if no rows remain, and drops the caches.
        /// </summary>
        private async Task _RemoveSelectedItems(
            Action<List<long>> callback)
        {
            var original = List.Where(
                x => x.IsSelected);
            var selectedIds = original.Select(x => x.ThreadId).ToList();

            var selectedItemsToRemove = List.Where(
                x => x.IsSelected).ToList();

            foreach (var item in selectedItemsToRemove)
            {
                List.Remove(item);
            }

            callback(selectedIds);

            ChangeSelectionMode(SelectionMode.Single);

            if (List.Count == 0)
            {
                await Update(true, true);
            }

            await DropCache();
        }

        /// <summary>
        /// Hides the selected threads on the server, then lets QuickiePage reload if it shows one
        /// of them.
        /// </summary>
        protected async Task HideSelectedItems()
        {
            await _RemoveSelectedItems(async (ids) =>
            {
                await MessageModel.HideMany(ids);

                await QuickiePage.ReloadIfCurrentThreadMatches(ids);
            });
        }

        /// <summary>
        /// Same flow as HideSelectedItems but removes the threads through MessageModel.RemoveMany.
        /// </summary>
        protected async Task DeleteSelectedItems()
        {
            await _RemoveSelectedItems(async (ids) =>
            {
                await MessageModel.RemoveMany(ids);

                await QuickiePage.ReloadIfCurrentThreadMatches(ids);
            });
        }

        /// <summary>
        /// Toggle passed to the toolbar; flips between single and multiple mode on the main thread.
        /// </summary>
        protected void ChangeSelectionMode()
        {
            ExtendedMainThread.BeginInvokeOnMainThread(() =>
            {
                ChangeSelectionMode(CollectionViewSelectionMode ==
                    SelectionMode.Multiple ?
                        SelectionMode.Single : SelectionMode.Multiple);
            });
        }

        /// <summary>
        /// Does nothing if the mode is already set. Entering multiple mode tells the parent
        /// MainPage, relabels the toolbar item as cancel, shows the bulk toolbar (its first flag is
        /// false when the "archyvas" filter is set) with the current count, and removes the
        /// EroClub, suggestion and banner rows from this page only. Leaving it clears every
        /// selection, restores the toolbar item, hides the bulk toolbar, and re-adds the extra rows
        /// before rebuilding the header.
        /// </summary>
        protected void ChangeSelectionMode(SelectionMode mode)
        {
            if (CollectionViewSelectionMode == mode)
                return;

            if (mode == SelectionMode.Multiple)
            {
                var parent = this.Parent as MainPage;
                parent?.EnterSelectionMode();

                _toolbar.UpdateSwitchSelectModeToolbarItem(null,
                    _toolbarItemCancel);

                // Check if archived
                var rParams = Router.Filter(FilterPrefix());
                var isArchived = rParams.Get<bool>("archyvas");

                _toolbarViewModel.Show(isArchived == false, true);

                var count = List.Count(x => x.IsSelected);
                _toolbarViewModel.UpdateTotal(count);

                CollectionViewSelectionMode = SelectionMode.Multiple;

                _RemoveItem(typeof(ThreadEroClubMessageListItem));
                _RemoveItem(typeof(ThreadCustomSuggestionListItem));
                _RemoveItem(typeof(ThreadAdBannerListItem));
            }
            else if (mode == SelectionMode.Single)
            {
                var parent = this.Parent as MainPage;
                parent?.LeaveSelectionMode();

                List.Where(x => x.IsSelected).ToList().ForEach(x =>
                {
                    x.IsSelected = false;
                });

                // The toolbar item is restored only when the toolbar has a Selector label. iOS
                // shows an icon matching dark mode, while other platforms show the Selector text
                // as a secondary item.
                if (!string.IsNullOrEmpty(_toolbar.Selector))
                {
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        var icon = PropertyStorage.IsDarkModeEnabled ?
                            "ico_delete_message_white.png" :
                            "ico_delete_message.png";

                        _toolbar.UpdateSwitchSelectModeToolbarItem((ImageSource)icon, string.Empty);
                    }
                    else
                    {
                        _toolbar.UpdateSwitchSelectModeToolbarItem(null,
                            _toolbar.Selector,
                            order: ToolbarItemOrder.Secondary);
                    }
                }

                _toolbarViewModel.Hide();

                // The header is cleared before the extra rows are restored; _UpdateHeader at the
                // end sets it again.
                this.CollectionListView.Header = null;
                CollectionViewSelectionMode = SelectionMode.Single;

                if (Paginator != null)
                {
                    _RestoreCustomSuggestion(Paginator);
                    _RestoreEroClub(Paginator);
                    _RestoreAdBanner(Paginator);
                }

                _UpdateHeader(Paginator);
            }
        }

        /// <summary>
        /// Saves the Ids of selected rows, runs the callback that may replace or extend List, then
        /// reselects rows by Id. This keeps the selection across loading a further page while in
        /// multiple mode.
        /// </summary>
        private void _KeepSelectedItems(Action updateCallback)
        {
            var selectedItems = List != null ? (List.Where(x => x.IsSelected)
                .Select(x => x.Id).ToList()) : new List<long>();

            updateCallback();

            if (List == null) return;

            foreach (var item in List.Where(x => selectedItems.Contains(x.Id) && !x.IsSelected))
            {
                item.IsSelected = true;
            }
        }

        /// <summary>
        /// Resets paging to page 0 with PerPage rows, then queues an update of all MainPage tabs
        /// when hosted in one, and a badge refresh in every case.
        /// </summary>
        private void SetParamsBeforeRequest()
        {
            Request.Params.Set("page", 0);
            Request.Params.Set("perpage", PerPage.ToString());

            var parent = this.Parent;

            var mainPage = parent as MainPage;
            if (mainPage != null)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await mainPage.UpdateAll();
                });
            }

            Device.BeginInvokeOnMainThread(async () =>
            {
                await InstallationModel.UpdateBadges(
                    resetUpdatedAt: true,
                    BadgeScope.Messages);
            });
        }

        /// <summary>
        /// Ads show when the All flag is set, or when the ThreadList flag is set and the page holds
        /// at least 2 items.
        /// </summary>
        private bool _IsAdEnabled(ThreadListPaginator data)
        {
            return PropertyStorage.AdsVisibility.HasFlag(AdsVisibility.All) ||
                (PropertyStorage.AdsVisibility.HasFlag(
                    AdsVisibility.ThreadList) &&
                    data != null && data.List != null &&
                    data.List.Count >= 2);
        }

        /// <summary>
        /// The Restore variants insert into the live List after selection mode removed the extra
        /// rows. The Add variants insert into the incoming page before it is displayed. Both need a
        /// non-null Title on the EroClub message.
        /// </summary>
        private void _RestoreEroClub(ThreadListPaginator data)
        {
            if (data.EroClubMessage != null && data.EroClubMessage.Title != null)
            {
                List.Insert(0, data.EroClubMessage);
            }
        }

        private void _AddEroClub(ThreadListPaginator data)
        {
            if (data.EroClubMessage != null && data.EroClubMessage.Title != null)
            {
                data.List.Insert(0, data.EroClubMessage);
            }
        }

        /// <summary>
        /// The banner is added only when the page has more than IndexOfAdBanner items. With 3 items
        /// it lands at index 2, between the second and third; with exactly 2 items no banner is
        /// added.
        /// </summary>
        private void _AddAdBanner(ThreadListPaginator data)
        {
            if (_IsAdEnabled(data) == false)
                return;

            if (data.List.Count > IndexOfAdBanner)
            {
                data.List.Insert(IndexOfAdBanner, 
                    new ThreadAdBannerListItem());
            }
        }

        private void _RestoreAdBanner(ThreadListPaginator data)
        {
            if (_IsAdEnabled(data) == false)
                return;

            if (List.Count > IndexOfAdBanner)
            {
                List.Insert(IndexOfAdBanner, 
                    new ThreadAdBannerListItem());
            }
        }

        /// <summary>
        /// The custom suggestion goes to the top only when no item on the page is new, so unread
        /// threads are never pushed down by it.
        /// </summary>
        private void _AddCustomSuggestion(ThreadListPaginator data)
        {
            if (data.CustomSuggestion != null)
            {
                if (data.List.All(x => x.IsNew == false))
                    data.List.Insert(0, data.CustomSuggestion);
            }
        }

        private void _RestoreCustomSuggestion(ThreadListPaginator data)
        {
            if (data.CustomSuggestion != null &&
                    data.List.Count > 0)
            {
                if (data.List.All(x => x.IsNew == false))
                    List.Insert(0, data.CustomSuggestion);
            }
        }

        /// <summary>
        /// When insideAllPages is set and the parent is a MainPage, every BasePage tab, including
        /// this one, loses its rows of the target type. This is used when a dismissed EroClub or
        /// suggestion row must disappear everywhere.
        /// </summary>
        private void _RemoveItem(Type target, bool insideAllPages = false)
        {
            if (insideAllPages && this.Parent is MainPage parent)
            {
                // Without a MainPage parent, only this page's list is updated.

                foreach (var child in parent.Children)
                {
                    var page = child as BasePage;
                    if (page != null)
                    {
                        var removedItems = page.List?.Where(
                            x => x.GetType() == target).ToList();
                        if (removedItems != null && removedItems.Any())
                        {
                            foreach (var item in removedItems)
                            {
                                page.List?.Remove(item);
                            }
                        }
                    }
                }
            }
            else
            {
                var removedItems = List?.Where(
                    x => x.GetType() == target).ToList();
                if (removedItems == null || !removedItems.Any())
                    return;

                foreach (var item in removedItems)
                {
                    List?.Remove(item);
                }
            }
        }

        /// <summary>
        /// Scrolls to the top and resets the paging parameters like SetParamsBeforeRequest, but
        /// without refreshing the MainPage tabs or the badges.
        /// </summary>
        public void ResetPage()
        {
            CollectionListView?.ScrollTo(0, -1, ScrollToPosition.MakeVisible, true);
            Request.Params.Set("page", 0);
            Request.Params.Set("perpage", PerPage.ToString());
        }
    }
}
