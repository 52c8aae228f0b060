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
    }
}
