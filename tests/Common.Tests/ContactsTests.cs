/*
 * Exercises the friendship lists, invitations and a member card's action sheet, checking both the
 * phone's screen and the server's lists. Calls made as the signed-in member use Auth.Id and
 * Auth.Ident. _As makes calls as another member, deriving that member's session from a name.
 * Changes to friendships, marks or blocks are undone by opposite calls at the end of a test or in
 * finally, and several checks depend on that seeded data.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using Common.Models;
using Xunit;

namespace Common.Tests
{
    /// <summary>
    /// "Mano pažintys" and a member card's quick actions against the server
    /// stand-in; another member's calls are made outside the app, as a second phone would make
    /// them. Each test leaves the seeded friendships, invitations, marks and blocks as they were.
    /// </summary>
    [Collection("App")]
    public class ContactsTests
    {
        private readonly AppFixture _app;

        public ContactsTests(AppFixture app)
        {
            _app = app;
        }

        /// <summary>
        /// Another member's call to the server (their session: a second phone).
        /// </summary>
        private string _As(string name, int id, string path) =>
            _app.GetWithCookies(path, id.ToString(), _app.IdentOf($"{name}@example.com", $"{name}1234"));

        /// <summary>
        /// The signed-in member's list from the server: the members' names.
        /// </summary>
        private string[] _Names(string path) =>
            JsonDocument.Parse(_app.GetWithCookies(path, Auth.Id, Auth.Ident)).RootElement.GetProperty("Data").GetProperty("List")
                .EnumerateArray().Select(x => x.GetProperty("Name").GetString()).ToArray();

        /// <summary>
        /// Taps the menu button of the member's card; the screen with the action sheet.
        /// </summary>
        private string _Menu(string title)
        {
            // Waits until the card is printed before its lines are searched.
            _app.WaitFor($"StackLayout \"{title}\"");
            _app.Run(() =>
            {
                var lines = _app.Show().Split('\n').ToList();
                var card = lines.FindIndex(x => x.Contains($"StackLayout \"{title}\""));
                // Takes the first settings icon at or after the card's line, so the menu tapped
                // belongs to this card and not to one above it. The line's leading number goes to
                // Screen.Target as it is.
                var menu = lines.Skip(card).First(x => x.Contains("ico_settings_white.png"));
                _app.Phone.Tap(_app.Phone.Screen.Target(int.Parse(menu.Substring(0, 3).Trim())));
                _app.Phone.Settle();
            });
            // Returns the screen once the action sheet shows, so callers can check its answers.
            return _app.WaitFor("ACTION SHEET");
        }

        /// <summary>
        /// What the phone printed (toasts) while the action ran.
        /// </summary>
        private string _Printed(Action action) => _app.Printed(action);

        /// <summary>
        /// A deep link, as the user follows it.
        /// </summary>
        private void _Link(string url) => _app.Run(() => _app.Phone.Execute("link " + url, Console.Out));

        private string _Contacts(string tab)
        {
            // Always starts from the online page through the deep link, so the tab tap works from
            // any screen.
            _Link("dr://friendship/online");
            _app.WaitFor("== OnlinePage");
            return _app.Tap($"tab \"{tab}\"");
        }

        /// <summary>
        /// Rasa's invitations, from Ieva and Mantas.
        /// </summary>
        private void _RasasInvites()
        {
            _app.SignedIn("rasa@example.com", "rasa1234");
            _Link("dr://friendship/invites");
            _app.WaitFor("StackLayout \"Mantas, 41\"");
        }

        [Fact]
        public void MyContacts_OnlineFriendsMarkedAndBlocked_EachInItsTab_ACardOpensTheProfile()
        {
            _app.SignedIn("rasa@example.com", "rasa1234");
            _Link("dr://friendship/online");

            // Online: friends Tomas and Eglė; Greta is marked but offline.
            var screen = _app.WaitFor("StackLayout \"Eglė, 38\"");
            Assert.Contains("StackLayout \"Tomas, 34\"", screen);
            Assert.DoesNotContain("Greta", screen);
            // Finds the one OnlinePage in the current screen chain; Single throws if there is none
            // or more than one.
            var online = _app.Run(() => Host.Screen.Chain().Single(x => x.GetType().FullName == "Common.Pages.Friendship.OnlinePage"));
            var clock = System.Diagnostics.Stopwatch.StartNew();
            // Polls for up to 10 seconds, settling 100 ms at a time, in case the badge count is
            // set after the list appears. The loop stops as soon as the count is nonzero.
            while (BadgeStorage.Instance.NumericValue(online) == 0 && clock.ElapsedMilliseconds < 10000)
                _app.Run(() => _app.Phone.Settle(100));
            // Two, for the online friends Tomas and Eglė.
            Assert.Equal(2, BadgeStorage.Instance.NumericValue(online));

            // Each tuple holds a tab, the page marker it must show, and a card expected on it.
            foreach (var (tab, page, card) in new[] { ("Draugai", "== FriendsPage", "Tomas, 34"), ("Pažymėti", "== FollowedPage", "Greta, 31"), ("Blokuojami", "== BlockedPage", "Lukas, 16") })
            {
                _app.Tap($"tab \"{tab}\"");
                Assert.Contains(page, _app.WaitFor($"StackLayout \"{card}\""));
            }

            _app.Tap("StackLayout \"Lukas, 16\"");
            _app.WaitFor("== ProfilePage \"Lukas, 16\"");
        }

        [Fact]
        public void Blocked_UnblockRemovesTheRow_ThenTheListIsEmpty()
        {
            _app.SignedIn("rasa@example.com", "rasa1234");
            _Contacts("Blokuojami");

            Assert.Contains("answer \"Atblokuoti\"", _Menu("Lukas, 16"));
            _app.Answer("Atblokuoti");

            // The row is gone from the screen right after the answer, before the server is asked.
            Assert.DoesNotContain("Lukas", _app.Show());
            Assert.Empty(_Names("/friendship/blocked"));
            _Contacts("Blokuojami");
            _app.WaitFor("label \"Blokuojamų narių nėra.\"");

            // Blocks Lukas (100006) again with reason 4, so the seeded block is back for later
            // tests.
            _app.GetWithCookies("/account/block?id=100006&reason=4", Auth.Id, Auth.Ident);
        }

        [Fact]
        public void MemberWithoutContacts_SeesEachListsNotice()
        {
            _app.SignedIn("jonas@example.com", "jonas1234");

            // Each tab is opened through _Contacts and must print its own empty notice.
            foreach (var (tab, notice) in new[] { ("Prisijungę", "Šiuo metu nėra prisijungusių draugų ir pažymėtų narių."), ("Draugai", "Dar nesi susidraugavęs su nė vienu klubo nariu."), ("Pažymėti", "Kol kas nesi pažymėjęs nė vieno klubo nario.") })
            {
                _Contacts(tab);
                _app.WaitFor(notice);
            }
            _Link("dr://friendship/invites");
            _app.WaitFor("Kvietimų draugauti kol kas nėra");
        }

        [Fact]
        public void Invites_AcceptMakesTheTwoFriends_IgnoreDropsTheInvitation()
        {
            _RasasInvites();

            // Ieva's card comes first (the latest invitation): its accept button.
            _app.Tap("image btn_accept");
            // The waited screen must no longer list Ieva.
            Assert.DoesNotContain("Ieva", _app.WaitFor("== InvitesPage"));
            Assert.Contains("Ieva", _Names("/friendship/friends"));
            // The friendship is checked from Ieva's side as well.
            Assert.Contains("Rasa", _As("ieva", 100003, "/friendship/friends"));

            // The only card left is Mantas's, so the decline button drops his invitation.
            _app.Tap("image btn_decline");
            _app.WaitFor("Kvietimų draugauti kol kas nėra");
            Assert.Empty(_Names("/friendship/invites"));
            Assert.DoesNotContain("Mantas", _Names("/friendship/friends"));

            // As seeded: Ieva ends the friendship and invites again, Mantas invites again.
            _As("mantas", 100004, "/account/befriends?id=100001");
            _As("ieva", 100003, "/account/befriends?id=100001");
            // Ieva's first call ends the friendship accepted above, and this second call invites
            // again.
            _As("ieva", 100003, "/account/befriends?id=100001");
            // Ieva comes first because her invitation is now the latest.
            Assert.Equal(new[] { "Ieva", "Mantas" }, _Names("/friendship/invites"));
        }

        [Fact]
        public void InvitesFilter_KeepsTheChosenSex_EmptyOffersToChangeIt_TurnedOffListsAll()
        {
            _RasasInvites();

            _app.Tap("toolbar \"Filtras\"");
            _app.WaitFor("== FilterPage");
            _app.Tap("label \"Vyrai\"");
            _app.Tap("button \"Ieškoti\"");
            // The turn-off button appears while a filter is on, and only Ieva, a man... the
            // "Vyrai" choice, is kept on this screen.
            var screen = _app.WaitFor("button \"Išjungti filtrą\"");
            Assert.Contains("StackLayout \"Ieva, 25\"", screen);
            Assert.DoesNotContain("Mantas", screen);

            // The form shows the filter kept; women over 30: none.
            _app.Tap("toolbar \"Filtras\"");
            Assert.Contains("switch off", _app.WaitFor("== FilterPage"));
            _app.Type("picker", "30");
            _app.Tap("button \"Ieškoti\"");
            _app.WaitFor("label \"Nėra klubo narių atitinkančių pasirinktus kriterijus.\"");
            // Goes back to the form from the empty notice; an age of 18 lets Ieva match again.
            _app.Tap("button \"Keisti filtrą\"");
            _app.Type("picker", "18");
            _app.Tap("button \"Ieškoti\"");

            _app.WaitFor("button \"Išjungti filtrą\"");
            _app.Tap("button \"Išjungti filtrą\"");
            // With the filter off, Mantas is listed again and the turn-off button is gone.
            Assert.DoesNotContain("Išjungti filtrą", _app.WaitFor("StackLayout \"Mantas, 41\""));
        }

        [Fact]
        public void AnotherMembersInvitation_ShowsTheBanner_ItsTapOpensTheInvites()
        {
            _app.SignedIn("rasa@example.com", "rasa1234");
            _Contacts("Draugai");

            // Jonas (100007) invites Rasa (100001) while she is on the friends tab, and the banner
            // shows on that screen.
            Assert.Contains("Narys pakviestas draugauti.", _As("jonas", 100007, "/account/befriends?id=100001"));

            _app.WaitFor("Grid \"Jonas Kviečia tave draugauti\"");
            _app.Tap("Grid \"Jonas Kviečia tave draugauti\"");
            _app.WaitFor("StackLayout \"Jonas, 52\"");
            Assert.Contains("== InvitesPage", _app.Show());

            // A second call cancels the invitation.
            Assert.Contains("Atšauktas kvietimas draugauti.", _As("jonas", 100007, "/account/befriends?id=100001"));
            // The invitation is gone from Rasa's list on the server.
            Assert.DoesNotContain("Jonas", _Names("/friendship/invites"));
        }

        [Fact]
        public void CardMenu_MarkThenUnmark_ToastsEach_ABlockedMembersOnlyChoiceIsUnblock()
        {
            _app.SignedIn("rasa@example.com", "rasa1234");
            _app.Tap("tab \"Nariai\"");

            _Menu("Mantas, 41");
            // _Printed captures the TOAST line printed while the answer runs.
            Assert.Contains("TOAST Narys įtrauktas į pažymėtų narių sąrašą.", _Printed(() => _app.Answer("Pažymėti")));
            Assert.Contains("Mantas", _Names("/friendship/followed"));

            // Once Mantas is marked, his sheet offers unmarking.
            Assert.Contains("answer \"Atžymėti\"", _Menu("Mantas, 41"));
            Assert.Contains("TOAST Narys ištrintas iš pažymėtų narių sąrašo.", _Printed(() => _app.Answer("Atžymėti")));
            Assert.DoesNotContain("Mantas", _Names("/friendship/followed"));

            var sheet = _Menu("Lukas, 16");
            // Lukas is blocked in the seed, so his sheet offers unblocking and no option to write.
            Assert.Contains("answer \"Atblokuoti\"", sheet);
            Assert.DoesNotContain("Rašyti žinutę", sheet);
            // Closes the sheet without changing anything.
            _app.Answer("Uždaryti");
        }

        [Fact]
        public void CardMenu_Write_OpensTheThread_WhileTheMemberBlocksTheWriterTheRefusal()
        {
            _app.SignedIn("rasa@example.com", "rasa1234");
            _app.Tap("tab \"Nariai\"");

            _Menu("Tomas, 34");
            _app.Answer("Rašyti žinutę");
            Assert.Contains("editor \"Rašyti žinutę\"", _app.WaitFor("== ProfilePage \"Tomas, 34\""));
            _app.Run(() => _app.Phone.Execute("back", Console.Out));

            // Jonas blocks Rasa with reason 7. The same call without a reason lifts the block in
            // finally, as at the end of the last test.
            _As("jonas", 100007, "/account/block?id=100001&reason=7");
            try
            {
                _Menu("Jonas, 52");
                _app.Answer("Rašyti žinutę");
                _app.WaitFor("Deja, šio nario nesudomino tavo žinutė.");
                // After the refusal, no profile page has opened.
                Assert.DoesNotContain("== ProfilePage", _app.Show());
            }
            finally
            {
                _As("jonas", 100007, "/account/block?id=100001");
            }
        }

        [Fact]
        public void CardMenu_BlockAndReport_AsksForAReason_BlocksWithIt()
        {
            _app.SignedIn("rasa@example.com", "rasa1234");
            _app.Tap("tab \"Nariai\"");

            _Menu("Jonas, 52");
            _app.Answer("Blokuoti ir pranešti");
            _app.WaitFor("label \"Pranešimo priežastis\"");
            // Tapping block before a reason is chosen leaves the form asking for one.
            Assert.Contains("label \"Pasirink priežastį\"", _app.Tap("button \"Blokuoti\""));
            _app.Explain("Netikra anketa, apgavikas, spam", "Prašo pinigų");
            _app.Tap("button \"Pranešti\"");

            // The block request is checked among the recorded paths. Only the ASCII prefix of the
            // description is matched, so the way the rest of the text is encoded does not matter.
            Assert.Contains(_app.Requests, x => x.StartsWith("/account/block?") && x.Contains("id=100007") && x.Contains("reason=601") && x.Contains("description=Pra"));
            Assert.Contains("Jonas", _Names("/friendship/blocked"));
            Assert.Contains("answer \"Atblokuoti\"", _Menu("Jonas, 52"));
            // Unblocking restores the seeded state.
            _app.Answer("Atblokuoti");
            Assert.DoesNotContain("Jonas", _Names("/friendship/blocked"));
        }

        [Fact]
        public void PreWriteCheckup_RefusedWhileEitherBlocks_ThenAsksForAFullProfile_ThenAPhoto()
        {
            // Reads the Result field of the check as text.
            string Result(string name, int id, int to) =>
                JsonDocument.Parse(_As(name, id, $"/messages/prewritecheckup?id={to}")).RootElement.GetProperty("Result").ToString();

            // Rasa blocks Lukas: neither may write to the other.
            Assert.Equal("1", Result("rasa", 100001, 100006));
            Assert.Equal("1", Result("lukas", 100006, 100001));
            // Ieva's profile is not complete; Mantas has no photo.
            Assert.Equal("7", Result("ieva", 100003, 100002));
            Assert.Equal("2", Result("mantas", 100004, 100002));
            // Tomas may write to Mantas, so the result is 0.
            Assert.Equal("0", Result("tomas", 100002, 100004));
        }

        [Fact]
        public void Block_EndsTheFriendshipAndInvitations_NoInvitationWhileBlocked()
        {
            // Greta invites Eglė, who blocks her.
            _As("greta", 100005, "/account/befriends?id=100008");
            _As("egle", 100008, "/account/block?id=100005&reason=7");
            Assert.DoesNotContain("Greta", _As("egle", 100008, "/friendship/invites"));
            // While Eglė blocks her, Greta's invitation is refused.
            Assert.Contains("Šio nario pakviesti draugauti negalima.", _As("greta", 100005, "/account/befriends?id=100008"));

            // Unblocked: an invitation accepted makes them friends; a block ends that too.
            _As("egle", 100008, "/account/block?id=100005");
            _As("greta", 100005, "/account/befriends?id=100008");
            // Eglė accepts Greta's new invitation, and the two become friends.
            _As("egle", 100008, "/account/agreeinvite?id=100005");
            Assert.Contains("Eglė", _As("greta", 100005, "/friendship/friends"));
            _As("egle", 100008, "/account/block?id=100005");
            Assert.DoesNotContain("Eglė", _As("greta", 100005, "/friendship/friends"));
            _As("egle", 100008, "/account/block?id=100005");
        }
    }
}
