/*
 * Runs a one-card-at-a-time swipe game over message threads. The base page fetches a thread list
 * from the "messages/gamev2" route and passes it to ContentCallback, which builds the layout once
 * and loads the list into a QuickieTinderView. Each swipe reports the choice through
 * MessageModel.GameNext, deletes the swiped thread's callback data, and then either loads the
 * returned batch or ends the game when nothing comes back. The _tinderView field also serves as a
 * "layout built" flag: setting it to null before Update makes the next content callback rebuild
 * the layout. Static helpers let other code refresh the page when the member or thread on screen
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.DataModels;
using Common.Extensions;
using Common.Helpers;
using Common.Models;
using Common.Models.DataTemplates;
using Common.Models.Locale;
using Common.Models.Route;
using Common.Models.Service;
using Common.Models.Views;
using Common.Models.Views.Popup;
using FFImageLoading;
using Xamarin.Forms;

namespace Common.Pages.Messages;

/// <summary>
/// The payload is a container whose Data holds the threads offered to the game and whose User is
/// checked by IsContentCallbackValid before anything is shown.
/// </summary>
public class QuickiePage : GenericJsonContentPage<GenericContainer<List<ThreadListItem>>>
{
    private const string RouterRequestPath = "messages/gamev2";
    private MessagesFilterView _filterStatusCellView;
    private QuickieInfoCellView _quickieInfoCellView;
    private MessageGameHelpInfo _helpInfo;
    private MessagesToolbar _toolbar;
    private QuickieTinderView _tinderView;

    public QuickiePage(RouterNavigation nav = null) : base(new RouteRequest(RouterRequestPath))
    {
        _Constructor();
    }

    public QuickiePage() : base(new RouteRequest(RouterRequestPath))
    {
        _Constructor();
    }

    /// <summary>
    /// The route carries a Member filter with the given id, so the game is opened for that member.
    /// </summary>
    public QuickiePage(long id) : base(new RouteRequest(RouterRequestPath, Router.Filter("Member", new RouteParams().Set("id", id, true))))
    {
        _Constructor();
    }

    /// <summary>
    /// Every filter read or reset on this page goes through this prefix, so the page's filter state
    /// is kept under the key "Message".
    /// </summary>
    protected override string FilterPrefix()
    {
        return "Message";
    }

    protected override async Task ContentCallback(GenericContainer<List<ThreadListItem>> data, ContentCallbackType type = ContentCallbackType.Default)
    {
        // A null payload returns early, leaving whatever is already on screen unchanged.
        if (data is null)
        {
            return;
        }

        if (!await IsContentCallbackValid(data.User))
        {
            return;
        }

        await _Content(data.Data, type);
    }

    /// <summary>
    /// The toolbar is only refreshed for a non-null item, but the base handler always runs.
    /// </summary>
    protected override void MemberCallback(NavigationUserItem item)
    {
        if (item is not null)
        {
            _toolbar.Update(item);
        }

        base.MemberCallback(item);
    }

    private void _Constructor()
    {
        Helpers.Reports.Page(GetType(), TitleReports = "Greitukas - Žaidimas");

        Title = Translation.T("Greitukas");
        BackgroundColor = StyleKit.ContentBackgroundColor;

        // The toolbar action nulls the view so that the next content callback rebuilds the layout,
        // then refreshes the main page and the message badges; it does not call Update itself.
        _toolbar = new MessagesToolbar(this, async () =>
        {
            _tinderView = null;

            var page = Parent as MainPage;
            if (page is not null)
            {
                await page.UpdateAll();
            }

            await InstallationModel.UpdateBadges(true, BadgeScope.Messages);
        });

        _toolbar.Create();
    }

    /// <summary>
    /// This is read by the static reload helpers; it is null before the first build and after any
    /// reset.
    /// </summary>
    protected QuickieTinderView TinderView => _tinderView;

    private async Task _Content(List<ThreadListItem> data, ContentCallbackType type)
    {
        // The layout is built only when no view exists. The empty flag is passed along so that the
        // help cell and popup stay hidden for an empty list.
        if (_tinderView is null)
        {
            _BuildLayout(type, data is null || data.Count == 0);
        }

        // On an empty or null list the filter banner is refreshed, the info cell is hidden and the
        // game is ended, possibly on a view that was built moments earlier.
        if (data is null || !data.Any())
        {
            _filterStatusCellView?.Update(Router.Filter(FilterPrefix()));
            if (_quickieInfoCellView is not null)
            {
                _quickieInfoCellView.IsVisible = false;
            }

            _tinderView?.EndGame();
            return;
        }

        // Every photo is preloaded with the first user's sex, so for three users all three URLs
        // use user one's value. First() is safe here because the list is known to be non-empty.
        await _PreloadPhotos(data.Select(x => x.User.Photo).ToList(), data.First().User.Sex);

        // Both cells are created together in _BuildLayout, so a non-null filter view means the
        // info cell exists as well.
        if (_filterStatusCellView is not null)
        {
            _filterStatusCellView.Update(Router.Filter(FilterPrefix()));
            if (_filterStatusCellView.IsVisible)
            {
                _quickieInfoCellView.IsVisible = false;
            }
        }

        // The info cell is shown only once the help info has arrived and the filter banner is
        // hidden. On a first build _helpInfo can still be null; the queued block in _BuildLayout
        // handles that case.
        if (_filterStatusCellView is not null &&
            _quickieInfoCellView is not null &&
            _helpInfo is not null &&
            _helpInfo.IsVisible &&
            !_filterStatusCellView.IsVisible)
        {
            _quickieInfoCellView.IsVisible = true;
        }

        await Task.Delay(300);
        _tinderView?.Load(data);
    }

    private void _BuildLayout(ContentCallbackType contentCallbackType, bool isEmptyData)
    {
        // The children are stacked top to bottom: filter status, the turn-off-filter strip, the
        // info cell and the swipe view.
        var layout = new StackLayout
        {
            Orientation = StackOrientation.Vertical,
            VerticalOptions = LayoutOptions.FillAndExpand,
            Spacing = 0,
            Children =
            {
                _CreateFilterStatusView()
            }
        };

        if (_filterStatusCellView is not null)
        {
            _filterStatusCellView.Update(Router.Filter(FilterPrefix()));
        }

        layout.Children.Add(_CreateTurnOffFilterLayout());

        _quickieInfoCellView = new QuickieInfoCellView(() =>
        {
            ExtendedMainThread.BeginInvokeOnMainThread(async () =>
            {
                await Navigation.OpenPopup(new QuickieInfoPopup(Navigation, true));
            });
        });

        // This block reads _tinderView, which is only assigned at the end of this method, so it
        // depends on running after _BuildLayout has finished.
        ExtendedMainThread.BeginInvokeOnMainThread(async () =>
        {
            var gameHelpInfo = await MessageModel.GetGameHelpInfo();
            _helpInfo = gameHelpInfo;

            // On iOS the cell is shown after a 200 ms pause. The card photo is then shrunk by the
            // space the cell reserves.
            if (_helpInfo.IsVisible && !isEmptyData && !_filterStatusCellView.IsVisible)
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    await Task.Delay(200);
                }

                _quickieInfoCellView.IsVisible = true;
                _tinderView.UpdatePhotoHeight(_quickieInfoCellView.ReservedVerticalSpace);
            }

            // The popup ignores the filter banner and depends only on the server flag and a
            // non-empty list.
            if (_helpInfo.IsPopupVisible && !isEmptyData)
            {
                await Navigation.OpenPopup(new QuickieInfoPopup(Navigation, false));
            }
        });

        layout.Children.Add(_quickieInfoCellView);
        layout.Children.Add(_CreateTinderView());

        // When debug logging is enabled, the same notify wrapper is nested inside a debug log
        // view.
        View view = !Settings.IsDebugLogEnabled
            ? new NotifyLayoutView(this, layout, null, null, contentCallbackType)
            : new DebugLogLayoutView(new NotifyLayoutView(this, layout, null, null, contentCallbackType), GetType());

        Content = view;
    }

    private View _CreateFilterStatusView()
    {
        // The first callback does nothing; the second clears the page filter and rebuilds.
        _filterStatusCellView = new MessagesFilterView(() =>
        {
        }, async () =>
        {
            await _ResetFilterAndReload();
        });

        return new StackLayout
        {
            Children =
            {
                _filterStatusCellView
            }
        };
    }

    /// <summary>
    /// Each URL is built with the template's fixed card dimensions. A failure is swallowed per
    /// photo, so one bad image stops neither the loop nor the card load.
    /// </summary>
    private async Task _PreloadPhotos(List<string> photos, int sex)
    {
        foreach (var photo in photos)
        {
            try
            {
                await ImageService.Instance.LoadUrl(Helpers.Media.Profile(photo, sex, TinderDataTemplateViewModel.DimensionWidth, TinderDataTemplateViewModel.DimensionHeight, "profile"))
                    .PreloadAsync();
            }
            catch
            {
                // ignore;
            }
        }
    }

    /// <summary>
    /// The thread id is captured before disabling, so the report and delete refer to the swiped
    /// card. Enable is called only on the success path; after EndGame the view stays disabled.
    /// </summary>
    private async Task _SwipedLeft(TinderView.TinderViewData item)
    {
        var currentThreadId = _tinderView.CurrentThreadId;
        await _tinderView.Disable();

        var routerParams = Router.Filter(FilterPrefix());
        var result = await MessageModel.GameNext(item.UserId, currentThreadId, MessagesGameResponseType.NotInterested, routerParams);

        // The swiped thread's callback data is deleted whatever GameNext returned.
        await ThreadCallbackDataHelper.DeleteCallback(currentThreadId, Navigation);

        // A null result or an empty list shows the end screen.
        if (result?.Data is null || !result.Data.Any())
        {
            // end screen
            if (_quickieInfoCellView is not null)
            {
                _quickieInfoCellView.IsVisible = false;
            }

            _tinderView.EndGame();
            return;
        }

        var user = result.Data.First();

        await _PreloadPhotos(result.Data.Select(x => x.User.Photo).ToList(), user.User.Sex);
        _tinderView.Load(result.Data);
        await _tinderView.Enable();
    }

    /// <summary>
    /// This is the same flow as a left swipe, but it reports SayHi and marks ChatsPage for reload.
    /// </summary>
    private async Task _SwipedRight(TinderView.TinderViewData item)
    {
        var currentThreadId = _tinderView.CurrentThreadId;
        await _tinderView.Disable();

        var routerParams = Router.Filter(FilterPrefix());
        var result = await MessageModel.GameNext(item.UserId, currentThreadId, MessagesGameResponseType.SayHi, routerParams);

        PropertyStorage.SetShouldReloadPage(typeof(ChatsPage));
        await ThreadCallbackDataHelper.DeleteCallback(currentThreadId, Navigation);

        if (result?.Data is null || !result.Data.Any())
        {
            // end screen
            if (_quickieInfoCellView is not null)
            {
                _quickieInfoCellView.IsVisible = false;
            }

            _tinderView.EndGame();
            return;
        }

        var user = result.Data.First();

        await _PreloadPhotos(result.Data.Select(x => x.User.Photo).ToList(), user.User.Sex);
        _tinderView.Load(result.Data);
        await _tinderView.Enable();
    }

    private View _CreateTinderView()
    {
        // The three callbacks are left swipe, right swipe and tap, each posted to the main thread.
        // A tap pushes the profile, and a message sent from it drops the cache and forces an
        // update.
        return _tinderView = new QuickieTinderView(data =>
        {
            ExtendedMainThread.BeginInvokeOnMainThread(async () =>
            {
                await _SwipedLeft(data);
            });
        }, data =>
        {
            ExtendedMainThread.BeginInvokeOnMainThread(async () =>
            {
                await _SwipedRight(data);
            });
        }, () =>
        {
            ExtendedMainThread.BeginInvokeOnMainThread(async () =>
            {
                var page = new ProfilePage(_tinderView.Data.UserId);
                await Navigation.PushAsync(page);
                page.MessageSent += async () =>
                {
                    await DropCache();
                    await Update(true);
                };
            });
        });
    }

    /// <summary>
    /// A shown card with a positive thread id counts as not empty. Otherwise the view is nulled so
    /// that the layout is rebuilt from freshly fetched data.
    /// </summary>
    public async Task ReloadIfEmpty()
    {
        if (_tinderView is not null && _tinderView.CurrentThreadId > 0)
        {
            return;
        }

        _tinderView = null;
        await DropCache();
        await Update(true);
    }

    /// <summary>
    /// The router filter is cleared before Update, so the refetch runs unfiltered into a rebuilt
    /// layout.
    /// </summary>
    private async Task _ResetFilterAndReload()
    {
        Router.ResetFilter(FilterPrefix());

        _tinderView = null;
        await Update(true);

        var page = Parent as MainPage;
        if (page is not null)
        {
            await page.UpdateAll();
        }

        await InstallationModel.UpdateBadges(true, BadgeScope.Messages);
    }

    /// <summary>
    /// Connectivity is checked first. The filter is then turned off server-side before the local
    /// reset and reload.
    /// </summary>
    private View _CreateTurnOffFilterButton()
    {
        var text = Translation.T("Išjungti filtrą");

        EventHandler callback = async (sender, args) =>
        {
            if (!Helpers.Connectivity.IsConnected)
            {
                await DisplayNoInternetAlert();
                return;
            }

            await MessageModel.TurnOffFilter();

            await _ResetFilterAndReload();
        };

        return AppButton.Primary(text, callback, null, FontAttributes.None, "ButtonPrimary", GetType(), "Išjungti filtrą");
    }

    protected View _CreateTurnOffFilterLayout()
    {
        // The strip starts hidden.
        var layout = new StackLayout
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            BackgroundColor = StyleKit.SecondaryBackgroundColor,
            Padding = 10,
            IsVisible = false,
            Children =
            {
                _CreateTurnOffFilterButton()
            }
        };

        return layout;
    }

    /// <summary>
    /// This finds the page through the main page and reloads it only when the shown card's member
    /// matches; memberId is narrowed to int for the comparison.
    /// </summary>
    public static async Task ReloadIfCurrentMemberMatches(long memberId)
    {
        var mainPage = App.Instance.MainPage.Navigation.GetMainPage();
        if (mainPage is null)
        {
            return;
        }

        var quickiePage = mainPage.FindPage<QuickiePage>();
        if (quickiePage is null)
        {
            return;
        }

        var tinderView = quickiePage.TinderView;
        if (tinderView is not null && tinderView.CurrentMemberId == (int)memberId)
        {
            await quickiePage.Update(true);
        }
    }

    /// <summary>
    /// This wraps the single id in a list and defers to the list overload.
    /// </summary>
    public static async Task ReloadIfCurrentThreadMatches(long threadId)
    {
        await ReloadIfCurrentThreadMatches(new List<long>
        {
            threadId
        });
    }

    public static async Task ReloadIfCurrentThreadMatches(List<long> threads)
    {
        var mainPage = App.Instance.MainPage.Navigation.GetMainPage();
        if (mainPage is null)
        {
            return;
        }

        var quickiePage = mainPage.FindPage<QuickiePage>();
        if (quickiePage is null)
        {
            return;
        }

        var tinderView = quickiePage.TinderView;
        // Update runs without nulling the view, so the existing layout is kept and only the cards
        // are reloaded through _Content.
        if (tinderView is not null && threads.Contains(tinderView.CurrentThreadId))
        {
            await quickiePage.Update(true);
        }
    }
}
