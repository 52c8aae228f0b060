/*
 * Builds a paginated, pull-to-refresh list page on top of a JSON content page. ContentCallback
 * validates the received container, and PaginatorCallback stores the page flags. The first page,
 * or a page with no results, rebuilds the view through ListViewContent; later pages are appended
 * to List by ListViewDataCallback. ListTemplate builds a fresh CollectionView, seeds List from the
 * current Paginator, and wraps it with header, footer, empty or preloader view, a scroll-to-top
 * button and a RefreshView in an AbsoluteLayout. Scrolling near the end triggers ThresholdReached,
 * which sets the page parameter to NextPage and calls Sync, whose data comes back through
 * ContentCallback.
 */
using Common.DataModels;
using Common.Extensions;
using Common.Helpers;
using Common.Models;
using Common.Models.Route;
using Common.Models.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using static Common.Models.UI;

namespace Common.Pages
{
    /// <summary>
    /// Shorthand for pages whose paginator type is plain IGenericPaginator&lt;T&gt;.
    /// </summary>
    public class GenericBaseListPage<T> : GenericBaseListPage<T, IGenericPaginator<T>> where T : class
    {
        protected GenericBaseListPage(RouteRequest req) : base(req)
        {
        }
    }

    public class GenericBaseListPage<T, TP> : GenericJsonContentPage<GenericContainer<TP>>, IScrollablePage
        where T : class
        where TP : IGenericPaginator<T>
    {
        // Main view to show content
        protected CollectionView CollectionListView;

        // Handlers refresh view
        private RefreshView _refreshView;

        // footer view
        private StackLayout _footerView;

        /// <summary>
        /// Whichever of the preloader view or EmptyView is currently the CollectionView's empty
        /// view; the refresh command hides it during a pull and shows it again afterwards.
        /// </summary>
        private View _preloaderView;

        // Preloader for threshold
        private readonly StackLayout _preloader = PreloaderStackLayout();
        /// <summary>
        /// One label instance reused by FooterTemplate and ThresholdReached, so it is moved between
        /// footer layouts and keeps any rotation once set.
        /// </summary>
        private readonly Label _endOfListMessage = PrimaryLabel("MESSAGE_END_OF_THE_LIST");
        /// <summary>
        /// The collection bound to the CollectionView; it is recreated on every ListTemplate call
        /// and is null before the first one.
        /// </summary>
        public ObservableCollection<T> List { get; private set; }

        // Last paginator loaded
        protected TP Paginator { get; set; }

        // Callback type at sync
        protected ContentCallbackType ContentCallbackType { get; set; }

        /// <summary>
        /// The four page flags are copied from the last paginator in PaginatorCallback, except when
        /// that paginator has no results. They drive end-of-list handling and the page number that
        /// ThresholdReached requests.
        /// </summary>
        protected bool HasPreviousPage { get; set; }

        protected bool HasNextPage { get; set; }

        protected long PreviousPage { get; set; }

        protected long NextPage { get; set; }

        // Refresh view 
        protected RefreshView RefreshView => _refreshView;

        /// <summary>
        /// When true, the end-of-list label is shown after the last page, but only if earlier pages
        /// exist.
        /// </summary>
        protected bool IsEndOfListMessageEnabled { get; set; }

        /// <summary>
        /// With SelectionMode.None no SelectionChanged handler is attached in ListTemplate, so
        /// ItemTappedCallback is never raised.
        /// </summary>
        protected SelectionMode CollectionViewSelectionMode { get; set; } = SelectionMode.None;

        // time of execution item tapped call 
        protected long ItemTappedExecutedAt { get; set; }

        /// <summary>
        /// A DateTime tick is 100 ns, so 10,000,000 ticks is one second: true once at least a
        /// second has passed since ItemTappedExecutedAt.
        /// </summary>
        protected bool CanExecuteItemTapped => DateTime.Now.Ticks - ItemTappedExecutedAt >= 10000000;

        protected GenericBaseListPage(RouteRequest req) : base(req)
        {
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (!NavigationHelper.ValidatesOnAppearing(Navigation, this, Request))
            {
                return;
            }

            // Reapplies the layout workarounds each time the page appears again, but only after
            // navigation validation passes.
            BugFix();
        }


        /// <summary>
        /// Both paths return a completed task. Overrides receive each message from the
        /// NotifyLayoutView created in ListViewContent and can filter on NotifyKey.
        /// </summary>
        protected virtual Task NotifyCallbackData(CometMessage data)
        {
            if (data.MessageType != NotifyKey())
            {
                return Task.CompletedTask;
            }

            return Task.CompletedTask;
        }

        protected virtual NotifyLayoutPosition NotifyCallbackPosition()
        {
            return NotifyLayoutPosition.Bottom;
        }

        protected virtual string NotifyKey()
        {
            return null;
        }

        public void ScrollToTop()
        {
            try
            {
                if (CollectionListView == null)
                {
                    return;
                }

                // Index 0 with group index -1 scrolls to the first ungrouped item; the catch
                // swallows the exception thrown when no such item exists.
                CollectionListView.ScrollTo(0, -1, ScrollToPosition.MakeVisible);
            }
            catch
            {
                // Not found exception
            }
        }

        /// <summary>
        /// clearData true hides the footer, resets the page parameter to 0 and empties List before
        /// the base update; false keeps the loaded items.
        /// </summary>
        public Task Update(bool force = false, bool clearData = true)
        {
            if (clearData)
            {
                ResetListViewUpdate();
            }
            return base.Update(force);
        }

        protected override void BeforeShouldReload()
        {
            // Clear all when ShouldReload performed
            ResetListViewUpdate();
        }

        /// <summary>
        /// Shows or hides the footer that holds the preloader and the end message; a reset hides it
        /// and AfterReload shows it again.
        /// </summary>
        protected virtual void BeforeReload(bool visible = false)
        {
            if (_footerView != null)
            {
                _footerView.IsVisible = visible;
            }
        }

        protected virtual void AfterReload()
        {
            BeforeReload(true);
        }

        // Reset list when refresh requested
        protected virtual void ResetListViewUpdate()
        {
            // hid footer
            BeforeReload();

            // Reset page to zero
            Request.Params.Set("page", 0, true);

            // clear observableCollection
            List?.SafeClear(CollectionListView);
        }

        /// <summary>
        /// Rejects null data and failed user validation. When LocationAvailable returns false, it
        /// shows NoLocationContent before rejecting.
        /// </summary>
        protected async Task<bool> IsContentCallbackValid(GenericContainer<TP> data)
        {
            // Null data
            if (data == null)
            {
                return false;
            }

            if (!await IsContentCallbackValid(data.User))
            {
                return false;
            }

            if (!LocationAvailable())
            {
                NoLocationContent();
                return false;
            }

            return true;
        }

        protected override async Task ContentCallback(GenericContainer<TP> data, ContentCallbackType type = ContentCallbackType.Default)
        {
            if (data == null)
            {
                // A null container still rebuilds the page, with EmptyView instead of the
                // preloader, rather than keeping the old content.
                ListViewContent();
                return;
            }

            if (!await IsContentCallbackValid(data))
            {
                return;
            }

            if (data.Data != null)
            {
                // Check member container
                if (data.Data.Member != null)
                {
                    MemberCallback(data.Data.Member);
                }

                PaginatorCallback(data.Data, type);
            }
            else
            {
                // A container without paginator data rebuilds the page with the preloader as the
                // empty view.
                ListViewContent(true);
            }
        }

        protected virtual void MemberCallback(MemberListItem item)
        {
            // No action
        }

        /// <summary>
        /// No results means a first page (no previous page) with a null or empty list; an empty
        /// later page does not count.
        /// </summary>
        protected virtual bool PaginatorCallbackNoResults(TP data)
        {
            // No results adjusted
            return !data.HasPreviousPage && (data.List == null || !data.List.Any());
        }

        protected virtual void PaginatorCallback(TP data, ContentCallbackType type = ContentCallbackType.Default)
        {
            // Stored before the check because ListTemplate, reached through ListViewContent, seeds
            // List from Paginator.List.
            Paginator = data;

            // No results
            if (PaginatorCallbackNoResults(data))
            {
                ListViewContent();
                return;
            }

            ContentCallbackType = type;
            HasPreviousPage = data.HasPreviousPage;
            HasNextPage = data.HasNextPage;
            PreviousPage = data.PreviousPage;
            NextPage = data.NextPage;

            // Reset page when this was called at before page
            if (data.HasPreviousPage)
            {
                // A page with a previous page continues the list, so its items are appended to the
                // existing List. A first page rebuilds the whole view instead.
                ListViewDataCallback();
            }
            else
            {
                ListViewContent(true);
            }

            BugFix();
        }

        // Override if check location is not necessary
        protected virtual bool LocationAvailable()
        {
            return true;
        }

        protected virtual void NoLocationContent()
        {
            // No action
        }

        protected virtual Task ItemTappedCallback(T data, IGenericPaginator<T> list)
        {
            return Task.CompletedTask;
        }

        protected virtual View Prepend()
        {
            return new StackLayout();
        }

        protected virtual View Append()
        {
            return new StackLayout();
        }

        protected virtual DataTemplate GroupHeaderTemplate()
        {
            return null;
        }

        protected virtual DataTemplate GroupFooterTemplate()
        {
            return null;
        }

        /// <summary>
        /// Every concrete page must override this; ListTemplate calls it on each rebuild to set the
        /// ItemTemplate.
        /// </summary>
        protected virtual DataTemplate DataTemplate(CollectionView view)
        {
            throw new System.Exception("DataTemplate not overridden.");
        }

        /// <summary>
        /// Adds the current Paginator's items to List one at a time, so the CollectionView gets
        /// incremental inserts instead of a reset. AfterReload shows the footer before appending
        /// when List already has items, and again afterwards.
        /// </summary>
        protected virtual void ListViewDataCallback()
        {
            if (List == null)
            {
                return;
            }

            if (List.Any())
            {
                AfterReload();
            }

            if (Paginator?.List == null)
            {
                return;
            }

            if (!Paginator.List.Any())
            {
                return;
            }

            foreach (var item in Paginator.List)
            {
                List.Add((T)item);
            }

            AfterReload();
        }

        /// <summary>
        /// Replaces the whole page Content. A new list template, wrapped by ListLayoutTemplate,
        /// goes inside a NotifyLayoutView keyed by NotifyKey, with a DebugLogLayoutView around that
        /// when debug logging is on. preloader picks the preloader view over EmptyView as the empty
        /// view.
        /// </summary>
        protected virtual void ListViewContent(bool preloader = false)
        {
            var template = ListLayoutTemplate(ListTemplate(preloader));
            var notifyView = new NotifyLayoutView(this, template, NotifyKey(), async (message) =>
            {
                await NotifyCallbackData(message);
            }, ContentCallbackType, NotifyCallbackPosition());
            if (Settings.IsDebugLogEnabled)
            {
                Content = new DebugLogLayoutView(notifyView, GetType());
            }
            else
            {
                Content = notifyView;
            }
        }

        protected virtual bool Rotated()
        {
            return false;
        }

        /// <summary>
        /// Swaps the params of the existing Request in place and returns that same instance.
        /// </summary>
        protected RouteRequest UpdateRouteRequestParams(RouteParams param)
        {
            Request.Params = param;
            return Request;
        }

        /// <summary>
        /// The CollectionView header.
        /// </summary>
        protected virtual View HeaderTemplate()
        {
            return null;
        }

        /// <summary>
        /// Rotated pages turn the whole collection by 180 degrees; turning the end label 180
        /// degrees again inside it makes it read upright.
        /// </summary>
        protected virtual StackLayout FooterTemplate(bool rotated)
        {
            if (rotated)
            {
                _endOfListMessage.FlowDirection = FlowDirection.RightToLeft;
                _endOfListMessage.Rotation = 180;
            }

            var layout = new StackLayout { Spacing = 0 };
            layout.HorizontalOptions = LayoutOptions.FillAndExpand;
            layout.Children.Add(_preloader);
            layout.Children.Add(_endOfListMessage);

            return layout;
        }


        /// <summary>
        /// Returns custom collection view layout.
        /// Use it to create a custom native layout if needed.
        /// </summary>
        protected virtual CollectionView CustomCollectionView(CollectionView layout)
        {
            return layout;
        }

        protected virtual View ListLayoutTemplate(View content)
        {
            return content;
        }

        protected virtual View EmptyView()
        {
            return NoResultsView();
        }

        /// <summary>
        /// Determines the time when request to load new additional
        /// items after scrolled is called.
        /// </summary>
        protected virtual int RemainingItemsThreshold()
        {
            // Example: with Settings.PerPage 20, the next page is requested once 10 items remain
            // past the visible ones.
            return Settings.PerPage / 2;
        }

        /// <summary>
        /// Until https://github.com/xamarin/Xamarin.Forms/issues/6022 is done...
        /// </summary>
        protected virtual StackLayout UpdateCustomCollectionListViewHeader(StackLayout layout)
        {
            return layout;
        }

        protected virtual StackLayout UpdateCustomCollectionListViewFooter(StackLayout layout)
        {
            return layout;
        }

        protected View CustomCollectionListViewHeader()
        {
            var header = HeaderTemplate();
            // Subclasses decorate an empty StackLayout first; HeaderTemplate's view, if any, is
            // added after their children.
            var layout = UpdateCustomCollectionListViewHeader(new StackLayout { Spacing = 0 });

            if (header != null)
            {
                layout.Children.Add(header);
            }

            return layout;
        }

        protected View CustomCollectionListViewFooter()
        {
            // the _footerView needs to be re-assigned. caching the view causes caching issue and not showing em
            _footerView = FooterTemplate(Rotated());
            var layout = UpdateCustomCollectionListViewFooter(new StackLayout { Spacing = 0 });

            if (_footerView != null)
            {
                layout.Children.Add(_footerView);
            }

            return layout;
        }

        protected View ListTemplate(bool preloader = false)
        {
            // A new CollectionView is created on every call; CustomCollectionView may replace its
            // layout, as the grid page does.
            CollectionListView = CustomCollectionView(new CollectionView
            {
                ItemSizingStrategy = ItemSizingStrategy.MeasureAllItems,
                SelectionMode = CollectionViewSelectionMode,
                RemainingItemsThreshold = RemainingItemsThreshold(),
                BackgroundColor = StyleKit.ContentBackgroundColor
            });
            BugFixHelper.BugFix44427(CollectionListView);

            // Use observable collection
            List = Paginator?.List != null && Paginator.List.Any() ? new TrulyObservableCollection<T>(Paginator.List) : new TrulyObservableCollection<T>();
            // Registers List for collection synchronization: each time the binding engine reads or
            // writes it, the access runs inside a lock on the collection itself.
            BindingBase.EnableCollectionSynchronization(List, null, (col, context, accessMethod, writeAccess) =>
            {
                lock (col)
                {
                    accessMethod?.Invoke();
                }
            });

            if (!CollectionListView.IsGrouped)
            {
                BugFixHelper.BugFix41584(CollectionListView, List);
            }

            var rotated = Rotated();
            // A rotated page shows the list upside down with reversed flow; the empty or preloader
            // view and the end label are rotated back by their builders.
            if (rotated)
            {
                CollectionListView.FlowDirection = FlowDirection.RightToLeft;
                CollectionListView.Rotation = 180;
            }

            CollectionListView.Header = CustomCollectionListViewHeader();
            CollectionListView.Footer = CustomCollectionListViewFooter();
            CollectionListView.GroupHeaderTemplate = GroupHeaderTemplate();
            CollectionListView.GroupFooterTemplate = GroupFooterTemplate();
            CollectionListView.ItemTemplate = DataTemplate(CollectionListView);

            // Bug fix https://github.com/xamarin/Xamarin.Forms/issues/14549
            _preloaderView = preloader ? _PreloaderView(rotated) : _EmptyView(rotated);
            CollectionListView.EmptyView = _preloaderView;
            // Near the end of the list, waits 300 ms on the main thread and then calls
            // ThresholdReached with the current footer. ThresholdReached decides between loading
            // NextPage and showing the end message.
            CollectionListView.RemainingItemsThresholdReachedCommand = SingleRunCommand.Create(() =>
            {
                ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                {
                    // Prevent app crash until AddRange INotifyCollectionChanged event is triggered
                    await ExtendedTask.Delay(300);

                    await ThresholdReached(_footerView, rotated);
                });
            });

            // Used by animated items
            CollectionListView.ChildAdded += (s, a) => OnChildAdded(s, a);

            // Scroll-to-top button: a down arrow turned 180 degrees. It stays hidden until the
            // first visible index exceeds 10, that is, from the 12th item on.
            var top = AppButton.CircleImage("ico_down.png", (sender, args) =>
            {
                try
                {
                    CollectionListView?.ScrollTo(0, -1, ScrollToPosition.MakeVisible);
                }
                catch
                {
                    // Not found exception
                }
            }, 30, 30, automationId: "ImageButton");
            top.IsVisible = false;
            top.Rotation = 180;
            CollectionListView.Scrolled += (sender, args) =>
            {
                top.IsVisible = args.FirstVisibleItemIndex > 10;
                OnScrolled();
            };
            if (CollectionListView.SelectionMode != SelectionMode.None)
            {
                // The selection is read and then cleared, so tapping the same item again raises
                // SelectionChanged again. The change raised by clearing has no selection and stops
                // at the null check.
                CollectionListView.SelectionChanged += (sender, args) =>
                {
                    // Bug https://github.com/xamarin/Xamarin.Forms/issues/10160
                    ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                    {
                        var data = (T)(args.CurrentSelection as IReadOnlyList<object>).FirstOrDefault();
                        if (data == null)
                        {
                            return;
                        }

                        CollectionListView.SelectedItem = null;

                        if (Paginator == null)
                        {
                            return;
                        }

                        // The callback gets a new paginator with the last page flags and a copy of
                        // every loaded item, not only the last page.
                        await ItemTappedCallback(data, new GenericPaginator<T>
                        {
                            Member = Paginator.Member,
                            HasNextPage = Paginator.HasNextPage,
                            HasPreviousPage = Paginator.HasPreviousPage,
                            List = List.ToList(),
                            NextPage = Paginator.NextPage,
                            PreviousPage = Paginator.PreviousPage
                        });
                    });
                };
            }

            // Three rows: Prepend sized to its content, the collection taking the remaining
            // height, and Append sized to its content.
            var content = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                ColumnSpacing = 0,
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                },
                Children =
                {
                    {Prepend(), 0, 0},
                    {CollectionListView, 0, 1},
                    {Append(), 0, 2}
                }
            };

            // Refresh view config
            _refreshView = new RefreshView
            {
                Content = content,
                Command = new Command(async () =>
                {
                    // Offline pulls are ignored, and IsRefreshing is cleared, so no spinner is
                    // left running.
                    if (!Connectivity.IsConnected)
                    {
                        _refreshView.IsRefreshing = false;
                        return;
                    }

                    // The empty or preloader view is hidden while the pull-to-refresh reload runs
                    // and shown again after it.
                    if (_preloaderView != null)
                    {
                        _preloaderView.IsVisible = false;
                    }

                    OnPulledToRefresh(_refreshView);

                    // Start refresh view
                    _refreshView.IsRefreshing = true;

                    // Hide end message and threshold preloader if visible
                    _endOfListMessage.IsVisible = _preloader.IsVisible = _footerView.IsVisible = false;

                    // Refresh content w/ focus status
                    await Update(true);

                    // Stop refresh view
                    _refreshView.IsRefreshing = false;

                    _footerView.IsVisible = true;

                    if (_preloaderView != null)
                    {
                        _preloaderView.IsVisible = true;
                    }
                })
            };

            BugFix();

            var layout = new AbsoluteLayout();

            // Proportional flags make the refresh view fill the whole layout. The button is
            // centred horizontally, 96% down on Android and 90% elsewhere, at its own size.
            AbsoluteLayout.SetLayoutBounds(
                _refreshView, new Rectangle(1, 1, 1, 1));
            AbsoluteLayout.SetLayoutFlags(
                _refreshView, AbsoluteLayoutFlags.All);

            AbsoluteLayout.SetLayoutBounds(
                top, new Rectangle(0.5, Device.RuntimePlatform == "Android" ? 0.96 : 0.90, top.Width, top.Height));
            AbsoluteLayout.SetLayoutFlags(
                top, AbsoluteLayoutFlags.PositionProportional);

            layout.Children.Add(_refreshView); // Child
            layout.Children.Add(top);

            return layout;
        }

        protected virtual void OnPulledToRefresh(RefreshView view)
        {
        }

        protected virtual void OnScrolled()
        {

        }
        protected virtual void OnChildAdded(object Sender, ElementEventArgs args)
        {
            return;
        }

        protected override void AfterContentCallback(GenericContainer<TP> data)
        {
            // On the last page, once items exist and nothing is loading, the threshold preloader
            // is hidden. The end message shows only when enabled and earlier pages exist. With no
            // next page the base handling is skipped in every case.
            if (!HasNextPage)
            {
                if (List == null || List.Count == 0 || IsLoading)
                {
                    return;
                }

                _preloader.IsVisible = false;
                _endOfListMessage.IsVisible = IsEndOfListMessageEnabled && HasPreviousPage;
                return;
            }

            base.AfterContentCallback(data);
        }

        protected async Task ThresholdReached(StackLayout layout = null, bool rotated = false)
        {
            // No more pages
            if (!HasNextPage)
            {
                // Without a next page, the given footer layout is emptied and gets only the end
                // message, and only when earlier pages exist.
                if (layout == null)
                {
                    return;
                }

                if (rotated)
                {
                    _endOfListMessage.FlowDirection = FlowDirection.RightToLeft;
                    _endOfListMessage.Rotation = 180;
                }

                if (layout.Children.Any())
                {
                    // Clear layout
                    layout.Children.Clear();
                }

                // Show end message only when there are previous pages.
                if (HasPreviousPage)
                {
                    layout.Children.Add(_endOfListMessage);
                }

                return;
            }

            // Block sync from other thread
            IsLoading = true;

            // Example: after page 1 arrives with NextPage 2, the first threshold sets page to 2
            // and syncs. A second threshold before the response finds page equal to NextPage and
            // returns.
            if (Request?.Params != null && Request.Params.ContainsKey("page"))
            {
                var page = Request.Params.Get("page");
                // Block duplicated call
                if (page != null && NextPage.Equals(System.Convert.ToInt64(page)))
                {
                    return;
                }
            }

            // Cancel because refreshing is taking place
            if (_refreshView != null && _refreshView.IsRefreshing)
            {
                return;
            }

            // The page parameter becomes NextPage before Sync, so the request asks for that page
            // and a repeat threshold is caught above.
            Request?.Params?.Set("page", NextPage, true);
            await Sync(Request);
        }

        protected void BugFix()
        {
            BugFixHelper.BugFix40307(CollectionListView);
            BugFixHelper.BugFix40345(_footerView, HasNextPage);
        }

        /// <summary>
        /// Rotated back on a rotated list so the preloader appears upright; _EmptyView below does
        /// the same for EmptyView.
        /// </summary>
        private View _PreloaderView(bool rotated = false)
        {
            var view = new PreloaderLayoutView();
            if (rotated)
            {
                view.Rotation = 180;
            }
            return view;
        }

        private View _EmptyView(bool rotated = false)
        {
            var view = EmptyView();
            if (rotated)
            {
                view.Rotation = 180;
            }
            return view;
        }
    }
}
