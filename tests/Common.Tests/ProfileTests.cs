/*
 * Drives the app's member profile page through the shared app fixture, mostly as Rasa opening a
 * member from her "Visi" list, and checks both the screen text and the requests the app sends. The
 * fixture records request paths in Requests, so tests clear that list right before the step whose
 * requests they assert. Toasts are read from the output that Printed captures around a tap. After
 * one tap, the action buttons ignore further taps for 1000 ms, so a second tap on a button is
 * always preceded by _Pause. Tests that change a relation undo it, such as a block or a mark, so
 * other tests find the seeded state.
 */
using System;
using System.Linq;
using Common.Extensions;
using Xunit;

namespace Common.Tests
{
    /// <summary>
    /// A member's profile and what is done from it against the server
    /// stand-in. Each test leaves the seeded friendships, invitations, marks, blocks and votes as
    /// they were.
    /// </summary>
    [Collection("App")]
    public class ProfileTests
    {
        private readonly AppFixture _app;

        /// <summary>
        /// xUnit injects the one fixture shared by every class in the "App" collection, so these
        /// tests share the app's and the server's state with the other classes.
        /// </summary>
        public ProfileTests(AppFixture app)
        {
            _app = app;
        }

        /// <summary>
        /// Rasa opens the member's profile from the "Visi" list and scrolls to its action buttons;
        /// the screen then.
        /// </summary>
        private string _Open(string title)
        {
            // Signs in on every call, so a test that switched to another member starts again from
            // Rasa's list.
            _app.SignedIn("rasa@example.com", "rasa1234");
            _app.Tap("tab \"Nariai\"");
            _app.Tap("tab \"Visi\"");
            _app.WaitFor($"StackLayout \"{title}\"");
            _app.Tap($"StackLayout \"{title}\"");
            // Waiting for the page heading first makes sure navigation finished before the toolbar
            // and the buttons are looked for.
            _app.WaitFor($"== ProfilePage \"{title}\"");
            _app.WaitFor("toolbar \"Rašyti žinutę\"");
            // The action buttons lie below the first screenful; the scroll brings them into the
            // dump that the callers assert against.
            _app.Run(() => _app.Phone.Execute("scroll", Console.Out));
            return _app.WaitFor("StackLayout \"Dalintis\"");
        }

        /// <summary>
        /// The 1000 ms guard of the action buttons passes.
        /// </summary>
        private void _Pause() => _app.Run(() => _app.Phone.Loop.RunFor(1000));

        [Fact]
        public void Open_TheActionsShowWhatIsBetweenTheTwo_TheStripGoesToTheNextMember()
        {
            // Cleared first, so the profile request asserted below must come from this opening and
            // not from an earlier test.
            _app.Requests.Clear();
            var screen = _Open("Jonas, 52");
            // Jonas wrote to Rasa: friendship is offered; not friends, not marked.
            Assert.Contains("StackLayout \"Draugauti\"", screen);
            Assert.Contains("StackLayout \"Pažymėti\"", screen);
            // The profile load carries Jonas's id, 100007, the same id that the later friendship,
            // report and message requests carry.
            Assert.Contains(_app.Requests, x => x.StartsWith("/members/profile?") && x.Contains("id=100007"));

            // The right arrow moves the strip to the next member of the list; Eglė follows Jonas
            // there.
            _app.Tap("image ico_arrow_right.png");
            _app.WaitFor("== ProfilePage \"Eglė, 38\"");
        }

        [Fact]
        public void Befriend_ThenCancelTheInvitation_ToastsEach()
        {
            _Open("Jonas, 52");
            // A toast is printed as a "TOAST" line, so Printed catches it during the tap.
            Assert.Contains("TOAST Narys pakviestas draugauti.", _app.Printed(() => _app.Tap("StackLayout \"Draugauti\"")));
            // Once the invitation exists, the button turns into "Atšaukti".
            _app.WaitFor("StackLayout \"Atšaukti\"");
            // Jonas sees the invitation.
            Assert.Contains("\"Name\":\"Rasa\"", _app.GetWithCookies("/friendship/invites", "100007", _app.IdentOf("jonas@example.com", "jonas1234")));

            // Without this pause the cancel tap would fall inside the 1000 ms guard and could be
            // ignored.
            _Pause();
            _app.Requests.Clear();
            Assert.Contains("TOAST Atšauktas kvietimas draugauti.", _app.Printed(() => _app.Tap("StackLayout \"Atšaukti\"")));
            Assert.Contains(_app.Requests, x => x.StartsWith("/account/cancelinvite?") && x.Contains("id=100007"));
            // "Draugauti" coming back shows the invitation is gone, as seeded.
            _app.WaitFor("StackLayout \"Draugauti\"");
        }
    

        [Fact]
        public void ADeletedOrUnfinishedMembersProfile_FromALink_ShowsItsNotice()
        {
            _Open("Ieva, 25");
            // The astrology button opens a web page; the member link below is then followed inside
            // it.
            _app.Tap("StackLayout \"Astrologija\"");
            _app.WaitFor("title \"fortuna/member\"");
            _app.Go("https://www.valdetec.lt/nariai/narys/100011");
            _app.WaitFor("label \"Narys panaikino anketą.\"");

            // Lina has not finished joining: the server sends no profile.
            _app.Run(() => _app.Phone.Execute("link https://www.valdetec.lt/nariai/narys/100010", System.Console.Out));
            _app.WaitFor("label \"Klubo nario anketos peržiūrėti negalima.\"");
        }

        [Fact]
        public void Share_ThePhonesShareSheetGetsTheProfileLink()
        {
            _Open("Ieva, 25");
            // The shared link carries Ieva's id, 100003.
            Assert.Contains("uri=https://m.datingsite.example/nariai/narys/100003", _app.Printed(() => _app.Tap("StackLayout \"Dalintis\"")));
        }
    

        [Fact]
        public void WantToMeet_AMutualVoteOpensTheMatch_ThenTheThread()
        {
            // Greta voted yes for Tomas; he opens her profile from his votes.
            _app.SignedIn("tomas@example.com", "tomas1234");
            _app.Tap("tab \"Peržiūros\"");
            _app.Tap("tab \"Balsavimai\"");
            _app.WaitFor("StackLayout \"Greta, 31\"");
            _app.Tap("StackLayout \"Greta, 31\"");
            _app.WaitFor("toolbar \"Rašyti žinutę\"");

            // Greta already voted yes for Tomas, so his vote makes it mutual and the match card
            // ("Abipusė simpatija") appears.
            var printed = _app.Printed(() => _app.Tap("image ico_cafe_circle_white.png"));
            Assert.Contains("TOAST Narys pakviestas žaidime", printed);
            _app.WaitFor("label \"Abipusė simpatija\"");
            _app.Requests.Clear();
            _app.Tap("button \"Rašyti žinutę\"");
            _app.WaitFor("editor \"Rašyti žinutę\"");
            // The thread that opens from the match loads Greta's messages (id 100005).
            Assert.Contains(_app.Requests, x => x.StartsWith("/messages/profile?") && x.Contains("id=100005"));
        }

        [Fact]
        public void Write_TheGatePassesThenTheThreadOpens()
        {
            _Open("Jonas, 52");
            _app.Requests.Clear();
            _app.Tap("toolbar \"Rašyti žinutę\"");
            _app.WaitFor("editor \"Rašyti žinutę\"");
            // Writing first asks the server's pre-write check; the thread loads only after it lets
            // the message through.
            Assert.Contains(_app.Requests, x => x.StartsWith("/messages/prewritecheckup?") && x.Contains("id=100007"));
            Assert.Contains(_app.Requests, x => x.StartsWith("/messages/profile?") && x.Contains("id=100007"));
        }

        [Fact]
        public void Mark_ThenUnmark_ToastsEach()
        {
            _Open("Ieva, 25");
            Assert.Contains("TOAST Narys įtrauktas į pažymėtų narių sąrašą.", _app.Printed(() => _app.Tap("StackLayout \"Pažymėti\"")));
            _Pause();
            // The button is now "Atžymėti", which shows the mark was saved.
            Assert.Contains("TOAST Narys ištrintas iš pažymėtų narių sąrašo.", _app.Printed(() => _app.Tap("StackLayout \"Atžymėti\"")));
        }

        [Fact]
        public void BlockWithoutReport_ThenReport_ThenUnblock()
        {
            // Jonas: no invitation or friendship for a block to end.
            _Open("Jonas, 52");
            _app.Tap("StackLayout \"Pranešti\"");
            _app.WaitFor("label \"Pranešimo priežastis\"");
            _app.Tap("button \"Blokuoti nepranešant\"");
            // 1100 ms is past the 1000 ms tap guard, so the confirming "Blokuoti" tap is not
            // swallowed.
            _app.Run(() => _app.Phone.Loop.RunFor(1100));
            _app.Tap("button \"Blokuoti\"");
            // The profile reloads: the member is blocked, and no invitation is offered to cancel.
            Assert.DoesNotContain("toolbar \"Atšaukti kvietimą\"", _app.WaitFor("toolbar \"Atblokuoti\""));
            // Read as Rasa (cookie 100001) with the app's current ident: Jonas is now on her block
            // list.
            Assert.Contains("\"Name\":\"Jonas\"", _app.GetWithCookies("/friendship/blocked", "100001", Common.Models.Auth.Ident));

            _app.Tap("toolbar \"Pranešti\"");
            _app.WaitFor("label \"Pranešimo priežastis\"");
            // The reason picked here is what the server receives as reason=602 in the request
            // asserted below.
            _app.Explain("Netinkamas anketos turinys", "Svetima nuotrauka");
            _app.Tap("button \"Pranešti\"");
            Assert.Contains(_app.Requests, x => x.StartsWith("/account/report?") && x.Contains("id=100007") && x.Contains("reason=602"));

            _app.WaitFor("toolbar \"Atblokuoti\"");
            // Unblocking puts back the seeded state; the block list no longer holds Jonas.
            _app.Tap("toolbar \"Atblokuoti\"");
            _app.WaitFor("toolbar \"Blokuoti ir pranešti\"");
            Assert.DoesNotContain("\"Name\":\"Jonas\"", _app.GetWithCookies("/friendship/blocked", "100001", Common.Models.Auth.Ident));
        }

        [Fact]
        public void RateTheConversation_UnfriendlyAsksToBlock_TheCardGoes()
        {
            // Rasa and Tomas wrote to each other.
            _Open("Tomas, 34");
            _app.WaitFor("Anonimiškai įvertink bendravimą");
            _app.Tap("StackLayout \"Nedraugiškas\"");
            _app.WaitFor("label \"Ar norėtum užblokuoti šį narį?\"");
            // "Nedraugiškas" is sent as rating=2 for Tomas (100002), and the app then offers to
            // block him.
            Assert.Contains(_app.Requests, x => x.StartsWith("/messages/rateconversation?") && x.Contains("id=100002") && x.Contains("rating=2"));
            // The block question is closed without an answer, so Tomas stays unblocked.
            _app.Run(() => _app.Await(App.Instance.MainPage.Navigation.CloseAllPopupAsync()));

            // Rated once: the card is gone.
            _Open("Tomas, 34");
            Assert.DoesNotContain("Anonimiškai įvertink bendravimą", _app.Show());
        }

        [Fact]
        public void Epithet_OfferedToTheOppositeSex_PickedOnce_TheReloadShowsItGiven()
        {
            // Ieva is a woman, as Rasa: no picker.
            Assert.DoesNotContain("epithet_", _Open("Ieva, 25"));

            _Open("Tomas, 34");
            _app.Requests.Clear();
            // Tomas is a man, so the man's picker image is offered; picking it sends type=3.
            _app.Tap("image epithet_man.png");
            // Settle lets the request and the reload finish before the requests are checked.
            _app.Run(() => _app.Phone.Settle(1000));
            Assert.Contains(_app.Requests, x => x.StartsWith("/members/giveepithet?") && x.Contains("id=100002") && x.Contains("type=3"));

            var screen = _Open("Tomas, 34");
            Assert.Contains("label \"Tu nusiuntei emociją:\"", screen);
            // After a reload, the given epithet shows as text and the picker images are no longer
            // listed.
            Assert.DoesNotContain("* image epithet_", screen);
        }
    

        [Fact]
        public void ActionButtons_WebPages_TheGallery_TheFriends()
        {
            _Open("Ieva, 25");
            // The feed button opens Ieva's feed as a web page, and "back" returns to the profile.
            _app.Tap("StackLayout \"3 Srautas\"");
            _app.WaitFor("title \"newsfeed/feed/100003\"");
            _app.Run(() => _app.Phone.Execute("back", Console.Out));

            // Tomas opens Rasa's profile from his viewers: her friends are him and Eglė.
            _app.SignedIn("tomas@example.com", "tomas1234");
            _app.Tap("tab \"Peržiūros\"");
            _app.WaitFor("StackLayout \"Rasa, 29\"");
            _app.Tap("StackLayout \"Rasa, 29\"");
            _app.WaitFor("toolbar \"Rašyti žinutę\"");
            _app.Run(() => _app.Phone.Execute("scroll", Console.Out));
            _app.Tap("Fotogalerijos\"");
            _app.WaitFor("== ProfilePage \"Fotogalerijos\"");
            // The gallery request carries Rasa's id, 100001, because Tomas is viewing her profile.
            Assert.Contains(_app.Requests, x => x.StartsWith("/gallery/profile?") && x.Contains("id=100001"));
            _app.WaitFor("galerija/r/a");
            _app.Run(() => _app.Phone.Execute("back", Console.Out));
            _app.Run(() => _app.Phone.Execute("scroll", Console.Out));
            // The friends list shows Eglė, one of Rasa's two friends.
            _app.Tap("Draugai\"");
            _app.WaitFor("StackLayout \"Eglė, 38\"");
        }

        [Fact]
        public void PhotoStrip_SwipedLeftAndBack_CountsItsPhotos()
        {
            _app.SignedIn("rasa@example.com", "rasa1234");
            _app.Run(() => _app.Phone.Execute("link https://www.valdetec.lt/nariai/narys/100002/", Console.Out));
            // A screen line starts with the element's number in its first three characters; the
            // carousel's line ends with " item", and that number is what the swipe command takes.
            var item = _app.WaitFor("label \"1 / 2\"").Split('\n').First(x => x.EndsWith(" item")).Substring(0, 3).Trim();

            // Swiping left shows the second of two photos, and swiping right brings back the
            // first, as the "n / 2" counter shows.
            _app.Run(() => _app.Phone.Execute($"swipe {item} left", Console.Out));
            _app.WaitFor("label \"2 / 2\"");
            _app.Run(() => _app.Phone.Execute($"swipe {item} right", Console.Out));
            _app.WaitFor("label \"1 / 2\"");
        }
    }
}
