/*
 * Tests member-search subscriptions both through the app's screens and through direct HTTP calls
 * to the server with a member's cookies. Saving and listing go to the server's subscription
 * endpoints, and the JSON answers are read through _List and _Data. Tests that save as Rasa delete
 * every one of her subscriptions in a finally block, so each test starts from an empty list. The
 * e-mail links are opened as the app would receive them, and the resulting requests and lists are
 * checked.
 */
using System;
using System.Linq;
using System.Text.Json;
using Common.Models;
using Common.Models.Route;
using Xunit;

namespace Common.Tests
{
    /// <summary>
    /// Subscriptions to a member search: made on the subscriptions page or from a list's
    /// notice, their members, their deletion and the e-mail's links. Each test deletes what it
    /// saved.
    /// </summary>
    [Collection("App")]
    public class SubscriptionTests
    {
        private readonly AppFixture _app;

        public SubscriptionTests(AppFixture app)
        {
            _app = app;
        }

        [Fact]
        public void MadeOnThePage_ListedWithItsCount_NariaiOpensItsMembers_DeleteLeavesTheEmptyPage()
        {
            _app.SignedIn("rasa@example.com", "rasa1234");
            _Link("dr://subscriptions/index");
            // The "Nariai (" count appears only for saved subscriptions, so its absence shows Rasa
            // has none yet.
            Assert.DoesNotContain("Nariai (", _app.WaitFor("picker \"\" = \"Visa Lietuva\""));

            // Men from 30 to 45 anywhere: Tomas (34) and Mantas (41).
            _app.Type("picker \"\" = \"Nesvarbu\"", "30");
            // The "to" age picker, whose options begin with "18", is set to 45.
            _app.Type("picker \"\" = \"\" of [\"18\"", "45");
            _app.Tap("button \"Prenumeruoti\"");
            var screen = _app.WaitFor("Grid \"Nariai (2)\"");
            Assert.Contains("label \"30–45 m.\"", screen);
            Assert.Contains("label \"Visa Lietuva\"", screen);

            _app.Tap("Grid \"Nariai (2)\"");
            screen = _app.WaitFor("== NewestSubscriptionPage");
            Assert.Contains("StackLayout \"Tomas, 34\"", _app.WaitFor("StackLayout \"Mantas, 41\""));
            // A subscription's own member list does not offer to subscribe again.
            Assert.DoesNotContain("Prenumeruok paiešką", screen);
            _app.Tap("StackLayout \"Mantas, 41\"");
            _app.WaitFor("== ProfilePage \"Mantas, 41\"");

            _Link("dr://subscriptions/index");
            _app.WaitFor("Grid \"Nariai (2)\"");
            // This image deletes the subscription, and the page falls back to the empty form.
            _app.Tap("image menu_73.png");
            _app.WaitFor("picker \"\" = \"Visa Lietuva\"");
            Assert.DoesNotContain("Nariai (", _app.Show());
        }

        [Fact]
        public void AFilteredListOffersItsSearch_PrenumeruotiSavesIt_TheListOffersItNoMore()
        {
            _app.SignedIn("rasa@example.com", "rasa1234");
            // The member filter as the filter page stores it: men in Vilnius (Jonas, Lukas).
            _app.Run(() => Router.SetFilter(Router.PrefixMember, new RouteParams("lytis=2&vietove=1")));
            try
            {
                _Link("dr://members/all");
                // As the filter page's closing does: the list shown reloads with the filter.
                _app.WaitFor("== AllPage");
                // The top page of the chain is the list just opened; Update(true) reloads it with
                // the stored filter.
                _app.Run(() => _app.Await(((Pages.Members.AllPage)Host.Screen.Chain().Last()).Update(true)));
                _app.WaitFor("Prenumeruok paiešką (Vyrai, bet koks amžius, Vilnius)");
                _app.Tap("button \"Prenumeruoti\"");
                var screen = _app.WaitFor("Grid \"Nariai (2)\"");
                Assert.Contains("label \"Vilnius\"", screen);

                _app.Run(() => _app.Phone.Execute("back", Console.Out));
                // After saving, the same filter no longer offers its subscription.
                Assert.DoesNotContain("Prenumeruok paiešką", _app.WaitFor("StackLayout \"Jonas, 52\""));
            }
            finally
            {
                // The filter is reset and the subscriptions deleted even if a step fails, so later
                // member lists are not filtered.
                _app.Run(() => Router.ResetFilter(Router.PrefixMember));
                _DeleteAll();
            }
        }

        [Fact]
        public void EmailLinks_ThePageLinkOpensTheSearchsNewest_TheAppLinkItsMembersSinceTheDay_AnotherIdentNone()
        {
            _app.SignedIn("rasa@example.com", "rasa1234");
            var id = _Save("Female=True&Photo=True");
            try
            {
                _Link("dr://notifications/index");
                _app.WaitFor("title \"notifications/index\"");
                _app.Go($"https://www.valdetec.lt/prenumerataf.cfm?data={DateTime.Today:yyyyMMdd}&ident={id}");
                var screen = _app.WaitFor("StackLayout \"Greta, 31\"");
                Assert.Contains("== NewestPage", screen);
                // The subscription's Female=True&Photo=True reach the list request as
                // lytis=1&nuotrauka=1.
                Assert.Contains(_app.Requests, x => x.StartsWith("/members/new?") && x.Contains("&lytis=1&nuotrauka=1"));
                Assert.DoesNotContain("Lina", screen);

                // Women registered in the last week: Ieva (3 days ago) and Eglė (1), not Greta (30).
                _Link($"dr://members/ident?ident={id}&data={DateTime.Today.AddDays(-7):yyyyMMdd}");
                screen = _app.WaitFor("StackLayout \"Ieva, 25\"");
                Assert.Contains("StackLayout \"Eglė, 38\"", screen);
                Assert.DoesNotContain("Greta", screen);

                // An id one past Rasa's subscription is not hers, so the list is empty.
                _Link($"dr://members/ident?ident={id + 1}");
                _app.WaitFor("label \"Nėra klubo narių atitinkančių pasirinktus kriterijus.\"");
            }
            finally
            {
                _DeleteAll();
            }
        }

        [Fact]
        public void Save_RefusesAWrongAgeRangeAndASecondCopy_AnotherMemberCanNeitherReadNorDeleteIt()
        {
            var tomas = _app.IdentOf("tomas@example.com", "tomas1234");
            // A "from" age above the "to" age is refused.
            Assert.Equal("Neteisingai pasirinkote amžiaus rėžius", _Data(_Post("/subscriptions/index?AgeFrom=40&AgeTo=30", "100002", tomas)));
            Assert.Equal("Prenumerata išsaugota.", _Data(_Post("/subscriptions/index?lytis=1&amzius=20", "100002", tomas)));
            // Written another way, this is the same search as the one just saved, and the server
            // refuses it as a copy.
            Assert.Equal("Šią paiešką jau prenumeruoji.", _Data(_Post("/subscriptions/index?Female=True&AgeFrom=20", "100002", tomas)));
            var list = _List("100002", tomas);
            // Single also shows that the refused copy was not saved.
            var id = Assert.Single(list).GetProperty("Id").GetInt64();

            var jonas = _app.IdentOf("jonas@example.com", "jonas1234");
            // Jonas reads nothing back (Data is null) and cannot delete another member's
            // subscription.
            Assert.Null(_Data(_app.GetWithCookies($"/members/subscriptionfilter?ident={id}", "100007", jonas)));
            Assert.Equal("Prenumerata nerasta.", _Data(_app.GetWithCookies($"/subscriptions/delete?id={id}", "100007", jonas)));
            // The owner gets the query back in the form it was saved.
            Assert.Equal("lytis=1&amzius=20", _Data(_app.GetWithCookies($"/members/subscriptionfilter?ident={id}", "100002", tomas)));

            _app.GetWithCookies($"/subscriptions/delete?id={id}", "100002", tomas);
            Assert.Empty(_List("100002", tomas));
        }

        /// <summary>
        /// The server's answer to a POST with the member's identity cookies, outside the app.
        /// </summary>
        private string _Post(string path, string id, string ident)
        {
            using var http = new System.Net.Http.HttpClient();
            using var request = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Post, _app.ServerUrl + path);
            // The server knows the member by the CI and IDENT cookies.
            request.Headers.Add("Cookie", $"CI={id}; IDENT={ident}");
            // HttpClient.Send is synchronous, so the test needs no async code.
            return http.Send(request).Content.ReadAsStringAsync().GetAwaiter().GetResult();
        }

        private void _Link(string url)
        {
            _app.Run(() => _app.Phone.Execute("link " + url, Console.Out));
        }

        /// <summary>
        /// The signed-in member's new subscription, saved outside the app; its id.
        /// </summary>
        private long _Save(string query)
        {
            // Uses the app's own session, so the subscription belongs to the member signed in
            // there.
            Assert.Equal("Prenumerata išsaugota.", _Data(_Post("/subscriptions/index?" + query, Auth.Id, Auth.Ident)));
            // The highest id is taken as the one just saved.
            return _List(Auth.Id, Auth.Ident).Max(x => x.GetProperty("Id").GetInt64());
        }

        private void _DeleteAll()
        {
            foreach (var item in _List(Auth.Id, Auth.Ident))
                _app.GetWithCookies("/subscriptions/delete?id=" + item.GetProperty("Id").GetInt64(), Auth.Id, Auth.Ident);
        }

        private JsonElement[] _List(string id, string ident)
        {
            var answer = JsonDocument.Parse(_app.GetWithCookies("/subscriptions/index", id, ident));
            // The list sits under Data.List in the answer.
            return answer.RootElement.GetProperty("Data").GetProperty("List").EnumerateArray().ToArray();
        }

        private static string _Data(string answer)
        {
            // GetString returns null for a JSON null, which is what a refused read asserts on.
            return JsonDocument.Parse(answer).RootElement.GetProperty("Data").GetString();
        }
    }
}
