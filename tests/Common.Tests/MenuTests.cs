using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Web;
using Common.DataModels;
using Common.Extensions;
using Common.Models;
using Common.Models.Views;
using Xamarin.Forms;
using Xunit;

namespace Common.Tests
{
    /// <summary>
    /// The Menu tab built from the server's NavigationItem.
    /// </summary>
    [Collection("App")]
    public class MenuTests
    {
        private readonly AppFixture _app;

        public MenuTests(AppFixture app)
        {
            _app = app;
        }

        /// <summary>
        /// Signs in as Rasa, opens the Menu tab and returns the screen once the "Taisyklės" row
        /// shows, which every test here takes as the point the menu has been built.
        /// </summary>
        private string _Menu()
        {
            _app.SignedIn("rasa@example.com", "rasa1234");
            _app.Tap("tab \"Meniu\"");
            return _app.WaitFor("Grid \"Taisyklės\"");
        }

        /// <summary>
        /// The menu titles the server is seeded with, in Lithuanian or English.
        /// </summary>
        private static string[] _SeededTitles(string key)
        {
            // seed.json is read from the test's output folder. Each property of its Navigation
            // object holds an array of items, and every item's Title or TitleEng is collected into
            // one flat list.
            using var seed = JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")));
            return seed.RootElement.GetProperty("Navigation").EnumerateObject()
                .SelectMany(x => x.Value.EnumerateArray()).Select(x => x.GetProperty(key).GetString()).ToArray();
        }

        [Fact]
        public void Menu_ShowsTheServersItems_WithHeaderAndFooter()
        {
            var screen = _Menu();

            // Header: the member's name, photo and VIP state.
            Assert.Contains("label \"Rasa\"", screen);
            Assert.Contains("nuotraukos/dideles/ra/ra100001a", screen);
            Assert.Contains("button \"Tapk VIP!\"", screen);
            // Every seeded title must appear as a label, so a title the server sends but the menu
            // drops fails here.
            foreach (var title in _SeededTitles("Title"))
                Assert.Contains($"label \"{title}\"", screen);
            // Footer: the VIP settings and the language choice.
            Assert.Contains("label \"Nematomas naršymas\"", screen);
            Assert.Contains("StackLayout \"English\"", screen);
        }

        [Fact]
        public void AppItem_OpensItsPage()
        {
            _Menu();

            // Srautas: dr://newsfeed/index.
            var screen = _app.Tap("Grid \"Srautas\"");

            Assert.Contains("== MainPage \"Srautas\"", screen);
            Assert.Contains("tab \"Naujausi\"", screen);
        }

        [Fact]
        public void WebItem_LoadsThePageTheAuthorisedRedirectNames()
        {
            _Menu();

            // Pagalba: the site's /pagalba, no app page; the web view signs in through the redirect.
            var screen = _app.Tap("Grid \"Pagalba\"");

            Assert.Contains("== WebPage \"Pagalba\"", screen);
            Assert.Contains($"webview {_app.ServerUrl}/pagalba title \"pagalba\"", screen);
            Assert.DoesNotContain("busy", screen);
            // Requests is not cleared beforehand, so Last picks the redirect this tap made rather
            // than an earlier one.
            var redirect = _app.Requests.Last(x => x.StartsWith("/account/redirect/encoded"));
            // The recorded request is a path with its query, so ServerUrl is prefixed to parse it
            // as an absolute Uri. Its ident must match Auth's, and its url comes Base64-URL
            // encoded.
            var query = HttpUtility.ParseQueryString(new Uri(_app.ServerUrl + redirect).Query);
            Assert.Equal(Auth.Ident, query["ident"]);
            Assert.Equal(_app.ServerUrl + "/pagalba", query["url"].FromBase64UrlString());
        }

        [Fact]
        public void LanguageInTheFooter_GivesEnglishMenuTitles()
        {
            _Menu();

            _app.Tap("StackLayout \"English\"");

            // The wait ends once the English title "Feed" shows. Then every seeded TitleEng must
            // be present and the Lithuanian "Srautas" gone.
            var screen = _app.WaitFor("label \"Feed\"");
            foreach (var title in _SeededTitles("TitleEng"))
                Assert.Contains($"label \"{title}\"", screen);
            Assert.DoesNotContain("label \"Srautas\"", screen);
        }

        [Fact]
        public void FeaturedButton_FollowsItsBadge()
        {
            // BadgeStorage.Instance is one shared object, so the FriendshipOnline value is saved
            // first and written back in finally, even if an assertion fails.
            var storage = BadgeStorage.Instance;
            var before = storage.Value(BadgeType.FriendshipOnline);
            try
            {
                _app.Run(() =>
                {
                    var button = new FeaturedButtonViewModel(new NavigationListItem
                    {
                        Title = "Mano pažintys", Icon = "//img.media.example/images/app/menu/friends.png", BadgeType = BadgeType.FriendshipOnline
                    }, null);
                    // The update comes after the button exists, so the check shows the button
                    // follows later changes: Value 4 appears as "4".
                    storage.Update(new Dictionary<BadgeType, NotificationItem>
                    {
                        { BadgeType.FriendshipOnline, new NotificationItem { Type = BadgeType.FriendshipOnline, NotificationType = NotificationType.Red, Value = 4, IntValue = 4 } }
                    });
                    // The button's Content is a Grid holding exactly one BadgeView, whose Content
                    // is the Label with the count.
                    var badge = ((Grid)button.Content).Children.OfType<BadgeView>().Single();
                    Assert.Equal("4", ((Label)badge.Content).Text);
                });
            }
            finally
            {
                storage.Update(new Dictionary<BadgeType, NotificationItem> { { BadgeType.FriendshipOnline, before } });
            }
        }
    }
}
