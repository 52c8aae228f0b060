using System;
using System.IO;
using System.Threading.Tasks;
using Common.Helpers.HttpClient;
using Common.Models;
using Xamarin.Forms;
using Xunit;

namespace Common.Tests
{
    /// <summary>
    /// Signing in and out against the server stand-in.
    /// </summary>
    [Collection("App")]
    public class LoginTests
    {
        private readonly AppFixture _app;

        public LoginTests(AppFixture app)
        {
            _app = app;
        }

        [Fact]
        public void EmptyField_ShowsTheRule()
        {
            _app.Requests.Clear();
            _app.Login("rasa@example.com", "");

            var screen = _app.WaitFor("ALERT");

            Assert.Contains("\"Užpildyk visus prisijungimo laukelius!\"", screen);
            // The app's own rule: nothing was sent.
            Assert.DoesNotContain(_app.Requests, x => x.StartsWith("/account/login"));
            _app.Answer("Gerai");
        }

        [Fact]
        public void WrongPassword_ShowsTheServersMessage_AndClearsThePassword()
        {
            _app.Login("rasa@example.com", "wrong");

            var screen = _app.WaitFor("ALERT");

            Assert.Contains("\"Neteisingi prisijungimo duomenys!\"", screen);
            Assert.Contains("entry \"Slaptažodis\" = \"\"", screen);
            Assert.Contains("entry \"El. paštas\" = \"rasa@example.com\"", screen);
            Assert.False(Auth.IsAuthenticated);
            _app.Answer("Gerai");
        }

        [Fact]
        public void RightPassword_OpensTheMainTabs_AndTheCookiesIdentifyTheMember()
        {
            var screen = _app.SignedIn("rasa@example.com", "rasa1234");

            foreach (var tab in new[] { "Peržiūros", "Susitikime", "Nariai", "Žinutės", "Meniu" })
                Assert.Contains($"tab \"{tab}\"", screen);

            // The login answer carries no member id: Auth takes it, and the ident, from the CI and
            // IDENT cookies, which the server then accepts as Rasa's.
            Assert.Equal("100001", Auth.Id);
            Assert.Contains("\"Name\":\"Rasa\"", _app.GetWithCookies("/navigation/index", Auth.Id, Auth.Ident));
        }

        /// <summary>
        /// App.Instance is made once per process, so the next start is played by what a new
        /// process would have: no cookies in memory (the HTTP clients reset), the preloader page,
        /// then the app's own start path, Display(), with the session stored in the data folder.
        /// </summary>
        [Fact]
        public void StoredSession_OpensTheMainTabsAtTheNextStart()
        {
            _app.SignedIn("rasa@example.com", "rasa1234");
            _app.Run(() =>
            {
                DependencyService.Get<HttpClientService>().Reset();
                DependencyService.Get<HttpClientServiceStream>().Reset();
                App.Instance.MainPage = new ContentPage();
                _app.Phone.Settle();
                App.Instance.Display();
            });

            _app.WaitFor("tab \"Nariai\"");
            _app.Tap("tab \"Nariai\"");

            // The members list loads only for a member the server identifies.
            _app.WaitFor("label \"Tomas, 34\"");
        }

        [Fact]
        public async Task ExpiredApp_ShowsTheExpiredPage()
        {
            // The same site with a minimum app version above this one.
            var port = AppFixture.FreePort();
            var expired = global::Server.Program.Build(new[] { "--urls", "http://127.0.0.1:" + port, "--MinAppVersion", "999.0" });
            await expired.StartAsync();
            try
            {
                Environment.SetEnvironmentVariable(Helpers.StringHelpers.ServerUrlVariable, "http://127.0.0.1:" + port);
                _app.Login("rasa@example.com", "rasa1234");

                var screen = _app.WaitFor("== ExpiredPage");

                Assert.Contains("label \"Atnaujink programėlę!\"", screen);
            }
            finally
            {
                Environment.SetEnvironmentVariable(Helpers.StringHelpers.ServerUrlVariable, _app.ServerUrl);
                await expired.StopAsync();
            }
        }

        [Fact]
        public void LogOut_ClearsTheIdentity_AndShowsTheWelcomePage()
        {
            _app.SignedIn("rasa@example.com", "rasa1234");
            var id = Auth.Id;
            var ident = Auth.Ident;
            _app.Tap("tab \"Meniu\"");
            _app.WaitFor("label \"Rasa\"");
            _app.Tap("label \"Rasa\"");
            _app.WaitFor("label \"Apie mane\"");

            // The actions show once the user scrolls the profile down.
            _app.Run(() =>
            {
                _app.Phone.Scroll();
                _app.Phone.Settle();
            });
            _app.Tap("button \"Atsijungti\"");

            _app.WaitFor("== WelcomePage");
            Assert.False(Auth.IsAuthenticated);
            Assert.DoesNotContain(ident, File.ReadAllText(Path.Combine(_app.Phone.DataFolder, "preferences.json")));
            // The server ended the session: the old cookies no longer name a member.
            var answer = _app.GetWithCookies("/navigation/index", id, ident);
            Assert.True(answer.Contains("\"User\":null"), answer);
        }
    }
}
