using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web;
using Common.Models;
using Xunit;

namespace Common.Tests
{
    /// <summary>
    /// B2-B4 and A10: the Menu tab built from the server's NavigationItem.
    /// </summary>
    [Collection("App")]
    public class MenuTests
    {
        private readonly AppFixture _app;

        public MenuTests(AppFixture app)
        {
            _app = app;
        }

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
        public async Task WebItem_OpensTheAuthorisedAddress()
        {
            _Menu();

            // Pagalba: the site's /pagalba, no app page.
            var screen = _app.Tap("Grid \"Pagalba\"");

            Assert.Contains("== WebPage \"Pagalba\"", screen);
            var address = new Uri(screen.Split('\n').Single(x => x.Contains("webview")).Split("webview ")[1].Trim());
            Assert.Equal(_app.ServerUrl + "/account/redirect/encoded", address.GetLeftPart(UriPartial.Path));
            var query = HttpUtility.ParseQueryString(address.Query);
            Assert.Equal(Auth.Ident, query["ident"]);
            var target = query["url"].Replace('-', '+').Replace('_', '/');
            target = Encoding.UTF8.GetString(Convert.FromBase64String(target.PadRight(target.Length + (4 - target.Length % 4) % 4, '=')));
            Assert.Equal(_app.ServerUrl + "/pagalba", target);

            // The site signs the web view in and sends it on.
            using var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
            var answer = await http.GetAsync(address);
            Assert.Equal(HttpStatusCode.Redirect, answer.StatusCode);
            Assert.Equal(target, answer.Headers.Location.ToString());
        }

        [Fact]
        public void LanguageInTheFooter_GivesEnglishMenuTitles()
        {
            _Menu();

            _app.Tap("StackLayout \"English\"");

            var screen = _app.WaitFor("label \"Feed\"");
            foreach (var title in _SeededTitles("TitleEng"))
                Assert.Contains($"label \"{title}\"", screen);
            Assert.DoesNotContain("label \"Srautas\"", screen);
        }
    }
}
