/*
 * Checks the activity tabs (viewers, votes, comments) and the member lists under the Nariai tab
 * against the test server, through the fixture shared by the "App" collection. Each test signs in
 * as a seeded member, reaches a list with _List or a tab tap, and asserts on the printed screen.
 * Some tests also inspect the requests the app sent in _app.Requests, or call the server directly
 * with a member's cookies to see what it stored.
 */
using System;
using System.Linq;
using Xunit;

namespace Common.Tests
{
    /// <summary>
    /// The activity tab and the member lists against the server stand-in.
    /// </summary>
    [Collection("App")]
    public class MemberListsTests
    {
        private readonly AppFixture _app;

        public MemberListsTests(AppFixture app)
        {
            _app = app;
        }

        /// <summary>
        /// Taps Nariai first so the sub-tab is on screen, then returns the screen printed after the
        /// sub-tab's tap.
        /// </summary>
        private string _List(string tab)
        {
            _app.Tap("tab \"Nariai\"");
            return _app.Tap($"tab \"{tab}\"");
        }

        [Fact]
        public void Watchers_AVipSeesTheViewers_ANewViewShowsUp_ATapOpensTheProfile()
        {
            _app.SignedIn("tomas@example.com", "tomas1234");
            // Records a view of profile 100002 by member 100008 directly on the server, so the
            // viewers list has a fresh entry when the tab opens.
            _app.GetWithCookies("/members/profile?id=100002", "100008", _app.IdentOf("egle@example.com", "egle1234"));
            _app.Tap("tab \"Peržiūros\"");

            _app.WaitFor("StackLayout \"Eglė, 38\"");
            _app.Tap("StackLayout \"Rasa, 29\"");
            _app.WaitFor("== ProfilePage \"Rasa, 29\"");
        }

        [Fact]
        public void Watchers_OthersSeeTheUpsell_WhichOpensTheVipPage()
        {
            _app.SignedIn("rasa@example.com", "rasa1234");
            _app.Tap("tab \"Peržiūros\"");

            Assert.Contains("Tavo anketą peržiūrėjo", _app.WaitFor("button \"Tapk VIP nariu!\""));
            _app.Tap("button \"Tapk VIP nariu!\"");
            _app.WaitFor("Page \"Tapk VIP nariu!\"");
        }

        [Fact]
        public void VotesAndComments_TheItemsTitleOpensItsPageBySubType()
        {
            _app.SignedIn("tomas@example.com", "tomas1234");
            _app.Tap("tab \"Peržiūros\"");
            _app.Tap("tab \"Balsavimai\"");
            _app.WaitFor("StackLayout \"Greta, 31\"");
            // Greta's vote is a profile vote (SubType 7): the code opens the voter's profile.
            _app.Tap("StackLayout \"Greta, 31\"");
            _app.WaitFor("== ProfilePage \"Greta, 31\"");

            _app.SignedIn("rasa@example.com", "rasa1234");
            _app.Tap("tab \"Peržiūros\"");
            _app.Tap("tab \"Komentarai\"");
            // Tomas's comment is on Rasa's photo (SubType 1).
            _app.WaitFor("StackLayout \"Tomas, 34 Graži nuotrauka!\"");
            _app.Tap("StackLayout \"Tomas, 34 Graži nuotrauka!\"");
            _app.WaitFor("== ItemPage");
        }

        [Fact]
        public void All_ScrollingToTheEndLoadsTheNextPage()
        {
            _app.SignedIn("rasa@example.com", "rasa1234");
            var screen = _List("Visi");
            // Only a full first page is printed before scrolling, and the card checked next is not
            // on it yet.
            Assert.Equal(Server.Program.MemberPageSize, screen.Split('\n').Count(x => x.Contains(" item")));
            Assert.DoesNotContain("Greta, 31", screen);

            // A raw scroll command reaches the end of the list and starts the request for the next
            // page, found below by its page=2 query.
            _app.Run(() => _app.Phone.Execute("scroll", Console.Out));

            _app.WaitFor("StackLayout \"Greta, 31\"");
            Assert.Contains(_app.Requests, x => x.StartsWith("/members/all") && x.Contains("page=2"));
        }

        [Fact]
        public void Unseen_EachLoadedPageIsMarkedSeen_AndLeavesTheList()
        {
            // Mantas signs in nowhere else: his unseen list is loaded here first.
            _app.SignedIn("mantas@example.com", "mantas1234");
            _List("Neperžiūrėti");
            _app.WaitFor("== UnseenPage");
            // Settle lets the mark-as-seen request go out before the request log is read.
            _app.Run(() => _app.Phone.Settle());

            // Takes the latest markmembersasseen request and reads its ids value, a
            // comma-separated list such as "100002,100004". Each of those ids must then be missing
            // from the server's unseen list.
            var marked = System.Web.HttpUtility.ParseQueryString(new Uri(_app.ServerUrl + _app.Requests.Last(x => x.StartsWith("/members/markmembersasseen"))).Query)["ids"];
            Assert.False(string.IsNullOrEmpty(marked));
            // Uses the app's own Auth id and ident, so the server answers for the same signed-in
            // member.
            var unseen = _app.GetWithCookies("/members/unseen", Models.Auth.Id, Models.Auth.Ident);
            foreach (var id in marked.Split(','))
                Assert.DoesNotContain($"\"Id\":{id},", unseen);
        }

        [Fact]
        public void Around_WithoutALocationAsksForOne_WithItListsTheNearestFirst()
        {
            _app.SignedIn("rasa@example.com", "rasa1234");
            // Clearing the stored latitude makes the list behave as if no location is known, so it
            // offers the button.
            _app.Run(() => Models.PropertyStorage.GeolocationLat = null);
            _List("Aplink mane");
            _app.Tap("button \"Nustatyti buvimo vietą\"");
            Assert.Contains("Nepavyko nustatyti tavo vietos", _app.WaitFor("ALERT"));
            _app.Answer("Gerai");

            // The variable named by Geolocation.LocationVariable supplies the position the
            // location call reads. It is cleared in finally so later tests get no position.
            Environment.SetEnvironmentVariable(Xamarin.Essentials.Geolocation.LocationVariable, "55.70,21.14");
            try
            {
                // The button takes one tap a second.
                _app.Run(() => _app.Phone.Loop.RunFor(1000));
                _app.Tap("button \"Nustatyti buvimo vietą\"");
                var screen = _app.WaitFor("StackLayout \"Mantas, 41\"");
                // Klaipėda first, then Kaunas, then Panevėžys (Vilnius is past the first page).
                Assert.True(screen.IndexOf("Mantas, 41", StringComparison.Ordinal) < screen.IndexOf("Tomas, 34", StringComparison.Ordinal));
                Assert.True(screen.IndexOf("Tomas, 34", StringComparison.Ordinal) < screen.IndexOf("Eglė, 38", StringComparison.Ordinal));
            }
            finally
            {
                Environment.SetEnvironmentVariable(Xamarin.Essentials.Geolocation.LocationVariable, null);
            }
        }

        [Fact]
        public void OnlineNewestBirthdays_EachListItsOwnMembers_PopularIsVipOnly()
        {
            _app.SignedIn("rasa@example.com", "rasa1234");

            _List("Prisijungę");
            // The online list must show one card and leave out a member who is not online.
            Assert.DoesNotContain("Ieva, 25", _app.WaitFor("StackLayout \"Tomas, 34\""));
            _List("Naujausi");
            var newest = _app.WaitFor("== NewestPage");
            // The newest list must place the first card above the second.
            Assert.True(newest.IndexOf("Ieva, 25", StringComparison.Ordinal) < newest.IndexOf("Tomas, 34", StringComparison.Ordinal));
            _List("Gimtadieniai");
            Assert.Contains("Ieva, 25", _app.WaitFor("== BirthdayPage"));
            Assert.DoesNotContain("Tomas, 34", _app.Show());

            _List("Populiariausi");
            // A member without VIP gets a popup instead of the popular list. Back closes it so
            // later tests don't start under it.
            Assert.Contains("Tapk VIP nariu ir vartyk", _app.WaitFor("== PopupPage"));
            _app.Run(() => _app.Phone.Back(Console.Out));
        }
    }
}
