using Xunit;

namespace Common.Tests
{
    /// <summary>
    /// The start: the WelcomePage of a guest, its language choice and its way to the
    /// login form.
    /// </summary>
    [Collection("App")]
    public class WelcomeTests
    {
        private readonly AppFixture _app;

        public WelcomeTests(AppFixture app)
        {
            _app = app;
        }

        [Fact]
        public void Start_ShowsTheWelcomePageWithItsButtons()
        {
            // The fixture started App.Instance on an empty data folder, as a first run does.
            Assert.Contains("== WelcomePage", _app.StartScreen);
            Assert.Contains("button \"Prisijungti\"", _app.StartScreen);
            Assert.Contains("button \"Registruokis\"", _app.StartScreen);
        }

        [Fact]
        public void LanguageChoice_SwitchesTheTextsToEnglish()
        {
            _app.SignedOut();

            var screen = _app.Tap("StackLayout \"English\"");

            Assert.Contains("button \"Login\"", screen);
            Assert.Contains("button \"Register\"", screen);
            Assert.Contains("StackLayout \"Lietuvių\"", screen);
            Assert.DoesNotContain("Registruokis", screen);
        }

        [Fact]
        public void SignIn_OpensTheLoginPage()
        {
            _app.SignedOut();

            var screen = _app.Tap("button \"Prisijungti\"");

            Assert.Contains("== LoginPage", screen);
            Assert.Contains("entry \"El. paštas\"", screen);
            Assert.Contains("entry \"Slaptažodis\"", screen);
        }
    }
}
