/*
 * Checks what the live channel delivers to the signed-in app, plus its other shell jobs: resume
 * with location, deep links, loss of network or server, and the rate-app prompt. Another member's
 * actions are GET requests with that member's cookies, sent from the test while the app stays
 * signed in. The test then waits for the banner or page they cause. Geolocation and the server
 * address are set through environment variables and reset in finally, so later tests on the shared
 * fixture see the usual values.
 */
using System;
using System.IO;
using Common.Models;
using Xunit;

namespace Common.Tests
{
    /// <summary>
    /// The live channel and the shell's other jobs: another member's
    /// calls are made outside the app, as a second phone would make them.
    /// </summary>
    [Collection("App")]
    public class LiveTests
    {
        private readonly AppFixture _app;

        public LiveTests(AppFixture app)
        {
            _app = app;
        }

        [Fact]
        public void AnotherMembersView_ShowsTheBanner_UnlessTurnedOff_ItsTapOpensTheStats()
        {
            _app.SignedIn("rasa@example.com", "rasa1234");
            _app.Tap("tab \"Meniu\"");
            var tomas = _app.IdentOf("tomas@example.com", "tomas1234");

            // Turned off in the settings: nothing comes.
            _SetWatch(false);
            _app.GetWithCookies("/members/profile?id=100001", "100002", tomas);
            // With watch notifications off, RunFor gives the channel 1.5 seconds to deliver before
            // the screen is checked for the banner.
            _app.Run(() => _app.Phone.Loop.RunFor(1500));
            Assert.DoesNotContain("Peržiūrėjo tavo anketą", _app.Show());

            _SetWatch(true);
            _app.GetWithCookies("/members/profile?id=100001", "100002", tomas);

            var screen = _app.WaitFor("Grid \"Tomas Peržiūrėjo tavo anketą\"");
            // The banner shows the viewer's large photo path.
            Assert.Contains("nuotraukos/dideles/to/to100002a", screen);
            _app.Tap("Grid \"Tomas Peržiūrėjo tavo anketą\"");
            // Tapping the banner opens the watchers page with its views tab current.
            Assert.Contains("tab \"Peržiūros\" (current)", _app.WaitFor("== WatchersPage"));
        }

        [Fact]
        public void AnotherMembersGameVote_ShowsTheCoveredBanner_ItsTapOpensTheCoveredList()
        {
            _app.SignedIn("rasa@example.com", "rasa1234");
            _app.Tap("tab \"Meniu\"");
            var jonas = _app.IdentOf("jonas@example.com", "jonas1234");

            // Member 100007 votes for 100001 through the game endpoint, as a second phone would.
            _app.GetWithCookies("/questiongameplus/votev2?valentineId=100001&vote=1&source=0", "100007", jonas);

            var screen = _app.WaitFor("Sužinok kas nori su tavimi susitikti!");
            // The vote's banner shows the voter's photo through a blur path.
            Assert.Contains("blur/20/10/200x300/nuotraukos/dideles/jo/jo100007a", screen);
            _app.Tap("Grid \"Sužinok kas nori su tavimi susitikti!");
            _app.WaitFor("tab \"Neatidengtos\" (current)");
            // Rasa skips Jonas: no new card waits for the next tests' sign-ins.
            _app.GetWithCookies("/questiongameplus/votev2?valentineId=100007&vote=0&source=0", Auth.Id, Auth.Ident);
        }

        [Fact]
        public void AfterSleepAndAnHour_ResumeStoresTheLocation_SendsItWithTheDeviceToken_AndReconnectsTheChannel()
        {
            _app.SignedIn("rasa@example.com", "rasa1234");
            _app.Tap("tab \"Meniu\"");
            Environment.SetEnvironmentVariable(Xamarin.Essentials.Geolocation.LocationVariable, "54.6872,25.2797");
            try
            {
                _app.Run(() =>
                {
                    _app.Phone.Execute("sleep", Console.Out);
                    // All of this runs in one Run on the app thread. LastLocationUpdated is set to
                    // a minute ago between sleep and resume, and the location comes from the
                    // variable set above.
                    App.Instance.LastLocationUpdated = DateTime.UtcNow.AddMinutes(-1);
                    _app.Phone.Execute("resume", Console.Out);
                    _app.Phone.Settle();
                });
            }
            finally
            {
                Environment.SetEnvironmentVariable(Xamarin.Essentials.Geolocation.LocationVariable, null);
            }

            // Clearing Requests leaves only the calls made after the resume for the check below.
            _app.Requests.Clear();
            _app.GetWithCookies("/members/profile?id=100001", "100002", _app.IdentOf("tomas@example.com", "tomas1234"));
            // A profile view by 100002 must still bring the banner, which shows the channel is
            // connected again.
            _app.WaitFor("Peržiūrėjo tavo anketą");
            _app.Run(() => _app.Phone.Execute("link dr://account/index", Console.Out));
            _app.Run(() => _app.Phone.Settle());
            // A later request must carry the stored coordinates and the device token.
            Assert.Contains(_app.Requests, x => x.Contains("_lat=54.6872") && x.Contains("_lng=25.2797") && x.Contains("_token=host-device-token"));
        }

        /// <summary>
        /// Awaits the settings model's CometNotifications with a single "watch" parameter, on the
        /// app's thread.
        /// </summary>
        private void _SetWatch(bool on) =>
            _app.Run(() => _app.Await(Models.Service.UserSettingsModel.CometNotifications(new Models.Route.RouteParams().Set("watch", on))));

        [Fact]
        public void PushOrDeepLink_OpensItsPage_AnAppLinkNatively_ASiteLinkThroughTheWebView()
        {
            _app.SignedIn("rasa@example.com", "rasa1234");

            // An app link opens its own page, and a site profile link must end on the profile
            // page.
            _app.Run(() => _app.Phone.Execute("link dr://notifications/index", Console.Out));
            Assert.Contains("== NotificationsPage", _app.WaitFor("title \"notifications/index\""));

            _app.Run(() => _app.Phone.Execute("link https://www.valdetec.lt/nariai/narys/100002/", Console.Out));
            _app.WaitFor("== ProfilePage \"Tomas, 34\"");
        }

        [Fact]
        public void LostNetwork_ShowsTheNoticeAndItsPage_RetryLoads_AServerGoneGivesNoResults()
        {
            _app.SignedIn("rasa@example.com", "rasa1234");
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                // Network changes are phone commands. The captured console must then hold the
                // no-connection snackbar.
                _app.Run(() => _app.Phone.Execute("network None", output));
                _app.Tap("tab \"Žinutės\"");
                _app.WaitFor("button \"Bandyk dar kartą\"");
                _app.Run(() => _app.Phone.Execute("network Internet", output));
                _app.Tap("button \"Bandyk dar kartą\"");
                _app.WaitFor("tab \"Susirašinėjimai\"");
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("SNACKBAR Nėra interneto ryšio", output.ToString());

            // The server can't be reached: the app's rest services retry, then give nothing.
            Environment.SetEnvironmentVariable(Helpers.StringHelpers.ServerUrlVariable, "http://127.0.0.1:" + AppFixture.FreePort());
            try
            {
                _app.Run(() => _app.Phone.Execute("link dr://account/index", Console.Out));
                _app.WaitFor("label \"Jokių rezultatų\"", 30000);
            }
            finally
            {
                // Restores the fixture's server address for the tests that follow.
                Environment.SetEnvironmentVariable(Helpers.StringHelpers.ServerUrlVariable, _app.ServerUrl);
            }
        }

        [Fact]
        public void RateApp_AskedWhenTheServerSays_ANegativeAnswersTextIsKept_NotAskedAgain()
        {
            _app.SignedIn("greta@example.com", "greta1234");
            // A minute after the first ask was put off, as the stored preference would be.
            PropertyStorage.RateAppRequestNextOccurrence = DateTime.UtcNow.AddSeconds(-1);

            _app.Run(() => _app.Phone.Execute("link dr://account/index", Console.Out));
            // The action sheet asks for a rating. Answering "Ne" leads to a feedback entry whose
            // text is sent.
            Assert.Contains("Ar patinka Valdetec.lt pažinčių programėlė?", _app.WaitFor("ACTION SHEET"));
            _app.Answer("Ne");
            _app.Type("entry \"Atsiliepimas\"", "Per daug laukimo");
            _app.Tap("button \"Siųsti\"");

            Assert.Contains(_app.Requests, x => x.StartsWith("/rateapp/lognegativefeedback") && x.Contains("message=Per"));
            Assert.Contains("\"ShowRateAppRequest\":false", _app.GetWithCookies("/navigation/index", Auth.Id, Auth.Ident));
            // After the answer, the server stops asking and the next local ask is pushed more than
            // six days ahead.
            Assert.True(PropertyStorage.RateAppRequestNextOccurrence > DateTime.UtcNow.AddDays(6));
        }
    }
}
