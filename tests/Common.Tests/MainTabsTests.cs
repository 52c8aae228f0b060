using System;
using System.Runtime.CompilerServices;
using Common.DataModels;
using Common.Models;
using Common.Models.Views;
using Xunit;

namespace Common.Tests
{
    /// <summary>
    /// The main tabs of a signed-in member and their badges, from the server stand-in.
    /// </summary>
    [Collection("App")]
    public class MainTabsTests
    {
        private readonly AppFixture _app;

        public MainTabsTests(AppFixture app)
        {
            _app = app;
        }

        [Fact]
        public void EachTab_LoadsItsFirstContent()
        {
            _app.SignedIn("rasa@example.com", "rasa1234");

            foreach (var (tab, page, content) in new[]
            {
                ("Peržiūros", "== WatchersPage", "nuotraukos/dideles/to/to100002a"),
                ("Susitikime", "== GamePage", "label \"Mantas, 41\""),
                ("Nariai", "== AllPage", "label \"Tomas, 34\""),
                ("Žinutės", "== ChatsPage", "label \"Gal norėtum susitikti kavos?\""),
                ("Meniu", "== MenuPage", "label \"Rasa\"")
            })
            {
                _app.Tap($"tab \"{tab}\"");
                Assert.Contains(page, _app.WaitFor(content));
            }
        }

        [Fact]
        public void MessagesTabBadge_CountsTheUnreadThreads_BesideTheTitle()
        {
            _app.SignedIn("rasa@example.com", "rasa1234");

            // installation/badges: Rasa has unread messages from Tomas and from Jonas.
            _app.WaitFor("tab \"Žinutės\" (2)");
        }

        /// <summary>
        /// What a rebuilt menu leaves behind (a featured button), and the game's and the messages'
        /// tabs that a thread's button or a link makes, which the main page drops for its own tab.
        /// The next ones made take over their pages' one-callback Messaging subscriptions.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static WeakReference[] _LeftBehind()
        {
            var left = new[]
            {
                new WeakReference(new FeaturedButtonViewModel(new NavigationListItem
                {
                    Title = "Mano pažintys", Icon = "//img.media.example/images/app/menu/friends.png", BadgeType = BadgeType.FriendshipOnline
                }, null)),
                new WeakReference(new Pages.QuestionGame.MainPage()),
                new WeakReference(new Pages.Messages.MainPage())
            };
            _ = new Pages.QuestionGame.MainPage();
            _ = new Pages.Messages.MainPage();
            return left;
        }

        [Fact]
        public void BadgeFollowers_LeftBehind_AreNotKeptByTheBadges()
        {
            _app.SignedIn("rasa@example.com", "rasa1234");

            var left = _app.Run(_LeftBehind);
            // Their loads end first, so only the badges could still hold them.
            _app.Run(() => _app.Phone.Settle(6000));
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();

            Assert.All(left, x => Assert.False(x.IsAlive));
        }
    }
}
