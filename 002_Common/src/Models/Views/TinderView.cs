using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.DataModels;
using Common.Models.DataTemplates;
using Xamarin.Forms;

namespace Common.Models.Views
{
    /// <summary>
    /// Stack of swipe cards. The front card follows the finger; let go past a third of the width
    /// it flies out and the swipe callback of that side gets the card's data. The two round
    /// buttons below do the same without dragging: the left one (leftIcon) throws the card to the
    /// right, the right one (rightIcon) to the left, matching the like and nope labels of the card.
    /// </summary>
    public class TinderView : AbsoluteLayout
    {
        public delegate void TinderEventHandler();

        #region private fields

        /// <summary>
        /// Share of the view width the card has to be dragged before it counts as a swipe.
        /// </summary>
        private const double SwipeThreshold = 0.3;
        private const double MaxRotation = 15;
        private const uint SwipeAnimationLength = 250;
        private const uint ReturnAnimationLength = 150;
        private const int ButtonSize = 70;

        /// <summary>
        /// Room kept free below the photo for the buttons.
        /// </summary>
        private const double ButtonsAreaHeight = 100;

        private const string DefaultLeftIcon = "ico_wave_circle_blue.png";
        private const string DefaultRightIcon = "ico_times_circle_pink.png";

        private readonly Action<TinderViewData> _swipeLeftCallback;
        private readonly Action<TinderViewData> _swipeRightCallback;
        private readonly Action _photoClickCallback;

        private readonly StackLayout _buttons;

        private TinderDataTemplateViewModel _front;
        private TinderDataTemplateViewModel _back;
        private StackLayout _gameEndedLayout;

        private List<TinderViewData> _data = new List<TinderViewData>();
        private bool _isEnabled = true;
        private bool _isSwiping;
        private int _photoHeightDelta;
        private Size _boundSize = Size.Zero;

        #endregion

        #region protected fields

        /// <summary>
        /// Background alpha of the labels laid over the photo.
        /// </summary>
        protected const double LabelOpacity = 0.4;

        #endregion

        #region public fields

        /// <summary>
        /// The card in front, or null when there is none.
        /// </summary>
        public TinderViewData Data => _front.BindingContext as TinderViewData;

        #endregion

        #region init

        /// <summary>
        /// titlePosition places the name label on the card (see TinderDataTemplateViewModel).
        /// </summary>
        public TinderView(Action<TinderViewData> swipeLeftCallback, Action<TinderViewData> swipeRightCallback, Action photoClickCallback, Point? titlePosition = null, string leftIcon = null, string rightIcon = null)
        {
            _swipeLeftCallback = swipeLeftCallback;
            _swipeRightCallback = swipeRightCallback;
            _photoClickCallback = photoClickCallback;

            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.FillAndExpand;

            _back = _Card(titlePosition);
            _front = _Card(titlePosition);

            // The back card is added first so the front one is drawn over it.
            Children.Add(_back);
            Children.Add(_front);

            _buttons = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 40,
                Margin = new Thickness(0, 0, 0, 15),
                Children =
                {
                    _Button(leftIcon ?? DefaultLeftIcon, true),
                    _Button(rightIcon ?? DefaultRightIcon, false)
                }
            };

            AbsoluteLayout.SetLayoutBounds(_buttons, new Rectangle(0.5, 1, AutoSize, AutoSize));
            AbsoluteLayout.SetLayoutFlags(_buttons, AbsoluteLayoutFlags.PositionProportional);
            Children.Add(_buttons);
        }

        private TinderDataTemplateViewModel _Card(Point? titlePosition)
        {
            var card = new TinderDataTemplateViewModel(titlePosition, ButtonsAreaHeight);

            AbsoluteLayout.SetLayoutBounds(card, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(card, AbsoluteLayoutFlags.All);

            var pan = new PanGestureRecognizer();
            pan.PanUpdated += _OnPanUpdated;
            card.GestureRecognizers.Add(pan);

            card.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = SingleRunCommand.Create(() =>
                {
                    // Only the front card opens; the back one is covered anyway.
                    if (card != _front || !_isEnabled || _isSwiping || Data == null)
                    {
                        return;
                    }

                    _photoClickCallback?.Invoke();
                })
            });

            return card;
        }

        private View _Button(string icon, bool swipeRight)
        {
            // AppButton.Image already calls the handler on the main thread.
            return AppButton.Image(icon, async (sender, args) =>
            {
                await _Swipe(swipeRight);
            }, ButtonSize, ButtonSize, "TinderButton", GetType());
        }

        #endregion

        #region layout

        /// <summary>
        /// Shown instead of the cards once the game has ended.
        /// </summary>
        protected virtual StackLayout OnGameEndedLayout()
        {
            return new StackLayout();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // The card sizes its photo from its own size when it is bound, so the cards are bound
            // again once they have one.
            var size = new Size(width, height);
            if (width > 0 && height > 0 && size != _boundSize)
            {
                _boundSize = size;
                _Bind();
            }
        }

        /// <summary>
        /// Shrinks the photos of both cards by delta, e.g. for a view shown above the cards.
        /// </summary>
        public void UpdatePhotoHeight(int delta)
        {
            _photoHeightDelta = delta;
            _front.UpdatePhotoHeight(delta);
            _back.UpdatePhotoHeight(delta);
        }

        #endregion

        #region game

        /// <summary>
        /// Replaces the cards: the first item goes in front, the second behind it. An empty list
        /// ends the game.
        /// </summary>
        public void Load(List<TinderViewData> data)
        {
            _data = data?.ToList() ?? new List<TinderViewData>();

            if (!_data.Any())
            {
                EndGame();
                return;
            }

            ResumeGame();
            _Bind();
        }

        public virtual void EndGame()
        {
            _gameEndedLayout ??= _AddGameEndedLayout();

            _front.IsVisible = false;
            _back.IsVisible = false;
            _buttons.IsVisible = false;
            _gameEndedLayout.IsVisible = true;
        }

        /// <summary>
        /// Undoes EndGame: the cards and buttons come back, the ended layout goes.
        /// </summary>
        public void ResumeGame()
        {
            if (_gameEndedLayout != null)
            {
                _gameEndedLayout.IsVisible = false;
            }

            _front.IsVisible = true;
            _back.IsVisible = true;
            _buttons.IsVisible = true;
        }

        /// <summary>
        /// Lets swipes and taps through again.
        /// </summary>
        public Task Enable()
        {
            _isEnabled = true;
            _buttons.Opacity = 1;

            return Task.CompletedTask;
        }

        /// <summary>
        /// Ignores swipes and taps until Enable, e.g. while a vote is being sent.
        /// </summary>
        public Task Disable()
        {
            _isEnabled = false;
            _buttons.Opacity = 0.5;

            return Task.CompletedTask;
        }

        private StackLayout _AddGameEndedLayout()
        {
            var layout = OnGameEndedLayout();

            AbsoluteLayout.SetLayoutBounds(layout, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(layout, AbsoluteLayoutFlags.All);
            Children.Add(layout);

            return layout;
        }

        private void _Bind()
        {
            _Reset(_front);
            _Reset(_back);

            // Set to null first so the same item is bound again with the card's current size.
            _front.BindingContext = null;
            _front.BindingContext = _data.ElementAtOrDefault(0);
            _back.BindingContext = null;
            _back.BindingContext = _data.ElementAtOrDefault(1);

            if (_photoHeightDelta != 0)
            {
                UpdatePhotoHeight(_photoHeightDelta);
            }
        }

        private static void _Reset(View card)
        {
            card.TranslationX = 0;
            card.TranslationY = 0;
            card.Rotation = 0;
        }

        #endregion

        #region swipe

        /// <summary>
        /// Gestures come in on the main thread, so the swipe runs right here.
        /// </summary>
        private async void _OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            if (sender != _front || !_isEnabled || _isSwiping || Data == null)
            {
                return;
            }

            switch (e.StatusType)
            {
                case GestureStatus.Running:
                    _front.TranslationX = e.TotalX;
                    _front.TranslationY = e.TotalY;
                    // Tilts with the drag, up to MaxRotation at a full width.
                    _front.Rotation = MaxRotation * Math.Max(-1, Math.Min(1, e.TotalX / Math.Max(Width, 1)));
                    break;

                case GestureStatus.Completed:
                    // Decided on the last position reached, since some platforms report no totals
                    // on completion.
                    if (Math.Abs(_front.TranslationX) > Width * SwipeThreshold)
                    {
                        await _Swipe(_front.TranslationX > 0);
                    }
                    else
                    {
                        await _Return(_front);
                    }

                    break;

                case GestureStatus.Canceled:
                    await _Return(_front);
                    break;
            }
        }

        private static async Task _Return(View card)
        {
            await Task.WhenAll(
                card.TranslateTo(0, 0, ReturnAnimationLength, Easing.CubicOut),
                card.RotateTo(0, ReturnAnimationLength, Easing.CubicOut));
        }

        /// <summary>
        /// Throws the front card out to one side, brings the back card forward and then hands the
        /// thrown card's data to the callback of that side.
        /// </summary>
        private async Task _Swipe(bool right)
        {
            if (!_isEnabled || _isSwiping || !(_front.BindingContext is TinderViewData item))
            {
                return;
            }

            _isSwiping = true;

            var card = _front;
            var direction = right ? 1 : -1;
            var distance = Math.Max(Width, 1) * 1.5;

            try
            {
                await Task.WhenAll(
                    card.TranslateTo(direction * distance, card.TranslationY, SwipeAnimationLength, Easing.CubicIn),
                    card.RotateTo(direction * MaxRotation, SwipeAnimationLength, Easing.CubicIn));

                // The thrown card goes behind and takes the item after the new front one.
                _front = _back;
                _back = card;
                LowerChild(card);
                _Reset(card);

                _data.Remove(item);
                card.BindingContext = _data.ElementAtOrDefault(1);

                if (_photoHeightDelta != 0)
                {
                    card.UpdatePhotoHeight(_photoHeightDelta);
                }
            }
            finally
            {
                _isSwiping = false;
            }

            (right ? _swipeRightCallback : _swipeLeftCallback)?.Invoke(item);
        }

        #endregion

        /// <summary>
        /// What one card shows: the member and, in the quick-reply game, the message received.
        /// </summary>
        public class TinderViewData
        {
            public long UserId { get; set; }

            /// <summary>
            /// 1 online, 2 idle, anything else neither.
            /// </summary>
            public int Status { get; set; }

            public string Name { get; set; }

            public string Location { get; set; }

            public int Sex { get; set; }

            public int Age { get; set; }

            /// <summary>
            /// Metres; 0 hides it.
            /// </summary>
            public int Distance { get; set; }

            /// <summary>
            /// Absolute address of the card's photo.
            /// </summary>
            public string Photo { get; set; }

            public string Message { get; set; }

            public List<AlbumListItem> Photos { get; set; }

            public bool PhotoVerified { get; set; }

            public string PhotoUrl => Photo;
        }
    }
}
