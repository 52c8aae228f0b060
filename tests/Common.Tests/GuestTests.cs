/*
 * Drives the signed-out app through refused logins, registration, photo upload, social sign-in,
 * site links and contacts. The site's own forms are submitted with Go, as if tapped in the web
 * view. Each test starts signed out or from a login, follows the screen dump with WaitFor, and
 * then checks Auth, PropertyStorage or the server's JSON through GetWithCookies. Each registration
 * needs a new e-mail, because the shared server keeps every account made earlier.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using Common.Helpers;
using Common.Models;
using SkiaSharp;
using Xunit;

namespace Common.Tests
{
    /// <summary>
    /// The signed-out jobs against the server
    /// stand-in; the site's forms are submitted with `go`, as a user's tap in the page.
    /// </summary>
    [Collection("App")]
    public class GuestTests
    {
        /// <summary>
        /// The fixture shared by the "App" collection, so these tests run one at a time with the
        /// others.
        /// </summary>
        private readonly AppFixture _app;

        public GuestTests(AppFixture app)
        {
            _app = app;
        }

        /// <summary>
        /// Welcome, "Registruokis", the e-mail, "Toliau", then the site's form, submitted.
        /// </summary>
        private string _Register(string email)
        {
            _app.SignedOut();
            _app.Tap("button \"Registruokis\"");
            _app.Type("entry \"El. paštas\"", email);
            _app.Tap("button \"Toliau\"");
            _app.WaitFor("title \"registration/continuefromapp\"");
            // Submits the form with a fixed password, name "Petras", sex and age 30. Callers read
            // back that name and age.
            _app.Go($"/registration/register?email={email}&password=slapta123&name=Petras&sex=2&age=30");
            // Returns the add-photo page's dump, which the app opens once the new account is
            // signed in.
            return _app.WaitFor("== AddPhotoPage");
        }

        [Fact]
        public void UnconfirmedMember_GetsTheConfirmNotice_AndStaysSignedOut()
        {
            _app.Login("jurgis@example.com", "jurgis1234");

            var screen = _app.WaitFor("ALERT");

            Assert.Contains("patvirtink savo el. pašto adresą", screen);
            _app.Answer("Gerai");
            // An unconfirmed account gets only the confirm alert, and after answering it the app
            // is still signed out on the login page.
            Assert.False(Auth.IsAuthenticated);
            Assert.Contains("== LoginPage", _app.Show());
        }

        [Fact]
        public void BasicMember_FinishesTheSecondStep_AndIsSignedIn()
        {
            _app.Login("lina@example.com", "lina1234");
            var screen = _app.WaitFor("title \"user/register2\"");
            // The second registration step opens in the web view. Its address is the third
            // space-separated field of the one dump line with "webview", and Single throws unless
            // exactly one such line exists.
            var address = new Uri(screen.Split('\n').Single(x => x.Contains("webview")).Split(' ', StringSplitOptions.RemoveEmptyEntries)[2]);
            // The ident query value is reused, escaped, in both form submissions below.
            var ident = System.Web.HttpUtility.ParseQueryString(address.Query)["ident"];

            // Under age: the form answers its error, the app stays on the page.
            screen = _app.Go($"/registration/register2?ident={Uri.EscapeDataString(ident)}&name=Lina&sex=1&age=15");
            Assert.Contains("Registruotis gali 18–99 metų asmenys.", screen);

            // Age 24 is inside the 18–99 range, so the form goes through and the app signs in as
            // member 100010.
            _app.Go($"/registration/register2?ident={Uri.EscapeDataString(ident)}&name=Lina&sex=1&age=24");
            _app.WaitFor("== AddPhotoPage");
            Assert.Equal("100010", Auth.Id);
        }

        [Fact]
        public void SocialSignIn_EndsCancelled_TheLoginPageStaysUsable_AndTheServerRefusesForeignTokens()
        {
            _app.SignedOut();
            _app.Tap("button \"Prisijungti\"");

            _app.Tap("Grid \"Prisijungti su Google\"");
            // Neither social sign-in returns a token here, so both taps end cancelled and the
            // login page still takes typing.
            _app.Tap("Grid \"Prisijungti su Facebook\"");

            Assert.False(Auth.IsAuthenticated);
            var screen = _app.Type("entry \"El. paštas\"", "rasa@example.com");
            Assert.Contains("== LoginPage", screen);
            using var http = new HttpClient();
            // Each GET blocks on .Result, and both providers must answer unsuccessfully for a
            // made-up token.
            foreach (var provider in new[] { "google", "facebook" })
                Assert.Contains("\"Successful\":false", http.GetStringAsync($"{_app.ServerUrl}/account/login/{provider}?token=made-up").Result);
        }

        [Fact]
        public void Register_TakenEmailShowsItsError_AFreeOneEndsSignedInOnAddPhoto_NotNowOpensMessages()
        {
            _app.SignedOut();
            _app.Tap("button \"Registruokis\"");
            _app.Type("entry \"El. paštas\"", "rasa@example.com");
            _app.Tap("button \"Toliau\"");
            // The app refuses an already registered address with its own alert, before any web
            // form.
            Assert.Contains("\"Šis el. pašto adresas jau užregistruotas.\"", _app.WaitFor("ALERT"));
            _app.Answer("Gerai");

            _Register("a5@example.com");

            Assert.True(Auth.IsAuthenticated);
            // The age and name come from _Register's form. They are read back from local storage
            // and from the server, using the new member's cookies.
            Assert.Equal(30, PropertyStorage.Age);
            Assert.Contains("\"Name\":\"Petras\"", _app.GetWithCookies("/navigation/index", Auth.Id, Auth.Ident));
            // Choosing "Ne dabar" skips the photo and lands on the messages tab.
            _app.Tap("label \"Ne dabar\"");
            _app.WaitFor("tab \"Žinutės\" (current)");
        }

        [Fact]
        public void AddPhoto_ThePickedPhotosSuggestedCrop_BecomesTheProfilePhoto()
        {
            _Register("a8@example.com");
            // A new GUID in the file name keeps each run's temp photo separate.
            var photo = Path.Combine(Path.GetTempPath(), "a8-" + Guid.NewGuid().ToString("N") + ".png");
            using (var bitmap = new SKBitmap(600, 900))
            using (var data = bitmap.Encode(SKEncodedImageFormat.Png, 100))
                File.WriteAllBytes(photo, data.ToArray());
            // The media plugin's picker is pointed at this 600×900 PNG through its environment
            // variable, so picking a photo returns this file.
            Environment.SetEnvironmentVariable(Plugin.Media.CrossMedia.PhotoVariable, photo);
            try
            {
                _app.Tap("button \"Įkelti nuotrauką\"");
                _app.Answer("Įkelti nuotrauką");
                // Tapping the picked image accepts the suggested crop, and the alert confirms the
                // profile photo was saved.
                _app.Tap("image StreamImageSource");
                Assert.Contains("\"Profilio nuotrauka išsaugota.\"", _app.WaitFor("ALERT"));
                _app.Answer("Gerai");
                _app.WaitFor("tab \"Žinutės\" (current)");
            }
            finally
            {
                // Clearing the variable and deleting the file in finally stops later picks from
                // finding this photo, even when a step above fails.
                Environment.SetEnvironmentVariable(Plugin.Media.CrossMedia.PhotoVariable, null);
                File.Delete(photo);
            }

            // The server's navigation data names the new photo with a value of the form
            // "pe<digits>u<digits>".
            Assert.Matches("\"Photo\":\"pe\\d+u\\d+\"", _app.GetWithCookies("/navigation/index", Auth.Id, Auth.Ident));
        }

        [Fact]
        public void RegistrationLinks_ConfirmLoads_GoogleConfirmEndsCancelled_AddPhotoAlertsThenWelcome()
        {
            _app.SignedOut();
            _app.Tap("button \"Registruokis\"");
            _app.Type("entry \"El. paštas\"", "a7@example.com");
            _app.Tap("button \"Toliau\"");
            _app.WaitFor("title \"registration/continuefromapp\"");

            // The confirm link carries the e-mail base64url-encoded and must load the confirm
            // page.
            Assert.Contains("title \"user/confirm\"", _app.Go("https://www.valdetec.lt/user/confirm?email=" + "a7@example.com".ToBase64UrlString()));
            // The sign-in stand-in gives no Google token: the code stops there, on the page.
            Assert.Contains("title \"user/confirm\"", _app.Go("https://www.valdetec.lt/google/confirmemail?email=a7@example.com&ident=x"));
            // Without a Google token, the activate call is never sent.
            Assert.DoesNotContain(_app.Requests, x => x.StartsWith("/google/activateemail"));

            // Opening the add-photo link while signed out shows the welcome alert, and its answer
            // leads to the welcome page.
            _app.Go("https://www.valdetec.lt/account/addphoto");
            Assert.Contains("\"Sveikiname tapus klubo nariu!\"", _app.WaitFor("ALERT"));
            _app.Answer("Prisijunk");
            _app.WaitFor("== WelcomePage");
        }

        [Fact]
        public void RemindPassword_AnUnknownEmailIsRefused_AKnownOneAlertsThenWelcome()
        {
            _app.SignedOut();
            _app.Tap("button \"Prisijungti\"");
            _app.Tap("label \"Pamiršai slaptažodį?\"");
            _app.WaitFor("title \"user/remindpassword\"");

            // An unknown address is refused inside the page. A known one shows the app's alert and
            // then the welcome page.
            Assert.Contains("niekas neužsiregistravęs", _app.Go("/registration/remindpassword?email=nobody@example.com"));
            _app.Go("/registration/remindpassword?email=rasa@example.com");
            Assert.Contains("Slaptažodžio priminimas išsiųstas", _app.WaitFor("ALERT"));
            _app.Answer("Gerai");
            _app.WaitFor("== WelcomePage");
        }

        [Fact]
        public void Contacts_TheEmailAndThePhoneGoToTheDevice()
        {
            _app.SignedOut();
            _app.Tap("label \"Kontaktai\"");

            var output = new StringWriter();
            var console = Console.Out;
            // The device's launcher prints its launches to the console, so Console is swapped for
            // a writer. Finally restores it, so output after this test is not lost.
            Console.SetOut(output);
            try
            {
                _app.Tap("span \"support@company.example\"");
                _app.Tap("span \"+37060000000\"");
            }
            finally
            {
                Console.SetOut(console);
            }

            // The e-mail tap must launch mailto, and the phone tap must launch tel.
            Assert.Contains("[device] launcher: mailto:support@company.example", output.ToString());
            Assert.Contains("[device] launcher: tel:+37060000000", output.ToString());
        }
    }
}
