/*
 * Runs a swipe-card question game page. It shows a preloader and loads a first batch through
 * `_firstRequest`, preloading the photos. It then builds a `QuestionTinderView` whose left and
 * right swipe callbacks vote through `QuestionGameModel.VoteAndGetNext` and load the next batch
 * into the same view. The age range, the mutual-match flag and the view itself are shared by
 * loading, reloading, filtering and swiping. Any null response drops the view and shows the
 * no-internet layout, so the next `OnAppearing` builds the view again.
 */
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
using FFImageLoading.Work;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using static Common.Models.ExtendedMainThread;
using static Common.Models.PropertyStorage;
using static Common.Models.StyleKit;
using static Common.Models.UI;
using static Common.Pages.MainPage;
using static Xamarin.CommunityToolkit.Extensions.ViewExtensions;
using static Xamarin.Essentials.Preferences;
using TinderViewData = Common.Models.Views.TinderView.TinderViewData;
using TinderEventHandler = Common.Models.Views.TinderView.TinderEventHandler;

namespace Common.Pages.QuestionGame
{
    /// <summary>
    /// Each page serves one game type, fixed at construction. The card view is rebuilt on every
    /// full load and reused for swipes and filter reloads.
    /// </summary>
    public class GamePage : BaseContentPage
    {
        // MARK: Declaration
        private QuestionTinderView _tinderView;
        /// <summary>
        /// Set from the response on a full load or `OpenProfile`, and from the chosen values on
        /// `Reload(from, to)`. The parameterless `Reload` reads it back.
        /// </summary>
        private FromTo _currentAgeRange;
        /// <summary>
        /// Passed to `FilterPage` as the allowed bounds. It is only assigned in `_Loaded`, so it
        /// stays unset until a full load succeeds.
        /// </summary>
        private FromTo _currentAgeRangeLimits;
        /// <summary>
        /// Holds the `GoingToBeMutual` flag of the response that produced the cards now shown.
        /// `_SwipedRight` reads it before voting to decide whether to show `MatchedPage`.
        /// </summary>
        private bool _isGoingToBeMutual = false;
        /// <summary>
        /// Deferred request used by `_LoadAsync`. If `OpenProfile` is called before any view
        /// exists, it replaces this request, so the next full load starts at that profile.
        /// </summary>
        private Func<Task<QuestionGameResponse>> _firstRequest;

        /// <summary>
        /// Raised after a filter choice has been reloaded, with the new range.
        /// </summary>
        public delegate void FilterEventHandler(GamePage sender, FromTo filter);
        public event FilterEventHandler FilterUpdated;

        /// <summary>
        /// Raised once at the end of each successful full load, with the response that built the
        /// view.
        /// </summary>
        public delegate void GameLoadedEventHandler(QuestionGameResponse data);
        public event GameLoadedEventHandler GameLoaded;

        public QuestionGameType GameType { get; private set; }
        /// <summary>
        /// `IsLoading` is set just before a full load starts and cleared when it ends with data or
        /// with a null response. While it is set, `OnAppearing` does nothing, so loads don't
        /// overlap.
        /// </summary>
        public bool IsLoaded { get; private set; }
        public bool IsLoading { get; private set; }

        // MARK: Initialization
        public GamePage() : this(QuestionGameType.Main) { }

        /// <summary>
        /// The navigation argument is not used; the page always plays the main game.
        /// </summary>
        public GamePage(RouterNavigation nav = null) : this(QuestionGameType.Main) { }

        /// <summary>
        /// Start time of the last full load. `OnAppearing` compares it with now to skip reloading
        /// for one minute while a view exists.
        /// </summary>
        private DateTime _lastShownTime = DateTime.MinValue;

        public GamePage(QuestionGameType gameType)
        {
            // A game type not listed here leaves `Title` unset.
            switch (gameType)
            {
                case QuestionGameType.Main:
                    Title = "Žaidimas".T();
                    break;
                case QuestionGameType.Unseen:
                    Title = "Neperžiūrėti".T();
                    break;
                case QuestionGameType.AroundMe:
                    Title = "Aplink mane".T();
                    break;
            }

            BackgroundColor = ContentBackgroundColor;
            Content = new PreloaderLayoutView();
            GameType = gameType;

            _firstRequest = async () => { return await QuestionGameModel.Main(GameType); };
        }

        public async Task Reload()
        {
            await Reload(_currentAgeRange.From, _currentAgeRange.To);
        }

        /// <summary>
        /// Stores the range before the request, so the range is kept even when the response is
        /// null. Unlike a full load it does not preload photos, and if no view exists the response
        /// is discarded apart from the mutual flag.
        /// </summary>
        public async Task Reload(int from, int to)
        {
            _currentAgeRange = new FromTo { From = from, To = to };
            var data = await QuestionGameModel.Main(GameType, from, to);
            
            if (data == null)
            {
                _NoData();

                return;
            }

            _isGoingToBeMutual = data.GoingToBeMutual;
            _tinderView?.Load(data);
        }

        /// <summary>
        /// The checks run in order: an active load, then navigation validation, then the one-minute
        /// window. Only after all three pass is the content replaced with the preloader.
        /// </summary>
        protected override void OnAppearing()
        {
            if (IsLoading)
            {
                return;
            }

            if (!NavigationHelper.ValidatesOnAppearing(Navigation, this))
            {
                return;
            }

            // Example: the last load started at 10:00:00. Returning at 10:00:40 keeps the current
            // cards, while returning at 10:01:05 reloads. After `_NoData` the view is null, so the
            // page always reloads.
            if (_tinderView != null && _lastShownTime.AddMinutes(1) > DateTime.Now)
            {
                return;
            }

            IsLoading = true;
            _lastShownTime = DateTime.Now;

            IsLoaded = false;
            Content = new PreloaderLayoutView();

            // Posted to the main thread so `OnAppearing` returns at once and the preloader is
            // drawn while the request runs.
            BeginInvokeOnMainThread(async () =>
            {
                await _LoadAsync();
            });
        }

        private async Task _LoadAsync()
        {
            var data = await _firstRequest();

            if (data == null)
            {
                IsLoading = false;
                _NoData();

                return;
            }

            _currentAgeRange = data.CurrentAgeRange;
            _isGoingToBeMutual = data.GoingToBeMutual;

            // Photos are fetched before the view is built so the first cards can show cached
            // images.
            await _PreloadPhotos(data.Users.Select(x => x.Photo).ToList(), OppositeSex);

            _Loaded(data);
        }

        /// <summary>
        /// Before the first load, the profile id is only queued in `_firstRequest`. Afterwards it
        /// is fetched at once and loaded into the existing view.
        /// </summary>
        public async Task OpenProfile(long id)
        {
            if (_tinderView == null)
            {
                _firstRequest = async () => { return await QuestionGameModel.Main(GameType, id); };

                return;
            }

            var data = await QuestionGameModel.Main(GameType, id);

            if (data == null)
            {
                _NoData();

                return;
            }

            _currentAgeRange = data.CurrentAgeRange;
            _isGoingToBeMutual = data.GoingToBeMutual;
            _tinderView?.Load(data);
        }

        /// <summary>
        /// Photos are preloaded one at a time at the card template's dimensions. A failure on one
        /// URL is swallowed, so the remaining photos still load.
        /// </summary>
        private async Task _PreloadPhotos(List<string> photos, int sex)
        {
            var dimWith = TinderDataTemplateViewModel.DimensionWidth;
            var dimHeight = TinderDataTemplateViewModel.DimensionHeight;

            foreach (var photo in photos)
            {
                var imagePath = Helpers.Media.Profile(photo, sex, dimWith, dimHeight, "profile");

                try
                {
                    await ImageService.Instance.LoadUrl(imagePath).PreloadAsync();
                }
                catch
                {
                    // ignored
                }
            }
        }

        /// <summary>
        /// Builds a new card view on every full load. The two branches differ only in the extra
        /// `Point` passed for the around-me game. Each swipe callback is posted to the main thread
        /// so voting runs outside the gesture handler.
        /// </summary>
        private void _Loaded(QuestionGameResponse data)
        {
            _tinderView = GameType == QuestionGameType.AroundMe
                ? new QuestionTinderView(Navigation, Sex, item =>
                {
                    BeginInvokeOnMainThread(async () =>
                    {
                        await _SwipedLeft(item);
                    });
                }, item =>
                {
                    BeginInvokeOnMainThread(async () =>
                    {
                        await _SwipedRight(item);
                    });
                }, async () =>
                {
                    // Check photos
                    if (_tinderView.Data.Photos != null && _tinderView.Data.Photos.Count > 0)
                    {
                        // Opens the gallery at the first photo of the current card. A card without
                        // photos opens nothing.
                        var photoCarouselPage = new Pages.Gallery.PhotoCarouselPage(_tinderView.Data.Photos[0], _tinderView.Data.Photos, null);
                        await Navigation.PushAsync(photoCarouselPage);
                    }
                }, new Point(x: 0.08, y: 0.03))
                : new QuestionTinderView(Navigation, Sex, item =>
                {
                    BeginInvokeOnMainThread(async () =>
                    {
                        await _SwipedLeft(item);
                    });
                }, item =>
                {
                    BeginInvokeOnMainThread(async () =>
                    {
                        await _SwipedRight(item);
                    });
                }, async () =>
                {
                    // Check photos
                    if (_tinderView.Data.Photos != null && _tinderView.Data.Photos.Count > 0)
                    {
                        var photoCarouselPage = new Pages.Gallery.PhotoCarouselPage(_tinderView.Data.Photos[0], _tinderView.Data.Photos, null);
                        await Navigation.PushAsync(photoCarouselPage);
                    }
                });

            var layout = new NotifyLayoutView(this, _tinderView);

            if (Settings.IsDebugLogEnabled)
            {
                Content =
                    new DebugLogLayoutView(layout, GetType());
            }
            else
            {
                Content = layout;
            }

            _tinderView.Load(data);
            // The handler is attached to the new view only. Earlier views are replaced and no
            // longer shown.
            _tinderView.ChangeAgeClicked += () =>
            {
                BeginInvokeOnMainThread(async () =>
                {
                    await _OpenFilter();
                });
            };
            _currentAgeRangeLimits = data.AgeRangeLimits;

            // Cleared first so repeated full loads don't add a second filter button.
            ToolbarItems.Clear();

            ToolbarItems.Add(
                new ToolbarItem("Filtras".T(), IsDarkModeEnabled ? "ico_search_toolbar_white.png" : "ico_search_toolbar.png", () =>
                {
                    BeginInvokeOnMainThread(async () =>
                    {
                        await _OpenFilter();
                    });
                })
            );

            // Prompts appear only for the main game, and only when this page is the root of its
            // stack and the main page currently shows `MainPage`.
            if (GameType == QuestionGameType.Main)
            {
                var mainPage = Navigation.GetMainPage();

                if (Navigation.NavigationStack.Count == 1 && mainPage != null &&
                    mainPage.CurrentPage != null && mainPage.CurrentPage.GetType() == typeof(MainPage))
                {
                    // At most one prompt per load, checked in this order. Each of the first three
                    // is limited to once a day by a stored UTC time that is written before the
                    // popup opens. Example: last shown yesterday at 09:00 and now today at 10:00
                    // is older than now minus one day, so it shows again. The daily free point
                    // popup has no such limit.
                    if (!data.HasPhotoWithFace && QuestionGameUploadPhotoPopupUpdatedAt < DateTime.UtcNow.AddDays(-1))
                    {
                        QuestionGameUploadPhotoPopupUpdatedAt = DateTime.UtcNow;
                        BeginInvokeOnMainThread(async () =>
                        {
                            await Navigation.OpenPopup(new QuestionGameUploadPhotoPopup(Navigation, () =>
                            {
                                BeginInvokeOnMainThread(async () =>
                                {
                                    await Navigation.ClosePopupAsync();

                                    await UploadProfilePicture(async () =>
                                    {
                                        // After the upload flow finishes, an alert is shown if the
                                        // device is offline.
                                        if (!Helpers.Connectivity.IsConnected)
                                        {
                                            await DisplayNoInternetAlert();
                                        }
                                    }, null, null, 1, true, true, true);
                                });
                            }));
                        });
                    }
                    else if (!data.IsInterestedInDating && IsInterestedInDatingUpdatedAt < DateTime.UtcNow.AddDays(-1))
                    {
                        IsInterestedInDatingUpdatedAt = DateTime.UtcNow;
                        BeginInvokeOnMainThread(async () =>
                        {
                            await Navigation.OpenPopup(new NotInterestedInDatingPopup(Navigation), async () =>
                            {
                                await Navigation.ClosePopupAsync();
                            });
                        });
                    }
                    else if (data.HasNewCards && HasQuestionGameNewCardsUpdatedAt < DateTime.UtcNow.AddDays(-1))
                    {
                        HasQuestionGameNewCardsUpdatedAt = DateTime.UtcNow;
                        BeginInvokeOnMainThread(async () =>
                        {
                            await Navigation.OpenPopup(new NewCardsPopup(Navigation, data.TopVotes));
                        });
                    }
                    else if (data.GotDailyFreePoint)
                    {
                        BeginInvokeOnMainThread(async () =>
                        {
                            await Navigation.OpenPopup(new DailyFreePointPopup(Navigation));
                        });
                    }
                }
            }

            // The flags are cleared only after the content and toolbar are in place, so
            // `OnAppearing` cannot start another load midway.
            IsLoaded = true;
            IsLoading = false;
            GameLoaded?.Invoke(data);
        }

        private async Task _OpenFilter()
        {
            // After the filter page reports a range, the cards are reloaded with it, the range is
            // stored again, and listeners are told the new bounds.
            await Navigation.PushAsync(new FilterPage(_currentAgeRange, _currentAgeRangeLimits, async (from, to) =>
            {
                await Reload(from, to);

                _currentAgeRange = new FromTo(from, to);

                FilterUpdated?.Invoke(this, new FromTo(from, to));
            }));
        }

        /// <summary>
        /// Disables the view so no further swipe starts while this vote is pending. It then sends a
        /// skip vote with the view's current age bounds, preloads the next photos and loads them.
        /// On a null response the view is discarded and never re-enabled.
        /// </summary>
        private async Task _SwipedLeft(TinderViewData item)
        {
            if (_tinderView == null)
            {
                return;
            }

            await _tinderView.Disable();

            var data = await QuestionGameModel.VoteAndGetNext(GameType, item.UserId, QuestionGameVote.Skip, _tinderView.AgeFrom, _tinderView.AgeTo);

            if (data == null)
            {
                _NoData();

                return;
            }

            _isGoingToBeMutual = data.GoingToBeMutual;

            await _PreloadPhotos(data.Users.Select(x => x.Photo).ToList(), OppositeSex);

            _tinderView.Load(data);
            await _tinderView.Enable();
        }

        private async Task _SwipedRight(TinderViewData item)
        {
            if (_tinderView == null)
            {
                return;
            }

            await _tinderView.Disable();

            // Uses the flag from the previous response, so the match page is pushed before the
            // vote is sent.
            if (_isGoingToBeMutual)
            {
                await Navigation.PushAsync(new MatchedPage(item.UserId, item.PhotoUrl, "Žaisti toliau".T()));
            }

            // Same flow as a left swipe, with a yes vote.
            var data = await QuestionGameModel.VoteAndGetNext(GameType, item.UserId, QuestionGameVote.Yes, _tinderView.AgeFrom, _tinderView.AgeTo);

            if (data == null)
            {
                _NoData();

                return;
            }

            _isGoingToBeMutual = data.GoingToBeMutual;

            await _PreloadPhotos(data.Users.Select(x => x.Photo).ToList(), OppositeSex);

            _tinderView.Load(data);
            await _tinderView.Enable();
        }

        /// <summary>
        /// Dropping the view makes `OnAppearing` treat the page as unloaded and ignore the
        /// one-minute window next time. Swipe callbacks still pending stop at their null check.
        /// </summary>
        private void _NoData()
        {
            _tinderView = null;
            Content = NoInternetLayout();
        }
    }
}
