/*
 * Tests the games screens as a signed-in member: the meeting game's mutual match and its age
 * filter, the games catalogue, and the web pages behind the game tabs and links. Votes are set up
 * with a direct server call as another member. The result is then checked both in the app and in
 * the server's Store, read from the server's services.
 */
using System;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Common.Tests
{
    /// <summary>
    /// The games: Jonas (100007) plays; Ieva (100003) votes for him.
    /// </summary>
    [Collection("App")]
    public class GamesPlayTests
    {
        private readonly AppFixture _app;

        public GamesPlayTests(AppFixture app)
        {
            _app = app;
        }

        /// <summary>
        /// The server's data, read directly to check what was saved.
        /// </summary>
        private global::Server.Store Store => _app.Server.Services.GetRequiredService<global::Server.Store>();

        [Fact]
        public void WantToMeet_AMutualYesOpensTheMatch_TheFilterKeepsBothTabsAges()
        {
            var ieva = _app.IdentOf("ieva@example.com", "ieva1234");
            // The other member votes for 100007 first, so the yes given in the app makes the match
            // mutual.
            _app.GetWithCookies("/questiongameplus/votev2?valentineId=100007&vote=1&source=0", "100003", ieva);
            _app.SignedIn("jonas@example.com", "jonas1234");
            // Ieva's card first (the front card is the last one listed).
            _app.Run(() => _app.Phone.Execute("link dr://questiongameplus/index?id=100003", Console.Out));
            _app.WaitFor("Frame \"Ieva, 25\"");
            // The yes button. The assertion below checks that the vote from 100007 to 100003 was
            // stored.
            _app.Tap("image ico_cafe_circle_white.png");
            _app.WaitFor("label \"Abipusė simpatija\"");
            Assert.Contains(Store.Data.GameVotes, x => x.From == 100007 && x.To == 100003);
            _app.Tap("button \"Žaisti toliau\"");

            // From 20, on both tabs.
            _app.Tap("toolbar \"Filtras\"");
            // The lower age bound changes from 37 to 20.
            _app.Type("picker \"\" = \"37\"", "20");
            _app.Requests.Clear();
            _app.Tap("button \"Ieškoti\"");
            _app.WaitFor("== GamePage");
            _app.Run(() => _app.Phone.Settle(1000));
            // Only the lower bound changes: the request still carries ageTo=67, and the filter is
            // sent for the AroundMe list.
            Assert.Contains(_app.Requests, x => x.StartsWith("/questiongameplus/updatefilter") && x.Contains("ageFrom=20&ageTo=67&requestType=AroundMe"));
            Assert.Equal(20, Store.Find(100007).GameAgeFrom);
            _app.Tap("tab \"Aplink mane\"");
            _app.WaitFor("== GamePage \"Aplink mane\"");
            _app.Tap("toolbar \"Filtras\"");
            // The other tab's filter shows the same lower bound.
            _app.WaitFor("picker \"\" = \"20\"");
        }

        [Fact]
        public void GamesCatalogue_AGamePlaysWithoutTheBarAndRotation_AnOutsideOneInTheBrowser()
        {
            _app.SignedIn("jonas@example.com", "jonas1234");
            _app.Run(() => _app.Phone.Execute("link dr://games/index", Console.Out));
            _app.WaitFor("label \"Populiariausi\"");
            // A keyword category: its games by the title's slug.
            _app.TapItem("Populiariausi");
            Assert.Contains("label \"Greitis\"", _app.WaitFor("label \"Sudoku\""));
            _app.Run(() => _app.Phone.Execute("back", Console.Out));

            _app.TapItem("Loginiai");
            _app.WaitFor("label \"Šachmatai\"");
            // Printed returns what the app wrote to the console during the action, including the
            // device messages.
            var printed = _app.Printed(() => _app.TapItem("Sudoku"));
            Assert.Contains("[device] orientation unlocked", printed);
            _app.WaitFor("title \"zaidimai/sudoku\"");
            // Runs through _app.Run to check that the game page on top of the stack has no
            // navigation bar.
            _app.Run(() => Assert.False(Xamarin.Forms.NavigationPage.GetHasNavigationBar(App.Instance.MainPage.Navigation.NavigationStack.Last())));
            // Going back locks the orientation again.
            Assert.Contains("[device] orientation locked", _app.Printed(() => _app.Phone.Execute("back", Console.Out)));

            // A game outside the app opens in the external browser instead of a page.
            Assert.Contains("[device] browser (External): https://members.example/zaidimai/sachmatai", _app.Printed(() => _app.TapItem("Šachmatai")));
        }

        [Fact]
        public void WebGames_OpenTheSitesPages()
        {
            _app.SignedIn("jonas@example.com", "jonas1234");
            _app.Tap("tab \"Susitikime\"");
            // Each tab of the meeting game loads its own web page, checked by the page title.
            foreach (var (tab, title) in new[] { ("Neatidengtos", "closed"), ("Atidengtos", "opened"), ("Abipusis", "bothwants"), ("Tu nori susitikti", "youwant"), ("Kaip žaisti?", "help") })
            {
                _app.Tap($"tab \"{tab}\"");
                _app.WaitFor($"title \"questiongameplus/{title}\"");
            }

            foreach (var (link, title) in new[]
            {
                ("dr://questiongame/index", "questiongame/index"), ("dr://wouldlikegame/index", "wouldlikegame/index"),
                ("dr://beminegame/index", "beminegame/index"), ("dr://perfectcouplegame/index", "perfectcouplegame/index"),
                ("dr://quizgame/index", "quizgame/index"), ("dr://game/christmas", "game/christmas"),
                ("dr://around/index", "around/game"), ("dr://members/unseen", "members/unseengame")
            })
            {
                // Each deep link loads the matching web page, whose title need not equal the link
                // path.
                _app.Run(() => _app.Phone.Execute("link " + link, Console.Out));
                _app.WaitFor($"title \"{title}\"");
            }
        }
    }
}
