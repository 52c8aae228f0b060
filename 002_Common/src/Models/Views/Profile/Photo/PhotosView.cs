/*
 * Shows a member's profile photos in a horizontal snapping carousel, with a "current / total"
 * counter at the top and a row of round action buttons along the bottom. Either constructor first
 * works out a main photo URL and placeholder from the member data, then calls _Constructor, which
 * seeds _list with that one photo and builds the carousel, counter and buttons. Later, AppendAsync
 * replaces that seed with the member's main photo and appends gallery photos on the main thread.
 * UpdateButtons reveals the buttons, which start hidden. Scrolling updates the counter and
 * preloads the next image.
 */
using System.Threading.Tasks;
using Common.DataModels;
using Common.Helpers;
using Common.Models.DataTemplates;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;

namespace Common.Models.Views.Profile.Photo
{
    public class PhotosView : AbsoluteLayout
    {
        public const int CircleButtonSize = 70;

        /// <summary>
        /// The carousel is as wide as the screen and 1.5 times as tall as it is wide, before
        /// _dimensionScale is applied.
        /// </summary>
        private static readonly double DimensionWidth = App.ScreenSize.Width;
        private static readonly double DimensionHeight = App.ScreenSize.Width * ImageRatio;
        
        private const double WidthLimit = 550d;
        private const double ImageRatio = 1.5d;

        /// <summary>
        /// Requested image size is capped at 500 wide: a 400-wide screen asks for 400x600 images,
        /// while an 800-wide screen asks for 500x750.
        /// </summary>
        private static readonly double ImageDimensionWidth = Math.Min(App.ScreenSize.Width, 500d);
        private static readonly double ImageDimensionHeight = ImageDimensionWidth * ImageRatio;

        /// <summary>
        /// Wide screens shrink the carousel height: a 600-wide screen exceeds the 550 limit, so the
        /// height becomes 600 * 1.5 * 0.65 = 585.
        /// </summary>
        private readonly double _dimensionScale = DimensionWidth > WidthLimit ? 0.65 : 1;

        private readonly WantToMeetButton _wantToMeetImageButton;
        private readonly AppImage _quizImageButton;

        private readonly Action _callbackMessage;
        
        [SuppressMessage("ReSharper", "CollectionNeverUpdated.Local")]
        private ObservableRangeCollection<AlbumListItem> _list;

        /// <summary>
        /// Last 1-based centre position shown in the counter, kept so the Scrolled handler skips
        /// repeated events for the same item.
        /// </summary>
        private int _index;

        private Frame _stepper;
        private Label _stepperLabel;
        private CollectionView _carousel;
        private Grid _buttons;
        private AppImage _messageButton;

        public PhotosView(
            MemberListItem item,
            WantToMeetButton wantToMeetImageButton,
            AppImage quizImageButton,
            Action callbackMessage,
            Action<AlbumListItem> callbackComments)
        {
            // If the item is null, the view is left empty: no list, carousel or buttons are
            // created, so the public methods return early or do nothing.
            Reports.Assert(item != null, typeof(PhotosView), nameof(PhotosView),
                $"{nameof(item)} == null");
            
            if (item == null)
                return;

            _callbackMessage = callbackMessage;

            // Blocked members get neither the want-to-meet button nor the quiz button, so _Buttons
            // shows only the message button for them.
            if (!item.IsBlocked)
            {
                _wantToMeetImageButton = _Enabled(item.Sex, item.Age)
                    ? wantToMeetImageButton
                    : null;
                _quizImageButton = quizImageButton;
            }

            // Precomputed list URLs are preferred. Otherwise the URL is built from the member's
            // photo, or from sex alone when there is no photo.
            var url = item.UrlForList;
            if (string.IsNullOrEmpty(url))
                url = !string.IsNullOrEmpty(item.Photo)
                    ? _UrlLarge(item.Photo, item.Sex)
                    : _UrlLarge(item.Sex);
            
            var urlPlaceholder = item.UrlPlaceholderForList;
            if (string.IsNullOrEmpty(urlPlaceholder))
                urlPlaceholder = !string.IsNullOrEmpty(item.Photo)
                    ? _UrlPlaceholder(item.Photo, item.Sex)
                    : _UrlPlaceholder(item.Sex);

            _Constructor(
                url,
                urlPlaceholder,
                Media.IsDefault(item.Photo),
                item.IsVipDiamond,
                item.IsVipGold,
                item.IsVipSilver,
                item.IsAdmin,
                item.IsFollowed,
                item.IsPhotoVerified,
                false,
                callbackComments);
        }

        public PhotosView(MemberItem item,
            WantToMeetButton wantToMeetImageButton,
            AppImage quizImageButton,
            Action callbackMessage,
            Action<AlbumListItem> callbackComments)
        {
            Reports.Assert(item != null, typeof(PhotosView), nameof(PhotosView),
                $"{nameof(item)} == null");

            if (item == null)
                return;

            _callbackMessage = callbackMessage;
            // Unlike the list-item constructor, this one does not check for blocking: the
            // want-to-meet button depends only on _Enabled, and the quiz button is always kept.
            _wantToMeetImageButton = _Enabled(item.Sex, item.Age) ? wantToMeetImageButton : null;
            _quizImageButton = quizImageButton;

            var url = !string.IsNullOrEmpty(item.Photo)
                ? _UrlLarge(item.Photo, item.Sex)
                : _UrlLarge(item.Sex);
            var urlPlaceholder = !string.IsNullOrEmpty(item.Photo)
                ? _UrlPlaceholder(item.Photo, item.Sex)
                : _UrlPlaceholder(item.Sex);

            _Constructor(
                url,
                urlPlaceholder,
                Media.IsDefault(item.Photo),
                item.IsVipDiamond,
                item.IsVipGold,
                item.IsVipSilver,
                item.IsAdmin,
                item.IsFollowed,
                item.IsPhotoVerified,
                item.HasCommunicatedBefore,
                callbackComments);
        }

        /// <summary>
        /// Reveals every button, since _Buttons creates them hidden. When the member has no quiz,
        /// it also takes the quiz button out of the grid and sets its column width to 0, so the
        /// remaining buttons close up.
        /// </summary>
        public void UpdateButtons(MemberItem member)
        {
            if (member == null)
                return;

            if (_buttons != null && _buttons.Children.Any())
            {
                foreach (var child in _buttons.Children)
                    child.IsVisible = true;

                if (!member.HasQuiz)
                {
                    // Children are added to the grid in column order, so the child index is also
                    // the index of its column definition.
                    var indexQuiz = _buttons.Children.IndexOf(_quizImageButton);
                    if (indexQuiz != -1)
                    {
                        _quizImageButton.Margin = 0;
                        _buttons.Children.RemoveAt(indexQuiz);
                        _buttons.ColumnDefinitions[indexQuiz].Width = 0;
                    }
                }
            }

            // A positive quiz score switches the quiz icon to blue, and earlier communication
            // switches the message icon to blue.
            if (_quizImageButton != null
                && member.QuizScore > 0)
                _quizImageButton.Source = "ico_question_circle_blue.png";

            if (member.HasCommunicatedBefore
                && _messageButton != null)
                _messageButton.Source = "ico_message_circle_blue.png";
        }

        /// <summary>
        /// Returns at once only when the photo dictionary is empty and the gallery is an empty,
        /// non-null list. A null gallery still goes on, so _PhotosAsync runs and the counter is
        /// refreshed.
        /// </summary>
        public void AppendAsync(Dictionary<int, string> list, MemberItem item)
        {
            if (!list.Any()
                && item.GalleryPhotos != null
                && !item.GalleryPhotos.Any())
                return;
            
            ExtendedMainThread.BeginInvokeOnMainThread(async () =>
            {
                if (item.GalleryPhotos != null
                    && item.GalleryPhotos.Any())
                {
                    // The main photo must replace the list first, because _PhotosAsync clears the
                    // list; the gallery photos are then appended after it.
                    await _PhotosAsync(list, item.Sex);
                    _GalleryPhotos(item);
                }
                else
                    await _PhotosAsync(list, item.Sex);

                if (_list == null)
                    return;
                
                if (_stepper != null
                    && _stepperLabel != null)
                {
                    // The counter appears only once there is more than one photo, and it restarts
                    // at "1 / N" because the list was rebuilt.
                    _stepper.IsVisible = _list.Count > 1;
                    _stepperLabel.Text = _FormatHeaderLabel(1);
                }
                
                if (_list.Any())
                {
                    // The item at index 1 is the one the user will see next, so its placeholder
                    // and full image are preloaded.
                    var next = _list.ElementAtOrDefault(1);
                    if (!string.IsNullOrEmpty(next?.Photo))
                        await ImageServiceHelper.PreloadAsync(new List<string>
                        {
                            next.PlaceholderPhoto, next.Photo
                        });
                }
            });
        }

        /// <summary>
        /// Jumps without animation to the photo with the given id. Nothing happens if the view was
        /// never built or the id is not in the list, and any exception thrown by the carousel's
        /// ScrollTo is swallowed.
        /// </summary>
        public void ScrollTo(long id)
        {
            if (_carousel == null || _list == null)
                return;

            var sub = _list.FirstOrDefault(x => x.Id == id);
            if (sub == null)
                return;

            try
            {
                _carousel.ScrollTo(sub, animate: false);
            }
            catch
            { 
            }
        }

        private void _Constructor(
            string url,
            string urlPlaceholder,
            bool noPhoto,
            bool isVipDiamond,
            bool isVipGold,
            bool isVipSilver,
            bool isAdmin,
            bool followed,
            bool verified,
            bool hasCommunicatedBefore,
            Action<AlbumListItem> callbackComments)
        {
            // The list starts with a single main photo, so the carousel has something to show
            // before AppendAsync delivers the rest.
            _list = new ObservableRangeCollection<AlbumListItem>(new List<AlbumListItem>
            {
                new AlbumListItem
                {
                    Photo = url,
                    PlaceholderPhoto = urlPlaceholder,
                    NoPhoto = noPhoto
                }
            });

            _stepper = new Frame
            {
                IsVisible = false,
                HasShadow = false,
                CornerRadius = 10,
                Padding = new Thickness(10, 3),
                BackgroundColor = ColorPalette.Black.Background.MultiplyAlpha(0.5),
                Content = _stepperLabel = new Label
                {
                    Style = StyleKit.ContentLabelStyle(),
                    TextColor = Color.White
                }
            };

            // Each item template gets the full unscaled size, plus left and right tap handlers
            // that wrap around the ends of the list.
            _carousel = new CollectionView
            {
                WidthRequest = DimensionWidth,
                HeightRequest = DimensionHeight * _dimensionScale,
                ItemsUpdatingScrollMode = ItemsUpdatingScrollMode.KeepItemsInView,
                ItemTemplate = new DataTemplate(() => new ProfilePhotoDataTemplateViewModel(
                    new Size(DimensionWidth, DimensionHeight),
                    tappedLeft =>
                    {
                        if (_carousel == null
                            || _list == null
                            || !_list.Any())
                            return;

                        // Going left from the first item finds no element at index -1, so the
                        // carousel wraps to the last photo. The same happens when the tapped item
                        // is not found, because ElementAtOrDefault(-2) also gives null.
                        var index = _list.IndexOf(tappedLeft);

                        var left = _list.ElementAtOrDefault(index - 1);
                        if (left != null)
                            _carousel.ScrollTo(left);
                        else
                        {
                            var last = _list.LastOrDefault();
                            if (last != null)
                                _carousel.ScrollTo(last);
                        }
                    },
                    tappedRight =>
                    {
                        if (_carousel == null
                            || _list == null
                            || !_list.Any())
                            return;

                        var index = _list.IndexOf(tappedRight);
                        if (index == -1)
                            return;

                        // Going right from the last item finds no next element, so the carousel
                        // wraps back to the first photo.
                        var right = _list.ElementAtOrDefault(index + 1);
                        if (right != null)
                            _carousel.ScrollTo(right);
                        else
                        {
                            var first = _list.FirstOrDefault();
                            if (first != null)
                                _carousel.ScrollTo(first);
                        }
                    },
                    callbackComments,
                    isVipDiamond,
                    isVipGold,
                    isVipSilver,
                    isAdmin,
                    verified,
                    _dimensionScale)),
                ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal)
                {
                    SnapPointsType = SnapPointsType.MandatorySingle,
                    SnapPointsAlignment = SnapPointsAlignment.Center
                }
            };

            BugFixHelper.BugFix41584(_carousel, _list);

            _carousel.Scrolled += async (sender, args) =>
            {
                if (_stepperLabel == null)
                    return;
                
                // CenterItemIndex is 0-based and the counter is 1-based. With the centre at index
                // 2, the label shows "3 / N", and _list[3], the photo after it, is preloaded.
                var index = args.CenterItemIndex + 1;
                if (index == _index)
                    return;

                _stepperLabel.Text = _FormatHeaderLabel(_index = index);
                
                var next = _list.ElementAtOrDefault(index);
                if (!string.IsNullOrEmpty(next?.Photo))
                    await ImageServiceHelper.PreloadAsync(new List<string>
                    {
                        next.PlaceholderPhoto, next.Photo
                    });
            };

            var stepperContainer = new StackLayout
            {
                Margin = new Thickness(0, 10, 10, 9),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Children = { _stepper },
            };

            _buttons = _Buttons(followed, hasCommunicatedBefore, verified);

            // All bounds are proportional. The carousel fills the whole view, the counter takes
            // the top 10% of the height, and the button row takes the bottom 20%.
            SetLayoutBounds(_carousel, new Rectangle(1, 1,1, 1));
            SetLayoutFlags(_carousel, AbsoluteLayoutFlags.All);
            
            SetLayoutBounds(stepperContainer, new Rectangle(1, 0, 1, 0.1));
            SetLayoutFlags(stepperContainer, AbsoluteLayoutFlags.All);

            SetLayoutBounds(_buttons, new Rectangle(1, 1, 1, 0.2));
            SetLayoutFlags(_buttons, AbsoluteLayoutFlags.All);

            // Children are added in this order so that the counter and buttons are drawn on top of
            // the carousel.
            Children.Add(_carousel);
            Children.Add(stepperContainer);
            Children.Add(_buttons);

            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.FillAndExpand;
        }

        /// <summary>
        /// The want-to-meet button is allowed only when the member's sex differs from the user's,
        /// the user's age is within 20 years of the member's, and the user has a photo with a face.
        /// For example, a member aged 30 allows user ages 10 to 50.
        /// </summary>
        private static bool _Enabled(int sex, int age)
        {
            return sex != PropertyStorage.Sex
                   && age - 20 <= PropertyStorage.Age
                   && PropertyStorage.Age <= age + 20
                   && PropertyStorage.HasPhotoWithFace;
        }

        /// <summary>
        /// Uses the value of the first dictionary entry in enumeration order as the main photo,
        /// keeps the placeholder of the current first item, and preloads the full image before
        /// showing it.
        /// </summary>
        private async Task _PhotosAsync(Dictionary<int, string> list, int sex)
        {
            if (_list == null
                || list == null
                || !list.Any())
                return;

            var url = list.Take(1).Select(x => x.Value).FirstOrDefault();
            
            var placeholder = _list.FirstOrDefault();

            var item = new AlbumListItem
            {
                Photo = _UrlLarge(url, sex),
                PlaceholderPhoto = placeholder?.PlaceholderPhoto,
                NoPhoto = Media.IsDefault(url)
            };

            await _PreloadPhotosAsync(new List<AlbumListItem>
            {
                item
            });

            // Replace clears the collection and leaves only this item, so any earlier gallery
            // photos are removed. AppendAsync appends them again afterwards.
            _list.Replace(item);
        }

        private void _GalleryPhotos(MemberItem item)
        {
            if (_list == null || item.GalleryPhotos == null || !item.GalleryPhotos.Any())
                return;
            
            // Builds a new item instead of changing the gallery entry, with the photo and
            // placeholder turned into sized gallery URLs and the id, album id, like and comment
            // data copied over.
            static AlbumListItem Convert(AlbumListItem x)
            {
                return new AlbumListItem
                {
                    Id = x.Id,
                    AlbumId = x.AlbumId,
                    Photo = _UrlGalleryLarge(x.Photo),
                    PlaceholderPhoto = _UrlGalleryPlaceholder(x.Photo),
                    NoPhoto = Media.IsDefault(x.Photo),
                    Liked = x.Liked,
                    TotalComments = x.TotalComments,
                    TotalLikes = x.TotalLikes,
                };
            }
            
            var tmp = item.GalleryPhotos.Select(Convert).ToList();
            _list.AddRange(tmp, NotifyCollectionChangedAction.Add);
        }

        private static async Task _PreloadPhotosAsync(IReadOnlyCollection<AlbumListItem> list)
        {
            if (list== null || !list.Any())
                return;
            
            await ImageServiceHelper.PreloadAsync(list
                .Where(sub => !string.IsNullOrEmpty(sub.Photo))
                .Select(x => x.Photo)
                .ToList());
        }

        /// <summary>
        /// Lays out want-to-meet, quiz and message buttons, skipping the ones that were not
        /// assigned, as equal star-width columns in a single row. Each button gets a 10-unit side
        /// margin and starts hidden until UpdateButtons runs.
        /// </summary>
        private Grid _Buttons(bool isFollowed, bool hasCommunicatedBefore, bool verified)
        {
            _messageButton = AppButton.Image(
                hasCommunicatedBefore
                    ? "ico_message_circle_blue.png"
                    : "ico_message_circle_white.png",
                (sender, args) => { _callbackMessage?.Invoke(); },
                CircleButtonSize,
                CircleButtonSize,
                "ProfilePageWriteMessageButton", GetType(),
                isFollowed ? "Atžymėti" : "Pažymėti");

            var grid = new Grid
            {
                HorizontalOptions = LayoutOptions.Center,
                ColumnSpacing = 0
            };
            
            grid.RowDefinitions.Add(new RowDefinition
            {
                Height = new GridLength(1, GridUnitType.Star)
            });

            var list = new List<View>();
            if (_wantToMeetImageButton != null)
                list.Add(_wantToMeetImageButton);
            if (_quizImageButton != null)
                list.Add(_quizImageButton);
            // The message button is always present and always last, so a blocked member's grid has
            // just one column.
            list.Add(_messageButton);

            foreach (var child in list)
            {
                child.Margin = new Thickness(10, 0);
                child.IsVisible = false;
            }

            var i = 0;
            foreach (var child in list)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition
                {
                    Width = new GridLength(1, GridUnitType.Star)
                }); 
                
                grid.Children.Add(child, i++, 0);
            }
                
            return grid;
        }

        /// <summary>
        /// Returns null before the list exists. Otherwise it gives "value / count", for example "2
        /// / 5".
        /// </summary>
        private string _FormatHeaderLabel(int value)
        {
            if (_list == null)
                return null;

            return string.Format("{0} / {1}",
                value,
                _list.Count);
        }

        private static string _UrlLarge(int sex)
        {
            return Media.Profile(null, sex, ImageDimensionWidth, ImageDimensionHeight);
        }

        private static string _UrlPlaceholder(int sex)
        {
            return Media.ProfilePlaceholder(null, sex, ImageDimensionWidth, ImageDimensionHeight);
        }

        /// <summary>
        /// An input that is already an absolute URL after FixSchema is returned as it is. A
        /// relative value is turned into a sized profile image URL by Media.Profile.
        /// </summary>
        private static string _UrlLarge(string item, int sex)
        {
            return !Media.IsAbsolute(item.FixSchema())
                ? Media.Profile(item, sex, ImageDimensionWidth, ImageDimensionHeight)
                : item.FixSchema();
        }

        private static string _UrlPlaceholder(string item, int sex)
        {
            return !Media.IsAbsolute(item.FixSchema())
                ? Media.ProfilePlaceholder(item, sex, ImageDimensionWidth, ImageDimensionHeight)
                : item.FixSchema();
        }

        /// <summary>
        /// Empty gallery paths give null, so those items have no photo and are skipped by the
        /// preloading checks.
        /// </summary>
        private static string _UrlGalleryLarge(string item)
        {
            if (string.IsNullOrEmpty(item))
                return null;
            
            return !Media.IsAbsolute(item.FixSchema())
                ? Media.GalleryLarge(item, ImageDimensionWidth, ImageDimensionHeight, "profile")
                : item.FixSchema();
        }
        
        private static string _UrlGalleryPlaceholder(string item)
        {
            if (string.IsNullOrEmpty(item))
                return null;
            
            return !Media.IsAbsolute(item.FixSchema())
                ? Media.GalleryPlaceholder(item, ImageDimensionWidth, ImageDimensionHeight)
                : item.FixSchema();
        }
    }
}
