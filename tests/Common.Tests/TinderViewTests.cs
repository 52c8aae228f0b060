using System.Collections.Generic;
using System.Linq;
using Common.Models.DataTemplates;
using Common.Models.Views;
using Host.Platform;
using Xamarin.Forms;
using Xunit;
using TinderViewData = Common.Models.Views.TinderView.TinderViewData;

namespace Common.Tests
{
    /// <summary>
    /// The swipe-card view that the question game and the quickie page drive, on the host's
    /// platform (the shared app fixture): its main loop runs the card animations.
    /// </summary>
    [Collection("App")]
    public class TinderViewTests
    {
        private readonly AppFixture _app;

        public TinderViewTests(AppFixture app)
        {
            _app = app;
        }

        [Fact]
        public void Swipe_HandsTheCardDataToTheCallbackOfItsSide()
        {
            _app.Run(_Swipe);
        }

        private void _Swipe()
        {
            var loop = _app.Phone.Loop;
            var left = new List<TinderViewData>();
            var right = new List<TinderViewData>();
            var view = new TinderView(left.Add, right.Add, null);
            view.Layout(new Rectangle(0, 0, 360, 600));

            var cards = new[] { _Card(1, "Ona"), _Card(2, "Rasa"), _Card(3, "Eglė") };
            view.Load(cards.ToList());

            Assert.Same(cards[0], view.Data);

            // A short drag (under a third of the width) puts the card back.
            _Drag(view, 60, loop);
            Assert.Empty(left);
            Assert.Empty(right);
            Assert.Same(cards[0], view.Data);
            Assert.Equal(0, _Front(view).TranslationX);

            // A long drag to the right throws the card out: the right callback gets its data and
            // the next card comes to the front.
            _Drag(view, 200, loop);
            Assert.Equal(new[] { cards[0] }, right);
            Assert.Empty(left);
            Assert.Same(cards[1], view.Data);

            // While disabled (a vote being sent) a swipe does nothing.
            view.Disable().Wait();
            _Drag(view, -200, loop);
            Assert.Empty(left);
            Assert.Same(cards[1], view.Data);

            view.Enable().Wait();
            _Drag(view, -200, loop);
            Assert.Equal(new[] { cards[1] }, left);
            Assert.Same(cards[2], view.Data);

            // The left round button (the like side of the card) throws the card to the right.
            var likeButton = view.Children.OfType<Layout<View>>().SelectMany(x => x.Children).First(x => x.AutomationId == "TinderButton");
            likeButton.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(likeButton);
            loop.RunUntilIdle();
            Assert.Equal(new[] { cards[0], cards[2] }, right);

            // Loading replaces the cards; an empty list ends the game.
            view.Load(new List<TinderViewData> { cards[0] });
            Assert.Same(cards[0], view.Data);

            view.Load(new List<TinderViewData>());
            Assert.False(_Front(view).IsVisible);
        }

        private static TinderViewData _Card(long id, string name) => new TinderViewData
        {
            UserId = id,
            Name = name,
            Age = 30,
            Sex = 1,
            Photo = "http://127.0.0.1/photo/" + id + ".jpg"
        };

        private static TinderDataTemplateViewModel _Front(TinderView view)
        {
            // The front card is the last card child: it is drawn over the other.
            return view.Children.OfType<TinderDataTemplateViewModel>().Last();
        }

        /// <summary>
        /// Drags the front card by dx as the platform reports a pan, then lets the loop run the
        /// animation and the callback.
        /// </summary>
        private static void _Drag(TinderView view, double dx, MainLoop loop)
        {
            var card = _Front(view);
            IPanGestureController pan = card.GestureRecognizers.OfType<PanGestureRecognizer>().Single();

            pan.SendPanStarted(card, 1);
            pan.SendPan(card, dx, 5, 1);
            pan.SendPanCompleted(card, 1);

            loop.RunUntilIdle();
        }
    }
}
