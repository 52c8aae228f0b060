using System;
using System.Linq;
using Xunit;

namespace Common.Tests
{
    /// <summary>
    /// A member's profile and what is done from it (issue 14: E1-E10) against the server
    /// stand-in. Each test leaves the seeded friendships, invitations, marks, blocks and votes as
    /// they were.
    /// </summary>
    [Collection("App")]
    public class ProfileTests
    {
        private readonly AppFixture _app;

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
            _app.SignedIn("rasa@example.com", "rasa1234");
            _app.Tap("tab \"Nariai\"");
            _app.Tap("tab \"Visi\"");
            _app.WaitFor($"StackLayout \"{title}\"");
            _app.Tap($"StackLayout \"{title}\"");
            _app.WaitFor($"== ProfilePage \"{title}\"");
            _app.WaitFor("toolbar \"Rašyti žinutę\"");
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
            _app.Requests.Clear();
            var screen = _Open("Jonas, 52");
            // Jonas wrote to Rasa: friendship is offered; not friends, not marked.
            Assert.Contains("StackLayout \"Draugauti\"", screen);
            Assert.Contains("StackLayout \"Pažymėti\"", screen);
            Assert.Contains(_app.Requests, x => x.StartsWith("/members/profile?") && x.Contains("id=100007"));

            _app.Tap("image ico_arrow_right.png");
            _app.WaitFor("== ProfilePage \"Eglė, 38\"");
        }

        [Fact]
        public void Befriend_ThenCancelTheInvitation_ToastsEach()
        {
            _Open("Jonas, 52");
            Assert.Contains("TOAST Narys pakviestas draugauti.", _app.Printed(() => _app.Tap("StackLayout \"Draugauti\"")));
            _app.WaitFor("StackLayout \"Atšaukti\"");
            // Jonas sees the invitation (F5).
            Assert.Contains("\"Name\":\"Rasa\"", _app.GetWithCookies("/friendship/invites", "100007", _app.IdentOf("jonas@example.com", "jonas1234")));

            _Pause();
            _app.Requests.Clear();
            Assert.Contains("TOAST Atšauktas kvietimas draugauti.", _app.Printed(() => _app.Tap("StackLayout \"Atšaukti\"")));
            Assert.Contains(_app.Requests, x => x.StartsWith("/account/cancelinvite?") && x.Contains("id=100007"));
            _app.WaitFor("StackLayout \"Draugauti\"");
        }
    

        [Fact]
        public void ADeletedMembersProfile_FromALinkInAWebPage_ShowsTheNotice()
        {
            _Open("Ieva, 25");
            _app.Tap("StackLayout \"Astrologija\"");
            _app.WaitFor("title \"fortuna/member\"");
            _app.Go("https://www.valdetec.lt/nariai/narys/100011");
            _app.WaitFor("label \"Narys panaikino anketą.\"");
        }

        [Fact]
        public void Share_ThePhonesShareSheetGetsTheProfileLink()
        {
            _Open("Ieva, 25");
            Assert.Contains("uri=https://m.datingsite.example/nariai/narys/100003", _app.Printed(() => _app.Tap("StackLayout \"Dalintis\"")));
        }
    }
}
