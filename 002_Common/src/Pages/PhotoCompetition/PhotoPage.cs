/*
 * Shows one photo-competition entry full screen, with a rating bar and a strip for the photo's
 * author, loaded from the route "photocompetition/{action}" built from the id and an optional
 * image id. The base page fetches the JSON and hands it to ContentCallback, which checks the user
 * and then builds the view through _Content, or shows a no-results page. When a paginator list is
 * supplied, left and right swipes find the current item in it and re-sync the page with a
 * neighbour's image id. A star tap casts a vote and drops a cache entry. It then re-renders with
 * the item the server returns, or leaves the page when none is returned.
 */
using Common.DataModels;
using Common.Helpers;
using Common.Models;
using Common.Models.Db;
using Common.Models.Locale;
using Common.Models.Route;
using Common.Models.Service;
using Common.Models.Views;
using Common.Pages.Members;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Common.Pages.PhotoCompetition
{
    internal class PhotoPage : GenericJsonContentPage<GenericContainer<PhotoCompetitionItem>>
    {
        /// <summary>
        /// Used as the avatar's on-screen size and as the width and height passed to Media.Profile
        /// for its URL.
        /// </summary>
        private const int ProfileImageSize = 45;

        /// <summary>
        /// The id given to the constructor; it is reused in every swipe route and as the first
        /// argument to PhotoCompetitionModel.Vote.
        /// </summary>
        private readonly long _id;

        private readonly string _action;

        /// <summary>
        /// Chooses between five tappable voting stars and a read-only display of the average
        /// rating.
        /// </summary>
        private readonly bool _voting;

        /// <summary>
        /// May be null; when present, its List drives swiping and is changed in place after a vote.
        /// </summary>
        private readonly IGenericPaginator<PhotoCompetitionItem> _list;

        /// <summary>
        /// Created once and shared across re-renders; _Photo only swaps its Source, so
        /// OnSizeAllocated keeps sizing the image that is on screen.
        /// </summary>
        private readonly AppImage _photo = new AppImage
        {
            Aspect = Aspect.AspectFit,
            IsOpaque = true
        };

        /// <summary>
        /// The route carries "id" always and "img" only when imgId is given, as built by _Param.
        /// </summary>
        public PhotoPage(string title, string action, long id, long? imgId = null,
            IGenericPaginator<PhotoCompetitionItem> list = null, bool voting = true) : base(
            new RouteRequest($"photocompetition/{action}", _Param(id, imgId)))
        {
            Reports.Page(GetType(), TitleReports = "Fotokonkursas - nuotrauka");

            _list = list;
            _action = action;
            _id = id;
            _voting = voting;
            Title = title ?? Settings.DefaultTitle;
        }

        protected override string FilterPrefix()
        {
            return nameof(PhotoCompetition);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            if (_photo == null) return;

            _photo.HeightRequest = height;
        }

        /// <summary>
        /// Besides the base page's fetch, the vote handler calls this directly with the container
        /// returned by the server.
        /// </summary>
        protected override async Task ContentCallback(GenericContainer<PhotoCompetitionItem> data,
            ContentCallbackType type = ContentCallbackType.Default)
        {
            if (data == null)
                return;

            // If the user check fails, the method returns and the current content stays as it is.
            var valid = await IsContentCallbackValid(data.User);

            if (!valid)
                return;

            if (data.Data != null)
                _Content(data.Data);
            else
                NoResultsPage();
        }

        private void _Content(PhotoCompetitionItem data)
        {
            if (data == null)
                return;

            // The swipe handlers capture this reference, so items swapped into the list after a
            // vote are seen by later swipes.
            var list = _list?.List;

            var photoView = new PhotoView(_Photo(data.Photo), null, _Line(data), height1: 0.9,
                height2: 0.1);

            if (list != null && list.Any())
            {
                var swipeLeft = new SwipeGestureRecognizer {Direction = SwipeDirection.Left};

                swipeLeft.Swiped += (sender, args) => ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                {
                    // The position is looked up again at swipe time by the Id of the item being
                    // shown. The paginator is built with a page size of 1, and its NextPage is
                    // then used directly as a list index.
                    var index = list.FindIndex(x => x.Id == data.Id);

                    var paginator = new PaggedList<PhotoCompetitionItem>(list, list.Count, index, 1);

                    if (paginator.HasNextPage)
                    {
                        var next = list[paginator.NextPage];

                        // Requests the same action route with "img" set to the neighbour's id; the
                        // result comes back through ContentCallback and rebuilds the whole page.
                        if (next != null)
                            await Sync(new RouteRequest($"photocompetition/{_action}", _Param(_id, next.Id)));
                    }
                });

                // Mirrors the left swipe, moving to PreviousPage instead of NextPage.
                var swipeRight = new SwipeGestureRecognizer {Direction = SwipeDirection.Right};

                swipeRight.Swiped += (sender, args) => ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                {
                    var index = list.FindIndex(x => x.Id == data.Id);

                    var paginator = new PaggedList<PhotoCompetitionItem>(list, list.Count, index, 1);

                    if (paginator.HasPreviousPage)
                    {
                        var next = list[paginator.PreviousPage];

                        if (next != null)
                            await Sync(new RouteRequest($"photocompetition/{_action}", _Param(_id, next.Id)));
                    }
                });

                photoView.GestureRecognizers.Add(swipeLeft);

                photoView.GestureRecognizers.Add(swipeRight);
            }

            BackgroundColor = ColorPalette.Black.Background;

            Content = Settings.IsDebugLogEnabled ? new DebugLogLayoutView(photoView, GetType()) : photoView;
        }

        private StackLayout _Line(PhotoCompetitionItem item)
        {
            // The assert only reports; the null check below still guards against a null item.
            Reports.Assert(item != null, typeof(PhotoPage), nameof(_Line),
                "item == null");

            if (item == null) return new StackLayout();

            var layout = new StackLayout
            {
                Padding = 10d,
                BackgroundColor = ColorPalette.Black.Background.MultiplyAlpha(0.5d)
            };

            // The star row is placed above the author strip.
            layout.Children.Add(_Actions(item));

            layout.Children.Add(_Profile(item));

            return layout;
        }

        private AppImage _Photo(string item)
        {
            // An empty path gives a null Source, which clears the image. A path that is absolute
            // after FixSchema is used as is; any other path is resolved through Media.Gallery.
            var uri = !string.IsNullOrEmpty(item)
                ? ImageSource.FromUri(new Uri(Media.IsAbsolute(StringHelpers.FixSchema(item, "http"))
                    ? StringHelpers.FixSchema(item, "http")
                    : Media.Gallery(item)))
                : null;

            _photo.Source = uri;

            return _photo;
        }

        private static double _BorderThickness()
        {
            // Android gets a 20-unit border on the avatar circle; other platforms get none.
            return Device.RuntimePlatform == Device.Android ? 20d : 0d;
        }

        private View _Profile(PhotoCompetitionItem data)
        {
            var data0 = data.Member;

            // Uses the same absolute-or-relative rule as _Photo; a relative path is resolved by
            // Media.Profile using the member's sex and the avatar size.
            var uri = Media.IsAbsolute(StringHelpers.FixSchema(data0.Photo, "http"))
                ? new Uri(StringHelpers.FixSchema(data0.Photo, "http"))
                : new Uri(Media.Profile(data0.Photo, data0.Sex, ProfileImageSize, ProfileImageSize)
                );

            var circleImage = new CircleImage(_BorderThickness(), ColorPalette.White.Background)
            {
                HeightRequest = ProfileImageSize,
                WidthRequest = ProfileImageSize,
                Aspect = Aspect.AspectFill,
                IsOpaque = true,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Start,
                Source = new UriImageSource {Uri = uri}
            };

            var profilePhotoTapGestureRecognizer = new TapGestureRecognizer
            {
                Command = SingleRunCommand.Create(async () => await ProfilePhotoTapped(data0))
            };

            circleImage.GestureRecognizers.Add(profilePhotoTapGestureRecognizer);

            var layout0 = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Children =
                {
                    new Label {Text = data0.Title, HorizontalOptions = LayoutOptions.Start, TextColor = ColorPalette.White.Background, Style = StyleKit.ContentLabelStyle()},
                    new Label
                    {
                        Style = StyleKit.ContentLabelStyle(),
                        FontSize = 13d,
                        TextColor = ColorPalette.White.Background,
                        Text =
                            $"{Translation.T("Įvertinimas")}: {data.Rating}, {Translation.T("Balsavo").ToLower()}: {data.Total}"
                    }
                }
            };

            // The first column sizes itself to the avatar, and the second column takes the
            // remaining width for the name and rating labels.
            var grid = new Grid {ColumnSpacing = 10d, HorizontalOptions = LayoutOptions.FillAndExpand, Padding = new Thickness(10)};

            grid.ColumnDefinitions.Add(new ColumnDefinition {Width = GridLength.Auto});

            grid.ColumnDefinitions.Add(new ColumnDefinition
                {Width = new GridLength(1, GridUnitType.Star)});

            grid.RowDefinitions.Add(new RowDefinition {Height = GridLength.Auto});

            grid.Children.Add(circleImage, 0, 0);

            grid.Children.Add(layout0, 1, 0);

            return grid;
        }

        private StackLayout _Actions(PhotoCompetitionItem item)
        {
            var layout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.CenterAndExpand
            };

            if (_voting)
            {
                // With MyRating 3, stars 1 to 3 are filled and stars 4 and 5 are empty. They stay
                // clickable, but a tap then only shows the already-voted notice. Without MyRating,
                // all five stars are empty.
                if (item.MyRating != null)
                    for (var i = 1; i <= 5; i++)
                        layout.Children.Add(_Star(layout, item, i,
                            i > item.MyRating.GetValueOrDefault() && item.MyRating != null, true));
                else
                    for (var i = 1; i <= 5; i++)
                        layout.Children.Add(_Star(layout, item, i));
            }
            else
            {
                // Draws Ceiling(Rating) - 1 full stars, and the checks below add the last one. For
                // 3.6 this gives 3 full stars, then a half star because 0.6 > 0.35. For 4.0 it
                // gives 3 stars plus a full fourth. For 3.2 it gives 3 stars and nothing more. For
                // 0 it draws nothing.
                for (var i = 1; i < Math.Ceiling(item.Rating); i++)
                    layout.Children.Add(new AppImage
                    {
                        WidthRequest = 40d,
                        HeightRequest = 40d,
                        Source = "ico_star_white.png",
                        VerticalOptions = LayoutOptions.Center,
                        BackgroundColor = Color.Transparent
                    });

                var delta = item.Rating - Math.Floor(item.Rating);

                if (item.Rating > 0d && Math.Abs(delta) < double.Epsilon)
                    layout.Children.Add(new AppImage
                    {
                        WidthRequest = 40d,
                        HeightRequest = 40d,
                        Source = "ico_star_white.png",
                        VerticalOptions = LayoutOptions.Center,
                        BackgroundColor = Color.Transparent
                    });
                else if (delta > 0.35)
                    layout.Children.Add(new AppImage
                    {
                        WidthRequest = 40d,
                        HeightRequest = 40d,
                        Source = "ico_star_half_white.png",
                        VerticalOptions = LayoutOptions.Center,
                        BackgroundColor = Color.Transparent
                    });
            }

            return layout;
        }

        /// <summary>
        /// The defaults draw an empty, clickable star; iterator is the rating, from 1 to 5, that a
        /// tap on this star submits.
        /// </summary>
        private AppImage _Star(StackLayout layout, PhotoCompetitionItem item, int iterator, bool empty = true,
            bool clickable = true)
        {
            var width = 25;
            var height = 25;

            // UWP draws 40-unit stars; other platforms draw 25-unit stars.
            if (Device.RuntimePlatform == Device.UWP)
            {
                width = 40;
                height = 40;
            }

            var result = new AppImage
            {
                WidthRequest = width,
                HeightRequest = height
            };

            result.Source = empty ? "ico_star_empty_white.png" : "ico_star_white.png";

            result.VerticalOptions = LayoutOptions.Center;

            result.BackgroundColor = Color.Transparent;

            var imageTap = new TapGestureRecognizer
            {
                Command = SingleRunCommand.Create(() => ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                {
                    // Stars redrawn after a vote are created non-clickable, so further taps on
                    // them do nothing.
                    if (!clickable) return;

                    if (item.MyRating != null)
                    {
                        await Notify(Translation.T("Jūs jau balsavote"), Title);
                        return;
                    }

                    // Redraws the row at once with the chosen number of stars filled and every
                    // star non-clickable, before the server call returns.
                    if (layout.Children.Any()) layout.Children.Clear();

                    for (var i = 1; i <= 5; i++)
                        layout.Children.Add(_Star(layout, item, i, i > iterator, false));

                    // Submits the tapped star's value; the returned container holds the next photo
                    // to show, if there is one.
                    var info = await PhotoCompetitionModel.Vote(_id, item.Id, iterator);

                    var paginator = info;

                    // Drops the cached going-photo response so a later request does not show stale
                    // data.
                    if (Settings.IsDbCacheEnabled)
                        await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.PhotoCompetitionGoingPhoto);

                    if (paginator?.Data != null)
                    {
                        // Keeps the list length fixed while making the new photo reachable by
                        // swiping. For example, [A,B,C] with D returned becomes [B,C,D].
                        if (_list != null && _list.List.Count > 1 && _list.List.All(x => x.Id != paginator.Data.Id))
                        {
                            var first = _list.List.First();
                            _list.List.Remove(first);
                            _list.List.Add(paginator.Data);
                        }

                        // Rebuilds the page for the returned photo through the normal content
                        // path.
                        await ContentCallback(paginator);
                    }
                    else if (Connectivity.IsConnected)
                    {
                        // A null result while connected is treated as every photo having been
                        // voted on: the user is notified and taken to GoingPage.
                        await Notify(Translation.T("Jūs prabalsavote už visas šio konkurso nuotraukas."), Title);
                        await Navigation.PushAsync(new GoingPage());
                    }
                    else
                    {
                        // When offline, five clickable empty stars are restored so the user can
                        // retry.
                        if (layout.Children.Any()) layout.Children.Clear();

                        for (var i = 1; i <= 5; i++)
                            layout.Children.Add(_Star(layout, item, i, true, true));

                        await Notify(Translation.T("Ryšio klaida. Bandykite dar kartą"), Title);
                    }
                })
                )
            };

            result.GestureRecognizers.Add(imageTap);

            return result;
        }

        private async Task ProfilePhotoTapped(MemberItem item)
        {
            await Navigation.PushAsync(new ProfilePage(new MemberListItem(item)));
        }

        private static RouteParams _Param(long id, long? imgId = null)
        {
            // "id" is always set; "img" is added only when an image id is given, so the first load
            // can omit it.
            RouteParams param = new RouteParams().Set("id", id);
            
            if(imgId != null)
                param.Set("img", imgId);

            return param;
        }
    }
}
