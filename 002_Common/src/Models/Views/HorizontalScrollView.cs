/*
 * Shows a page of members, photo-competition items or albums as a strip with two layouts: a
 * compact bar whose previous, center and next buttons move the selection one item at a time, and a
 * horizontally scrolling row of 60x60 thumbnails. Each public constructor turns the first page
 * into HorizontalScrollData, stores it with its neighbouring page numbers in _dataSource, and
 * draws the compact bar through _Content, passing four loader lambdas for its own item type.
 * Stepping past either end of the list, or pressing a page arrow in the thumbnail row, calls a
 * loader that shows a preloader, fetches that page through the shared RouteRequest, replaces
 * _dataSource and redraws the layout it came from. The selection is kept in _selected and reported
 * through _tapAction together with this view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using Common.DataModels;
using Common.Helpers;
using Common.Models.Route;
using Common.Models.Service;
using Xamarin.Forms;

namespace Common.Models.Views
{
    internal class HorizontalScrollView : StackLayout
    {
        /// <summary>
        /// Width and height, in device units, of the arrow and center buttons in the compact bar.
        /// </summary>
        private const int Size = 30;
        /// <summary>
        /// Padding around the thumbnail row and inside each tile: a 60-unit image plus 4 on each
        /// side gives the 68-unit tile, and 68 plus 4 above and below gives the 76-unit row height
        /// set in _Grid.
        /// </summary>
        private const int LayoutPadding = 4;
        /// <summary>
        /// Gap between neighbouring tiles and page arrows in the thumbnail row.
        /// </summary>
        private const int LayoutSpacing = 2;
        /// <summary>
        /// Request reused for every page fetch; each loader replaces its Params with the result of
        /// Router.Filter and overwrites the page value, so parameters from one fetch carry into the
        /// next.
        /// </summary>
        private readonly RouteRequest _req;
        /// <summary>
        /// Only one of the three callback fields is set, by the constructor for the matching item
        /// type; it receives the raw paginator after each successful fetch.
        /// </summary>
        private readonly Action<IGenericPaginator<MemberListItem>> _memberCallbackAction;
        private readonly Action<IGenericPaginator<PhotoCompetitionItem>> _photoCompetitionItemCallbackAction;
        private readonly Action<IGenericPaginator<AlbumListItem>> _albumCallbackAction;
        /// <summary>
        /// Receives this view and the id of the newly selected item; when null, stepping within the
        /// list does not update _selected either.
        /// </summary>
        private readonly Action<HorizontalScrollView, long> _tapAction;
        /// <summary>
        /// Thumbnail the row scrolls to after it is built; assigned only for a selected item at the
        /// fourth position or later.
        /// </summary>
        private AppImage _current;
        /// <summary>
        /// Current page snapshot, read by both layouts and by the button handlers to choose between
        /// moving within the list and loading another page.
        /// </summary>
        private HorizontalScrollPaginatorData _dataSource;
        /// <summary>
        /// Id of the highlighted item, or null; looked up in the list by FindIndex each time the
        /// compact bar is drawn.
        /// </summary>
        private long? _selected;

        /// <summary>
        /// With a null request or a null or empty list the constructor returns before any field is
        /// set, leaving an empty view. tapActionCenter, when given, takes over the center button,
        /// but only for this first drawing.
        /// </summary>
        public HorizontalScrollView(RouteRequest req, IGenericPaginator<MemberListItem> data, Action<IGenericPaginator<MemberListItem>> callbackAction, Action<HorizontalScrollView, long> tapAction, Action tapActionCenter, long? selected = null)
        {
            if (req is null || data?.List is null || !data.List.Any())
            {
                return;
            }

            this._req = req;
            this._memberCallbackAction = callbackAction;
            this._tapAction = tapAction;
            this._selected = selected;
            var list = data.List.Select(sub => new HorizontalScrollData(sub)).ToList();
            this._dataSource = new HorizontalScrollPaginatorData(list, data.PreviousPage, data.NextPage, data.HasPreviousPage, data.HasNextPage);
            this._Content(async i => await this._PaginatorMemberPrev(i), async i => await this._PaginatorMemberNext(i), async i => await this._PaginatorMemberGridPrev(i), async i => await this._PaginatorMemberGridNext(i), tapActionCenter);
        }

        /// <summary>
        /// Loads the previous server page and selects its last item, so a backward step from the
        /// first item of a page lands on the item just before it. If the fetch fails, _dataSource
        /// still holds the old page and the bar is redrawn from it with the old selection.
        /// </summary>
        private async Task _PaginatorMemberPrev(int page)
        {
            var list = await this._PaginatorMember(page);
            if (list != null)
            {
                if (this._tapAction != null && list.Any() && list.Last() != null)
                {
                    // The assignment runs before the call, so _selected already holds the new id
                    // when _tapAction receives it and when _Content below looks it up.
                    this._tapAction(this, (this._selected = list.Last().Id).Value);
                }
            }

            // No center handler is passed, so after a page change the center button switches to
            // the thumbnail row.
            this._Content(async i => await this._PaginatorMemberPrev(i), async i => await this._PaginatorMemberNext(i), async i => await this._PaginatorMemberGridPrev(i), async i => await this._PaginatorMemberGridNext(i));
        }

        /// <summary>
        /// Forward counterpart: the first item of the next page becomes selected. An empty page
        /// leaves _selected unchanged.
        /// </summary>
        private async Task _PaginatorMemberNext(int page)
        {
            var list = await this._PaginatorMember(page);
            if (list != null && list.Any())
            {
                if (this._tapAction != null)
                {
                    this._tapAction(this, (this._selected = list.First().Id).Value);
                }
            }

            this._Content(async i => await this._PaginatorMemberPrev(i), async i => await this._PaginatorMemberNext(i), async i => await this._PaginatorMemberGridPrev(i), async i => await this._PaginatorMemberGridNext(i));
        }

        /// <summary>
        /// Thumbnail-row paging: the fetched list is not used because _Grid reads _dataSource, and
        /// the selection does not move. A failed fetch redraws the previous page.
        /// </summary>
        private async Task _PaginatorMemberGridPrev(int page)
        {
            await this._PaginatorMember(page);
            await this._Grid(async i => await this._PaginatorMemberGridPrev(i), async i => await this._PaginatorMemberGridNext(i));
        }

        private async Task _PaginatorMemberGridNext(int page)
        {
            await this._PaginatorMember(page);
            await this._Grid(async i => await this._PaginatorMemberGridPrev(i), async i => await this._PaginatorMemberGridNext(i));
        }

        /// <summary>
        /// Fetch step for members. The preloader replaces the current content while the request is
        /// pending. On a null response the preloader is removed, the view is empty until the caller
        /// redraws, and null is returned. On success the callback sees the raw paginator before
        /// _dataSource is replaced.
        /// </summary>
        private async Task<List<HorizontalScrollData>> _PaginatorMember(int page)
        {
            this._Preloader();
            this._req.Params = Router.Filter("Member", this._req.Params);
            this._req.Params.Set("page", page);
            var response = await MemberModel.List(this._req);
            if (response is null)
            {
                if (this.Children.Any())
                {
                    this.Children.Clear();
                }

                return null;
            }

            this._memberCallbackAction?.Invoke(response.Data);
            var list = response.Data.List.Select(sub => new HorizontalScrollData(sub)).ToList();
            this._dataSource = new HorizontalScrollPaginatorData(list, response.Data.PreviousPage, response.Data.NextPage, response.Data.HasPreviousPage, response.Data.HasNextPage);
            return list;
        }

        /// <summary>
        /// Same flow as the member constructor but without a center action, so for competition
        /// items the center button always opens the thumbnail row.
        /// </summary>
        public HorizontalScrollView(RouteRequest req, IGenericPaginator<PhotoCompetitionItem> data, Action<IGenericPaginator<PhotoCompetitionItem>> callbackAction, Action<HorizontalScrollView, long> tapAction, long? selected = null)
        {
            if (req is null || data?.List is null || !data.List.Any())
            {
                return;
            }

            this._req = req;
            this._photoCompetitionItemCallbackAction = callbackAction;
            this._tapAction = tapAction;
            this._selected = selected;
            var list = data.List.Select(sub => new HorizontalScrollData(sub)).ToList();
            this._dataSource = new HorizontalScrollPaginatorData(list, data.PreviousPage, data.NextPage, data.HasPreviousPage, data.HasNextPage);
            this._Content(async i => await this._PaginatorPhotoCompetitionPrev(i), async i => await this._PaginatorPhotoCompetitionNext(i), async i => await this._PaginatorPhotoCompetitionGridPrev(i), async i => await this._PaginatorPhotoCompetitionGridNext(i));
        }

        /// <summary>
        /// Backward step for competition items; like the member version it selects the last item of
        /// the fetched page and redraws the bar.
        /// </summary>
        private async Task _PaginatorPhotoCompetitionPrev(int page)
        {
            var list = await this._PaginatorPhotoCompetition(page);
            if (list != null)
            {
                if (this._tapAction != null && list.Any() && list.Last() != null)
                {
                    this._tapAction(this, (this._selected = list.Last().Id).Value);
                }
            }

            this._Content(async i => await this._PaginatorPhotoCompetitionPrev(i), async i => await this._PaginatorPhotoCompetitionNext(i), async i => await this._PaginatorPhotoCompetitionGridPrev(i), async i => await this._PaginatorPhotoCompetitionGridNext(i));
        }

        /// <summary>
        /// Forward step for competition items; selects the first item of the fetched page.
        /// </summary>
        private async Task _PaginatorPhotoCompetitionNext(int page)
        {
            var list = await this._PaginatorPhotoCompetition(page);
            if (list != null && list.Any())
            {
                if (this._tapAction != null)
                {
                    this._tapAction(this, (this._selected = list.First().Id).Value);
                }
            }

            this._Content(async i => await this._PaginatorPhotoCompetitionPrev(i), async i => await this._PaginatorPhotoCompetitionNext(i), async i => await this._PaginatorPhotoCompetitionGridPrev(i), async i => await this._PaginatorPhotoCompetitionGridNext(i));
        }

        /// <summary>
        /// Grid paging for competition items; redraws the thumbnail row from whatever _dataSource
        /// holds after the fetch.
        /// </summary>
        private async Task _PaginatorPhotoCompetitionGridPrev(int page)
        {
            await this._PaginatorPhotoCompetition(page);
            await this._Grid(async i => await this._PaginatorPhotoCompetitionGridPrev(i), async i => await this._PaginatorPhotoCompetitionGridNext(i));
        }

        private async Task _PaginatorPhotoCompetitionGridNext(int page)
        {
            await this._PaginatorPhotoCompetition(page);
            await this._Grid(async i => await this._PaginatorPhotoCompetitionGridPrev(i), async i => await this._PaginatorPhotoCompetitionGridNext(i));
        }

        /// <summary>
        /// Fetch step for competition items; the flow matches the member version apart from the
        /// filter key, the model queried and the callback invoked.
        /// </summary>
        private async Task<List<HorizontalScrollData>> _PaginatorPhotoCompetition(int page)
        {
            this._Preloader();
            this._req.Params = Router.Filter("PhotoCompetition", this._req.Params);
            this._req.Params.Set("page", page);
            var response = await PhotoCompetitionModel.List(this._req);
            if (response is null)
            {
                if (this.Children.Any())
                {
                    this.Children.Clear();
                }

                return null;
            }

            this._photoCompetitionItemCallbackAction?.Invoke(response.Data);
            var list = response.Data.List.Select(sub => new HorizontalScrollData(sub)).ToList();
            this._dataSource = new HorizontalScrollPaginatorData(list, response.Data.PreviousPage, response.Data.NextPage, response.Data.HasPreviousPage, response.Data.HasNextPage);
            return list;
        }

        /// <summary>
        /// Album constructor; like the member one it accepts a center action that is used only
        /// until the first page change.
        /// </summary>
        public HorizontalScrollView(RouteRequest req, IGenericPaginator<AlbumListItem> data, Action<IGenericPaginator<AlbumListItem>> callbackAction, Action<HorizontalScrollView, long> tapAction, Action tapActionCenter, long? selected = null)
        {
            if (req is null || data?.List is null || !data.List.Any())
            {
                return;
            }

            this._req = req;
            this._albumCallbackAction = callbackAction;
            this._tapAction = tapAction;
            this._selected = selected;
            var list = data.List.Select(sub => new HorizontalScrollData(sub)).ToList();
            this._dataSource = new HorizontalScrollPaginatorData(list, data.PreviousPage, data.NextPage, data.HasPreviousPage, data.HasNextPage);
            this._Content(async i => await this._PaginatorAlbumPrev(i), async i => await this._PaginatorAlbumNext(i), async i => await this._PaginatorAlbumGridPrev(i), async i => await this._PaginatorAlbumGridNext(i), tapActionCenter);
        }

        /// <summary>
        /// Backward step for albums, selecting the last item of the fetched page.
        /// </summary>
        private async Task _PaginatorAlbumPrev(int page)
        {
            var list = await this._PaginatorAlbum(page);
            if (list != null)
            {
                if (this._tapAction != null && list.Any() && list.Last() != null)
                {
                    this._tapAction(this, (this._selected = list.Last().Id).Value);
                }
            }

            this._Content(async i => await this._PaginatorAlbumPrev(i), async i => await this._PaginatorAlbumNext(i), async i => await this._PaginatorAlbumGridPrev(i), async i => await this._PaginatorAlbumGridNext(i));
        }

        /// <summary>
        /// Forward step for albums, selecting the first item of the fetched page.
        /// </summary>
        private async Task _PaginatorAlbumNext(int page)
        {
            var list = await this._PaginatorAlbum(page);
            if (list != null && list.Any())
            {
                if (this._tapAction != null)
                {
                    this._tapAction(this, (this._selected = list.First().Id).Value);
                }
            }

            this._Content(async i => await this._PaginatorAlbumPrev(i), async i => await this._PaginatorAlbumNext(i), async i => await this._PaginatorAlbumGridPrev(i), async i => await this._PaginatorAlbumGridNext(i));
        }

        /// <summary>
        /// Grid paging for albums; the row is redrawn even when the fetch fails.
        /// </summary>
        private async Task _PaginatorAlbumGridPrev(int page)
        {
            await this._PaginatorAlbum(page);
            await this._Grid(async i => await this._PaginatorAlbumGridPrev(i), async i => await this._PaginatorAlbumGridNext(i));
        }

        private async Task _PaginatorAlbumGridNext(int page)
        {
            await this._PaginatorAlbum(page);
            await this._Grid(async i => await this._PaginatorAlbumGridPrev(i), async i => await this._PaginatorAlbumGridNext(i));
        }

        /// <summary>
        /// Fetch step for albums, queried through GalleryModel with the Album filter key.
        /// </summary>
        private async Task<List<HorizontalScrollData>> _PaginatorAlbum(int page)
        {
            this._Preloader();
            this._req.Params = Router.Filter("Album", this._req.Params);
            this._req.Params.Set("page", page);
            var response = await GalleryModel.List(this._req);
            if (response is null)
            {
                if (this.Children.Any())
                {
                    this.Children.Clear();
                }

                return null;
            }

            this._albumCallbackAction?.Invoke(response.Data);
            var list = response.Data.List.Select(sub => new HorizontalScrollData(sub)).ToList();
            this._dataSource = new HorizontalScrollPaginatorData(list, response.Data.PreviousPage, response.Data.NextPage, response.Data.HasPreviousPage, response.Data.HasNextPage);
            return list;
        }

        /// <summary>
        /// Replaces all children with a full-width loading indicator. Every fetch calls this first,
        /// so each redraw must clear Children itself.
        /// </summary>
        private void _Preloader()
        {
            if (this.Children.Any())
            {
                this.Children.Clear();
            }

            this.Children.Add(new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    new PreloaderLayoutView()
                }
            });
        }

        /// <summary>
        /// Draws the compact bar. The four page actions are called only at the edges of the list;
        /// menuEventHandler, when present, takes over the center button.
        /// </summary>
        private void _Content(Action<int> prevPageAction = null, Action<int> nextPageAction = null, Action<int> prevPageGridAction = null, Action<int> nextPageGridAction = null, Action menuEventHandler = null)
        {
            this.Spacing = 0;
            this.BackgroundColor = StyleKit.ContentBackgroundColor;
            this.Children.Add(new SeparatorView(0.5));
            this.Children.Add(new SeparatorView(0.5));
            this.Children.Add(new SeparatorView(0.5));
            // Clearing here removes everything added above and any preloader, so the bar always
            // ends up as one separator followed by the button grid.
            this.Children.Clear();
            this.Children.Add(new SeparatorView(0.5));
            var list = this._dataSource.List;
            // A single item has no neighbour to step to, so only the separator is drawn. An empty
            // list is not caught here.
            if (list is null || list.Count.Equals(1))
            {
                return;
            }

            // FindIndex yields -1 when _selected is null or not on this page, for example right
            // after a constructor called without a selection.
            var index = list.FindIndex(x => x.Id == this._selected);
            // The items are wrapped as a paginator with page size one; below, its PreviousPage and
            // NextPage serve as indices into list, and its HasPreviousPage and HasNextPage tell
            // whether a neighbouring item exists on this page.
            var data = new PaggedList<HorizontalScrollData>(list, list.Count, index, 1);
            var grid = this._Paginator(data, (sender, args) =>
            {
                // With no earlier item and no earlier server page, nothing happens. With no
                // earlier item but an earlier page, that page is loaded. Otherwise the earlier
                // item is selected. The bar itself is not redrawn here; only _selected changes and
                // _tapAction is called.
                if (!data.HasPreviousPage && !this._dataSource.HasPreviousPage)
                {
                    return;
                }

                if (!data.HasPreviousPage && this._dataSource.HasPreviousPage)
                {
                    prevPageAction?.Invoke(this._dataSource.PreviousPage);
                    return;
                }

                if (this._tapAction != null)
                {
                    var current = list[data.PreviousPage];
                    this._tapAction(this, (this._selected = current.Id).Value);
                }
            }, (sender, args) =>
            {
                // Mirrors the previous button: the next server page is loaded only when the
                // current item has no successor on this page.
                if (!data.HasNextPage && !this._dataSource.HasNextPage)
                {
                    return;
                }

                if (!data.HasNextPage && this._dataSource.HasNextPage)
                {
                    nextPageAction?.Invoke(this._dataSource.NextPage);
                    return;
                }

                if (this._tapAction != null)
                {
                    var current = list[data.NextPage];
                    this._tapAction(this, (this._selected = current.Id).Value);
                }
            }, async (sender, args) =>
            {
                // The center button either calls the supplied handler or switches this view to the
                // thumbnail row, using the grid loaders for the same item type.
                if (menuEventHandler != null)
                {
                    menuEventHandler();
                    return;
                }

                await this._Grid(prevPageGridAction, nextPageGridAction);
            });
            this.Children.Add(grid);
        }

        /// <summary>
        /// Builds a three-column bar: arrows in the star-sized outer columns and an optional center
        /// button in the fixed 50-unit middle column.
        /// </summary>
        private Grid _Paginator(PaggedList<HorizontalScrollData> data, EventHandler prevEventHandler, EventHandler nextEventHandler, EventHandler menuEventHandler)
        {
            // The bar is hidden when the list itself has no neighbouring item, even if other
            // server pages exist.
            var grid = new Grid
            {
                Padding = 10,
                Margin = 0,
                IsVisible = data.HasPreviousPage || data.HasNextPage,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = StyleKit.ContentBackgroundColor,
                ColumnDefinitions =
                {
                    new ColumnDefinition
                    {
                        Width = new GridLength(1, GridUnitType.Star)
                    },
                    new ColumnDefinition
                    {
                        Width = 50
                    },
                    new ColumnDefinition
                    {
                        Width = new GridLength(1, GridUnitType.Star)
                    }
                },
                RowDefinitions =
                {
                    new RowDefinition
                    {
                        Height = new GridLength(1, GridUnitType.Star)
                    }
                }
            };
            // Each arrow is enabled when there is an item or a server page in its direction. The
            // icon pair swaps between modes: in dark mode an enabled arrow is white, and in light
            // mode a disabled arrow is white.
            var prev = AppButton.Image(PropertyStorage.IsDarkModeEnabled ? (data.HasPreviousPage || this._dataSource.HasPreviousPage) ? "ico_arrow_left_white.png" : "ico_arrow_left.png" : (data.HasPreviousPage || this._dataSource.HasPreviousPage) ? "ico_arrow_left.png" : "ico_arrow_left_white.png", prevEventHandler, Size, Size);
            prev.HorizontalOptions = LayoutOptions.CenterAndExpand;
            prev.IsEnabled = data.HasPreviousPage || this._dataSource.HasPreviousPage;
            var next = AppButton.Image(PropertyStorage.IsDarkModeEnabled ? (data.HasNextPage || this._dataSource.HasNextPage) ? "ico_arrow_right_white.png" : "ico_arrow_right.png" : (data.HasNextPage || this._dataSource.HasNextPage) ? "ico_arrow_right.png" : "ico_arrow_right_white.png", nextEventHandler, Size, Size);
            next.HorizontalOptions = LayoutOptions.CenterAndExpand;
            next.IsEnabled = data.HasNextPage || this._dataSource.HasNextPage;
            grid.Children.Add(prev, 0, 0);
            // The center button is added only when DeviceInfo.IsVersionOptimized() returns true;
            // otherwise the middle column stays empty.
            if (DeviceInfo.IsVersionOptimized())
            {
                var menu_event = AppButton.Image(PropertyStorage.IsDarkModeEnabled ? "ico_profile_nav_white.png" : "ico_profile_nav.png", menuEventHandler, Size, Size);
                menu_event.HorizontalOptions = LayoutOptions.CenterAndExpand;
                grid.Children.Add(menu_event, 1, 0);
            }

            grid.Children.Add(next, 2, 0);
            return grid;
        }

        /// <summary>
        /// Draws the thumbnail row for _dataSource: an optional left arrow for the previous server
        /// page, one tile per item, and an optional right arrow for the next server page, all
        /// inside a horizontal ScrollView.
        /// </summary>
        private async Task _Grid(Action<int> prevPageAction = null, Action<int> nextPageAction = null)
        {
            if (this.Children.Any())
            {
                this.Children.Clear();
            }

            this.Children.Add(new SeparatorView(0.5));
            var list = this._dataSource.List;
            // As in _Content, a single-item list leaves only the separator.
            if (list is null || list.Count.Equals(1))
            {
                return;
            }

            this.HorizontalOptions = LayoutOptions.FillAndExpand;
            // 76 is the 68-unit tile plus the 4-unit LayoutPadding above and below.
            this.HeightRequest = 76;
            var layout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Padding = LayoutPadding,
                Spacing = LayoutSpacing
            };
            if (this._dataSource.HasPreviousPage)
            {
                layout.Children.Add(_LeftNav(this._dataSource.PreviousPage, prevPageAction));
            }

            var order_row = 0;
            foreach (var item in list)
            {
                // HasValue is checked first, and Equals then compares the id with the boxed
                // selected value; with _selected null no tile is highlighted.
                var is_selected = this._selected.HasValue && item.Id.Equals(this._selected);
                var image = new AppImage
                {
                    Aspect = Aspect.AspectFill,
                    IsOpaque = true,
                    BackgroundColor = StyleKit.SecondaryBackgroundColor,
                    WidthRequest = 60,
                    HeightRequest = 60,
                    Source = new UriImageSource
                    {
                        Uri = item.Url
                    },
                    LoadingPlaceholder = Media.PlaceholderImg(60, 60)
                };
                // A tap reports the item's id through _tapAction but does not update _selected or
                // redraw the row, so the red highlight stays on the earlier item.
                image.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = SingleRunCommand.Create(() =>
                    {
                        this._tapAction?.Invoke(this, item.Id);
                    })
                });
                layout.Children.Add(new StackLayout
                {
                    Padding = LayoutPadding,
                    WidthRequest = 68,
                    HeightRequest = 68,
                    BackgroundColor = is_selected ? ColorPalette.Red.Background : StyleKit.NavigationBackgroundColor,
                    Children =
                    {
                        image
                    }
                });
                // Because & evaluates both sides, order_row is incremented for every item; it
                // counts from 1, so only a selected item at the fourth position or later becomes
                // the scroll target. Example: a selection at index 5 gives order_row 6 > 3, so
                // _current is set; at index 2 order_row is 3 and the row is not scrolled.
                if ((++order_row) > 3 & is_selected)
                {
                    this._current = image;
                }
            }

            // The right arrow captures the next page number when the row is built and reloads
            // through the grid loader, which redraws this row.
            if (this._dataSource.HasNextPage)
            {
                layout.Children.Add(_RightNav(this._dataSource.NextPage, nextPageAction));
            }

            var scroll = new ScrollView
            {
                Orientation = ScrollOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = layout
            };
            this.Children.Add(scroll);
            // Without a target the row stays at its start.
            if (this._current is null)
            {
                return;
            }

            try
            {
                var p = this._current;
                if (p is null)
                {
                    return;
                }

                // The wait gives the newly added ScrollView time to lay out its tiles before
                // scrolling. The scroll then centers the tile without animation, and any exception
                // from it is swallowed.
                await ExtendedTask.Delay(500);
                await scroll.ScrollToAsync(this._current, ScrollToPosition.Center, false);
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Page arrow for the thumbnail row. The page number is captured when the row is built and
        /// passed to the action on tap.
        /// </summary>
        private static AppImage _LeftNav(int page, Action<int> action = null)
        {
            var left = AppButton.Image(PropertyStorage.IsDarkModeEnabled ? "ico_arrow_left_white.png" : "ico_arrow_left.png", (sender, args) =>
            {
                action?.Invoke(page);
            }, 60, 60);
            left.HorizontalOptions = LayoutOptions.StartAndExpand;
            return left;
        }

        /// <summary>
        /// Right-hand counterpart of _LeftNav, pushed to the end of the row.
        /// </summary>
        private static AppImage _RightNav(int page, Action<int> action = null)
        {
            var right = AppButton.Image(PropertyStorage.IsDarkModeEnabled ? "ico_arrow_right_white.png" : "ico_arrow_right.png", (sender, args) =>
            {
                action?.Invoke(page);
            }, 60, 60);
            right.HorizontalOptions = LayoutOptions.EndAndExpand;
            return right;
        }

        /// <summary>
        /// Immutable snapshot of one fetched page: its items plus the server's neighbouring page
        /// numbers and flags, which decide whether the edge buttons load another page.
        /// </summary>
        private class HorizontalScrollPaginatorData
        {
            public HorizontalScrollPaginatorData(List<HorizontalScrollData> list, int previousPage, int nextPage, bool hasPreviousPage, bool hasNextPage)
            {
                this.List = list;
                this.PreviousPage = previousPage;
                this.NextPage = nextPage;
                this.HasPreviousPage = hasPreviousPage;
                this.HasNextPage = hasNextPage;
            }

            public List<HorizontalScrollData> List { get; }

            public int PreviousPage { get; }

            public int NextPage { get; }

            public bool HasPreviousPage { get; }

            public bool HasNextPage { get; }
        }

        /// <summary>
        /// Reduced item that keeps only the id used for selection and the thumbnail URI.
        /// </summary>
        private class HorizontalScrollData
        {
            public HorizontalScrollData(MemberListItem data)
            {
                this.Id = data.Id;
                // An absolute photo value is used as given. Any other value becomes a 60x60
                // profile image address built by Media.Profile, which also takes the member's sex.
                // new Uri throws UriFormatException if the result is not a valid URI.
                this.Url = Media.IsAbsolute(data.Photo) ? new Uri(data.Photo) : new Uri(Media.Profile(data.Photo, data.Sex, 60, 60, "profile", true));
            }

            public HorizontalScrollData(PhotoCompetitionItem data)
            {
                this.Id = data.Id;
                // A null or empty photo gives a null Url. An absolute value is used directly, and
                // a relative one is turned into a 60x60 address through Media.Gallery.
                this.Url = string.IsNullOrEmpty(data.Photo) ? null : Media.IsAbsolute(data.Photo) ? new Uri(data.Photo) : new Uri(Media.Gallery(data.Photo, 60, 60, "profile", String.Empty));
            }

            public HorizontalScrollData(AlbumListItem data)
            {
                this.Id = data.Id;
                // Same rule as for competition items.
                this.Url = string.IsNullOrEmpty(data.Photo) ? null : Media.IsAbsolute(data.Photo) ? new Uri(data.Photo) : new Uri(Media.Gallery(data.Photo, 60, 60, "profile", String.Empty));
            }

            public long Id { get; }

            public Uri Url { get; }
        }
    }
}
