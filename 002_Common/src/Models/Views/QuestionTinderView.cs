/*
 * Card-voting view for the question game, built on TinderView. Load takes a QuestionGameResponse
 * and ends the game when it has no users. Otherwise it resumes the game, records the age range,
 * may show a free-point alert, updates the free-points badge and hands the users to the base Load
 * as TinderViewData. The badge is created once in the constructor, shows the votes left until a
 * free point and opens a popup when tapped. When the game ends, the badge is hidden and the ended
 * layout offers a button that raises ChangeAgeClicked.
 */
using Common.Models.Locale;
using System;
using System.Linq;
using Xamarin.Forms;
using Common.DataModels;
using Common.Helpers;
using System.Threading.Tasks;
using Common.Extensions;
using Common.Models.DataTemplates;

namespace Common.Models.Views
{
    public class QuestionTinderView : TinderView
    {
        /// <summary>
        /// Raised with no arguments by the button in the game-ended layout.
        /// </summary>
        public event TinderEventHandler? ChangeAgeClicked;

        #region private fields

        const double TextLabelOpacity = 0.8;

        Label? _freePointsLabel;
        Frame? _freePointsFrame;

        #endregion

        #region public fields

        /// <summary>
        /// AgeFrom and AgeTo are set from response.CurrentAgeRange on each Load that has users; a
        /// Load without users keeps the previous values.
        /// </summary>
        public int AgeFrom { get; private set; }

        public int AgeTo { get; private set; }

        #endregion

        #region init

        public QuestionTinderView(INavigation navigation, int sex, Action<TinderViewData> swipeLeftCallback, Action<TinderViewData> swipeRightCallback, Action photoClickCallback, Point? titlePosition = null) : base(swipeLeftCallback, swipeRightCallback, photoClickCallback, titlePosition, leftIcon: "ico_cafe_circle_white.png", rightIcon: "ico_times_circle_white.png")
        {
            _AddFreePointsIndicator(navigation);
        }

        #endregion

        #region add free points indicator

        void _AddFreePointsIndicator(INavigation navigation)
        {
            _freePointsLabel = new Label { Style = StyleKit.ContentLabelStyleH4(), FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.Start, TextColor = Color.White };
            // Opacity 0.8 fades the whole badge, icon and text included, on top of the
            // LabelOpacity alpha of its black background.
            _freePointsFrame = new Frame
            {
                Opacity = TextLabelOpacity,
                HasShadow = false,
                CornerRadius = 12,
                Padding = 12,
                BackgroundColor = Color.FromRgba(0, 0, 0, LabelOpacity),
                BorderColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Center,
                Content = new StackLayout
                {
                    Spacing = 6,
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.Center,
                    Children =
                    {
                        new AppImage
                        {
                            WidthRequest = 20,
                            HeightRequest = 20,
                            Source = "ico_wedding_gift_white.png",
                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            BackgroundColor = Color.Transparent
                        },
                        _freePointsLabel
                    }
                }
            };

            // PositionProportional places the auto-sized badge near the bottom-right: with a
            // parent 400 wide and a badge 100 wide, x = (400 - 100) * 0.95 = 285.
            AbsoluteLayout.SetLayoutBounds(_freePointsFrame, new Rectangle(0.95, 0.97, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(_freePointsFrame, AbsoluteLayoutFlags.PositionProportional);
            Children.Add(_freePointsFrame);

            var recognizer = new TapGestureRecognizer
            {
                Command = SingleRunCommand.Create(() =>
                {
                    ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                    {
                        // The label text is read at tap time, so the popup gets the count from the
                        // latest Load.
                        await navigation.OpenPopup(new Views.Popup.VotesLeftUntilFreePointPopup(navigation, _freePointsLabel.Text));
                    });
                })
            };
            _freePointsFrame.GestureRecognizers.Add(recognizer);
        }

        #endregion

        #region display alert

        async Task _DisplayAlert(string title, string message, string cancel)
        {
            // The alert is shown only when this view sits in a NotifyLayoutView whose parent is a
            // Page; otherwise nothing is shown.
            if (Parent is NotifyLayoutView layout
                && layout.Parent is Page page)
            {
                await page.DisplayAlert(title: title, message: message, cancel: cancel);
            }
        }

        #endregion

        #region layout

        protected override StackLayout OnGameEndedLayout()
        {
            var layout = new StackLayout();

            layout.Children.Add(new Frame { BackgroundColor = StyleKit.ContentBackgroundColor, Content = new Label { Text = "Tu nubalsavai už visus klubo narius savo pasirinktoje amžiaus grupėje. Padidink amžiaus intervalą, kad galėtum tęsti žaidimą.".T(), Style = StyleKit.ContentLabelStyle(), }, Margin = new Thickness(0, 0, 0, 20), HasShadow = false });

            layout.Children.Add(AppButton.Primary("Keisti amžių".T(), (s, a) =>
            {
                ChangeAgeClicked?.Invoke();
            }));
            layout.Padding = new Thickness(20);

            return layout;
        }

        #endregion

        #region end game

        public override void EndGame()
        {
            _freePointsFrame!.IsVisible = false;
            base.EndGame();
        }

        #endregion

        #region load

        public void Load(QuestionGameResponse response)
        {
            // A null or empty user list ends the game and returns before the age range or the
            // badge is touched.
            if (response.Users == null || response.Users.Count == 0)
            {
                EndGame();
                return;
            }

            ResumeGame();

            AgeFrom = response.CurrentAgeRange.From;
            AgeTo = response.CurrentAgeRange.To;

            // The alert is queued on the main thread and not awaited, so Load goes on filling the
            // cards while it shows.
            if (response.GotFreePoint)
            {
                ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                {
                    await _DisplayAlert(title: "Nemokami atvertimai".T(), message: "Gavai nemokamą žaidimo kortelės atvertimą!".T(), cancel: "Žaisti toliau".T());
                });
            }

            _freePointsFrame!.IsVisible = !response.FreePointsDisabled;
            _freePointsLabel!.Text = response.VotesUntilFreePoint.ToString() ?? "";

            // Every card takes PropertyStorage.OppositeSex as its sex rather than a value from the
            // user, and a photo from Media.Profile sized to the tinder template dimensions.
            Load(response.Users.Select(x => new TinderViewData
            {
                UserId = x.Id,
                Name = x.Name,
                Sex = PropertyStorage.OppositeSex,
                Age = x.Age,
                Distance = x.Distance,
                Photo = Media.Profile(x.Photo, PropertyStorage.OppositeSex, TinderDataTemplateViewModel.DimensionWidth, TinderDataTemplateViewModel.DimensionHeight, "profile"),
                Photos = x.Photos,
                PhotoVerified = x.PhotoVerified
            }).ToList());
        }

        #endregion
    }
}
