using Xunit;

namespace Common.Tests
{
    /// <summary>
    /// The live channel and the shell's other jobs (issue 12: B5-B9, BG jobs): another member's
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
            _app.Run(() => _app.Phone.Loop.RunFor(1500));
            Assert.DoesNotContain("Peržiūrėjo tavo anketą", _app.Show());

            _SetWatch(true);
            _app.GetWithCookies("/members/profile?id=100001", "100002", tomas);

            var screen = _app.WaitFor("Grid \"Tomas Peržiūrėjo tavo anketą\"");
            Assert.Contains("nuotraukos/dideles/to/to100002a", screen);
            _app.Tap("Grid \"Tomas Peržiūrėjo tavo anketą\"");
            Assert.Contains("tab \"Peržiūros\" (current)", _app.WaitFor("== WatchersPage"));
        }

        private void _SetWatch(bool on) =>
            _app.Run(() => _app.Await(Models.Service.UserSettingsModel.CometNotifications(new Models.Route.RouteParams().Set("watch", on))));
    }
}
