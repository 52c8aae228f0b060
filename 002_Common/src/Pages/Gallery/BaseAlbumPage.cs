/*
 * Shared base for album grid pages: it shows a paged list of album items, a filter reset button,
 * and device photo picking with upload into an album. Each cell is built by
 * AlbumListItemDataTemplateViewModel from the constructor options (icon, owner flag, hidden title
 * and icons), and tapping a cell's comments opens CommentsPage. DevicePickPhoto takes one of two
 * paths. On iOS and Android it resizes and uploads several photos one by one on the main thread,
 * keeping the page locked against reloading on appearing until the batch is counted. On other
 * platforms it uploads a single picked stream after a confirm step.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.DataModels;
using Common.Extensions;
using Common.Helpers;
using Common.Models;
using Common.Models.DataTemplates;
using Common.Models.Gallery;
using Common.Models.Locale;
using Common.Models.Route;
using Common.Models.Service;
using Common.Models.Views;
using Xamarin.Forms;

namespace Common.Pages.Gallery
{
    /// <summary>
    /// Item taps do nothing here, so subclasses decide what tapping an album does.
    /// </summary>
    internal class BaseAlbumPage : GenericBaseGridListPage<AlbumListItem, PhotoListPaginator>
    {
        /// <summary>
        /// Route parameter keys for the album filter; the reset button fills KeyParamSex,
        /// KeyParamAgeFrom and KeyParamAgeTo from the account's default search values and clears
        /// both location keys.
        /// </summary>
        protected const string KeyParamSex = "lytis";
        protected const string KeyParamAgeFrom = "amzius";
        protected const string KeyParamAgeTo = "amzius2";
        protected const string KeyParamLocation = "vietove";
        protected const string KeyParamLocationDisplay = "vietovep";
        private readonly string _cellIcon;
        /// <summary>
        /// Not readonly because the IsMe(bool) overload can change it after construction.
        /// </summary>
        private bool _isMe;
        private readonly bool _hideTitle;
        private readonly bool _hideIcons;
        
        /// <summary>
        /// Passed to every cell template as it is created, so a subclass that sets it in its
        /// constructor affects all cells.
        /// </summary>
        protected bool TranslateItemTitle { get; set; } = true;

        protected BaseAlbumPage(RouteRequest req, string cellIcon = "ico_photo_white.png", bool isMe = false, bool hideTitle = false, bool hideIcons = false) : base(req)
        {
            _cellIcon = cellIcon;
            _isMe = isMe;
            _hideTitle = hideTitle;
            _hideIcons = hideIcons;
        }

        /// <summary>
        /// Names the filter store that Router.Filter, ResetFilter and SetFilter use, so the album
        /// filter is kept apart from other pages' filters.
        /// </summary>
        protected override string FilterPrefix()
        {
            return "Album";
        }

        protected override View EmptyView()
        {
            // The empty view carries the filter reset button, so a filter that matches nothing can
            // still be turned off.
            return NoticeImageView(PropertyStorage.IsDarkModeEnabled ? "ico_unknown_large.png" : "ico_unknown_large_white.png", Translation.T("Albumų nėra."), null, null, GetTurnOffFilterButton());
        }

        protected View GetTurnOffFilterButton()
        {
            // The button is only offered when the stored album filter holds the "fromfilter" key;
            // otherwise an empty layout takes its place.
            if (!Router.Filter(FilterPrefix()).ContainsKey("fromfilter"))
            {
                return new StackLayout();
            }

            var t = GetType();
            return new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = StyleKit.ContentBackgroundColor,
                Padding = 10,
                Children =
                {
                    AppButton.Primary(Translation.T("Išjungti filtrą"), async (sender, args) =>
                    {
                        // Checked first, before any reload flag is set or the defaults are
                        // requested.
                        if (!Connectivity.IsConnected)
                        {
                            await DisplayNoInternetAlert();
                            return;
                        }

                        // Marks NewestPage and TopPage to reload the next time they are shown.
                        PropertyStorage.SetShouldReloadPage(typeof(NewestPage));
                        PropertyStorage.SetShouldReloadPage(typeof(TopPage));

                        var param = new RouteParams();
                        var defaultValues = await AccountModel.DefaultSearchValues();
                        // Without default values the filter is left as it was and the list is not
                        // reloaded.
                        if (defaultValues == null)
                        {
                            return;
                        }

                        param = param.Set(KeyParamAgeFrom, defaultValues.AgeFrom, true);
                        param = param.Set(KeyParamAgeTo, defaultValues.AgeTo, true);
                        param = param.Set(KeyParamSex, defaultValues.Sex, true);
                        // Location and its display text are set to empty strings, not left out, so
                        // a location from the old filter cannot remain.
                        param = param.Set(KeyParamLocation, string.Empty, true);
                        param = param.Set(KeyParamLocationDisplay, string.Empty, true);

                        // Resetting before setting drops any keys outside the five set here,
                        // including "fromfilter", so the button no longer shows after the reload.
                        Router.ResetFilter(FilterPrefix());
                        Router.SetFilter(FilterPrefix(), param);

                        // Forces a fresh load and clears the loaded items, so results from the old
                        // filter are not kept.
                        await Update(force: true, clearData: true);
                    }, reportsType: t, reportsText: "Išjungti filtrą")
                }
            };
        }

        protected View PrependFilter()
        {
            // With no items EmptyView already shows the same button, so this returns an empty
            // layout instead of a second copy.
            return List == null || List.Count == 0 ? new StackLayout() : GetTurnOffFilterButton();
        }

        protected string CellIcon()
        {
            return _cellIcon;
        }
        
        protected bool IsMe()
        {
            return _isMe;
        }

        /// <summary>
        /// Setter overload of IsMe; the template reads IsMe() each time a cell is created, so a
        /// change affects only cells created afterwards.
        /// </summary>
        protected void IsMe(bool isMe)
        {
            _isMe = isMe;
        }


        protected bool HideTitle()
        {
            return _hideTitle;
        }

        protected bool HideIcons()
        {
            return _hideIcons;
        }

        protected override DataTemplate DataTemplate(CollectionView view)
        {
            return new DataTemplate(() =>
            {
                // The factory runs for each new cell, so the options and the likes cache from the
                // parent navigation page are read at that moment, not once.
                return new AlbumListItemDataTemplateViewModel(App.ScreenSize, ScreenCellSize(),
                    CellIcon(), IsMe(), HideTitle(), HideIcons(),
                    Parent.AsNavigationPage()?.LikesCache,
                    async obj =>
                    {
                        await Navigation.PushAsync(new CommentsPage(obj.Id, Translation.T("Komentarai")));
                    }, TranslateItemTitle
                );
            });
        }

        /// <summary>
        /// Virtual no-op for subclasses to override.
        /// </summary>
        protected virtual Task ItemTappedAfterPayCallback(AlbumListItem data, IGenericPaginator<AlbumListItem> list)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Left empty, so tapping an item has no effect unless a subclass overrides it.
        /// </summary>
        protected override Task ItemTappedCallback(AlbumListItem data, IGenericPaginator<AlbumListItem> list)
        {
            return Task.CompletedTask;
        }

        protected async Task DevicePickPhoto(long id, int limit, bool justCreated, string title)
        {
            Reports.Click(GetType(), "Pasirinkti nuotrauką");
            // Checked for every platform before either upload path is chosen.
            if (!await DeviceMedia.IsPickPhotoSupported())
            {
                await Notify(Translation.T("Veiksmas negalimas"), title);
                return;
            }

            // iOS and Android can return several photos, up to limit; every other platform takes
            // the single stream path below.
            if (Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android)
            {
                var photos = await DevicePickPhotosAsync(limit);
                // A cancelled or empty pick returns without locking the page or reloading.
                if (photos == null || !photos.Any())
                {
                    return;
                }

                var queue = new List<int>();
                var atleastOnePhotoWasTooSmall = false;
                var atleastOnePhotoWasNonSafe = false;
                // The upload loop is posted to the main thread and not awaited, so a caller
                // awaiting DevicePickPhoto resumes before any photo is uploaded.
                ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                {
                    var totalForLoop = photos.Count;
                    // Confirmation is asked only for batches of two or more; a single photo
                    // uploads at once.
                    if (totalForLoop > 1)
                    {
                        if (!await Confirm(string.Format(Translation.T("Ar tikrai nori siųsti {0} nuotraukas?"), totalForLoop)))
                        {
                            return;
                        }
                    }

                    var counter = 0;

                    // Releases the lock and reloads the pages that the uploads changed.
                    async Task ReloadAfterUploads()
                    {
                        SetIsLockedOnAppearing(false);
                        PropertyStorage.SetShouldReloadPage(typeof(MyPage));
                        PropertyStorage.SetShouldReloadPage(typeof(AlbumPage));
                        Messaging.SetAccountPageReload();
                        // Replacing the queue with an empty list makes the check after the loop
                        // false when the in-loop reload has already run, so a complete batch
                        // reloads once.
                        queue = new List<int>();
                        await DropCache();
                        await Update(true, true);
                    }

                    foreach (var photo in photos)
                    {
                        if (photo != null)
                        {
                            // The page stays locked against reloading on appearing while uploads
                            // run. The lock is released when every photo is counted, when an
                            // exception is caught, or after the loop.
                            SetIsLockedOnAppearing(true);
                            try
                            {
                                // queue.Count is the number of photos finished so far: for three
                                // photos the first shows 0 of 3, then 1 of 3 once it is counted.
                                PreloaderPage(null, string.Format(Translation.T("Įkeliama {0} iš {1}"), queue.Count, photos.Count));
                                var resized = await ImageUtils.Resize(photo);
                                if (resized != null)
                                {
                                    PreloaderPage(null, string.Format(Translation.T("Įkeliama {0} iš {1}"), queue.Count, photos.Count));
                                    var uploadResult = await UploadModel.AlbumUpload(id, resized, justCreated);
                                    if (uploadResult == null)
                                    {
                                        // A null upload result is still counted below, so the
                                        // photos left are uploaded and the final step runs.
                                    }
                                    else if (uploadResult.Data?.IsSafe == false)
                                    {
                                        atleastOnePhotoWasNonSafe = true;
                                    }
                                }
                                else
                                {
                                    atleastOnePhotoWasTooSmall = true;
                                    // With one photo the size error is shown at once; for a batch
                                    // it is shown in the summary once all photos are counted.
                                    if (photos.Count == 1)
                                    {
                                        await DisplayAlert(Translation.T("Klaida"),
                                            Translation.T(
                                                "Atsiprašome, bet tavo siunčiama nuotrauka neatitinka mūsų reikalavimų. Nuotrauka turi būti ne mažesnio kaip 500x500 taškų formato."),
                                            Translation.T("Uždaryti"));
                                    }
                                }

                                // Every photo that reaches this line is counted, whether it was
                                // too small, flagged or uploaded, so the summary runs once all
                                // photos are handled.
                                queue.Add(++counter);
                                PreloaderPage(null, string.Format(Translation.T("Įkeliama {0} iš {1}"), queue.Count, photos.Count));
                                // This runs only once every photo is counted. A null photo or an
                                // exception never adds to the queue, so in those cases the summary
                                // alerts do not run and the reload runs after the loop.
                                if (queue.Count.Equals(photos.Count))
                                {
                                    await ReloadAfterUploads();

                                    if (atleastOnePhotoWasTooSmall && photos.Count > 1)
                                    {
                                        await DisplayAlert(Translation.T("Klaida"),
                                            Translation.T(
                                                "Atsiprašome, bet tavo siunčiama nuotrauka neatitinka mūsų reikalavimų. Nuotrauka turi būti ne mažesnio kaip 500x500 taškų formato."),
                                            Translation.T("Uždaryti"));
                                    }

                                    if (atleastOnePhotoWasNonSafe)
                                    {
                                        await DisplayAlert(Translation.T("Klaida"),
                                            Translation.T("Atsiprašome, tačiau mūsų nuotraukų tikrinimo robotas mano, kad vienoje ar keliose tavo nuotraukose gali būti atvaizduotas netinkamas turinys. Nuotraukos buvo perkeltos į albumą \"Paslaptingos nuotraukos\"."),
                                            Translation.T("Uždaryti"));
                                    }
                                }
                            }
                            catch (System.Exception e)
                            {
                                SetIsLockedOnAppearing(false);
                                Reports.Exception(e);
                                await Notify(Translation.T(
                                        "Nuotraukos įkelti nepavyko, pabandykite pasirinkti kitą nuotrauką."),
                                    title);
                            }
                        }
                        else
                        {
                            await Notify(
                                Translation.T(
                                    "Nuotraukos įkelti nepavyko, pabandykite pasirinkti kitą nuotrauką."),
                                title);
                        }
                    }

                    // Covers batches stopped short by a null photo or an exception. For example,
                    // with three photos and one null, the queue ends at 2, so the reload happens
                    // here.
                    if (queue.Count > 0)
                    {
                        await ReloadAfterUploads();
                    }
                });
            }
            else
            {
                // The single photo path; the catch covers picking, the confirm step and the
                // upload.
                try
                {
                    var picked = await DevicePickPhotoStream();
                    if (picked == null)
                    {
                        return;
                    }

                    // The upload only runs from the confirm callback, after the picked photo has
                    // been confirmed.
                    await DevicePickPhotoConfirm(picked, async () =>
                    {
                        PreloaderPage();
                        // A null upload result leaves the list unchanged and skips the reload.
                        if (await UploadModel.AlbumUpload(id, picked, justCreated) == null)
                        {
                            return;
                        }

                        PropertyStorage.SetShouldReloadPage(typeof(MyPage));
                        await DropCache();
                        await Update(true, true);
                    });
                }
                catch (System.Exception e)
                {
                    Reports.Exception(e);
                    await Notify(
                        Translation.T("Nuotraukos įkelti nepavyko, pabandykite pasirinkti kitą nuotrauką."), title);
                }
            }
        }
        
        
    }
}
