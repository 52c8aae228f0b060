/*
 * Drives the member filter and the member lists a profile links to through the AppFixture shared
 * by the "App" collection. It taps and types into the app and asserts on the printed screen text.
 * The filter tests put their steps in try/finally, so _ResetFilter clears the saved filter, the
 * tag search and the cached member lists even when an assertion fails. Later tests reuse the same
 * app state. _OpenFilter, _Suggested and _Search chain into one filter round: open the form, fill
 * fields, search, then check the chip and which cards show. One test adds members straight into
 * the server's store under its Gate lock and removes them again in finally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Models;
using Common.Models.Db;
using Common.Models.Route;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Common.Tests
{
    /// <summary>
    /// The member filter (sex, age, a place, the VIP-only detailed criteria) and the lists
    /// a profile links to (a tag, the tag group, the place, the friends): their paging, their empty
    /// state and a card's tap.
    /// </summary>
    [Collection("App")]
    public class MemberFilterTests
    {
        /// <summary>
        /// Fixture shared by every test of the "App" collection, so app state left by one test is
        /// what the next one starts from.
        /// </summary>
        private readonly AppFixture _app;

        public MemberFilterTests(AppFixture app)
        {
            _app = app;
        }

        [Fact]
        public void Filter_SexAgeAndAPlace_ReloadsTheList_DetailedCriteriaOpenTheVipPopup()
        {
            _app.SignedIn("rasa@example.com", "rasa1234");
            // The finally block runs _ResetFilter even when an assertion fails, so the chosen sex,
            // ages and place never reach the member lists of later tests.
            try
            {
                _OpenFilter("label \"Tomas, 34\"");
                _app.Tap("label \"Moterys\"");
                // Each age picker is found by its current value: 18 for the lower bound and 70 for
                // the upper before the change. A selector stops matching once its picker is set to
                // 30 or 45.
                _app.Type("picker \"\" = \"18\"", "30");
                _app.Type("picker \"\" = \"70\"", "45");
                _Suggested("entry \"Vietovė\"", "kau", "Grid \"Kaunas\"");
                // The chip text is built from the choices, here ages 30 to 45 and the place. The
                // cards passed after it must be missing from the filtered list.
                _Search("Filtras: 30 - 45 m. Kaunas", "label \"Tomas, 34\"", "label \"Mantas, 41\"", "label \"Greta, 31\"");

                // The chip opens the form again with the choice; the detailed criteria are VIP only.
                _app.Tap("MembersFilterView");
                // The detailed-criteria button showing proves the form reopened. The place entry
                // must hold the full suggestion text with its region, not the typed prefix "kau".
                Assert.Contains("entry \"Vietovė\" = \"Kaunas, Kauno apskr.\"", _app.WaitFor("button \"Daugiau kriterijų\""));
                _app.Tap("button \"Daugiau kriterijų\"");
                _app.Tap("Grid \"Akys\"");
                _app.Tap("StackLayout \"Mėlynos Žalios Rudos Pilkos\"");
                _app.WaitFor("\"Detalia paieška\" gali naudotis tik VIP nariai.");
            }
            finally
            {
                _ResetFilter();
            }
        }

        [Fact]
        public void Filter_ForAVip_DetailedCriteriaAndAnInterest_FindOnlyThoseMembers_ACardOpensTheProfile()
        {
            _app.Login("tomas@example.com", "tomas1234");
            // Greta's "want to meet" vote may first show him the new cards' popup.
            var clock = System.Diagnostics.Stopwatch.StartNew();
            // Polls in 100 ms steps of app time for up to 10 s of wall-clock time, tapping the
            // cancel icon whenever a popup shows it. If the main page never shows, the test goes
            // on and fails at the filter steps.
            while (!_app.Show().Contains("== MainPage") && clock.ElapsedMilliseconds < 10000)
            {
                if (_app.Show().Contains("image ico_cancel.png"))
                    _app.Tap("image ico_cancel.png");
                _app.Run(() => _app.Phone.Settle(100));
            }
            try
            {
                _OpenFilter("label \"Ieva, 25\"");
                _app.Tap("label \"Vyrai\"");
                _app.Tap("button \"Daugiau kriterijų\"");
                _app.Tap("Grid \"Akys\"");
                _app.Tap("label \"Mėlynos\"");
                _app.Tap("Grid \"Pomėgiai\"");
                _Suggested("entry \"Pomėgiai\"", "dž", "Grid \"Džiazas\"");
                // With only the sex, one eye colour and one interest chosen, the chip shows the
                // default age range 18 to 70 plus "Detali". The expected card must show and the
                // listed ones must not.
                _Search("Filtras: 18 - 70 m. Detali", "label \"Ieva, 25\"", "label \"Eglė, 38\"", "label \"Greta, 31\"");
                _app.Tap("StackLayout \"Ieva, 25\"");
                _app.WaitFor("== ProfilePage \"Ieva, 25\"");
            }
            finally
            {
                _ResetFilter();
            }
        }

        [Fact]
        public void FromAProfile_ATagTheTagGroupThePlaceAndTheFriends_OpenTheirMemberLists()
        {
            _app.SignedIn("rasa@example.com", "rasa1234");
            // The interests group sits lower on the profile, so _OpenProfile scrolls before
            // waiting for it.
            _OpenProfile("https://www.valdetec.lt/nariai/narys/100002/", "InfoGroupView \"Pomėgiai\"");

            _app.Tap("Grid \"Kelionės\"");
            var screen = _app.WaitFor("== TagPage \"Kelionės\"");
            // The tag list is awaited by one card and must also hold a second, so both members
            // carry the tag.
            Assert.Contains("label \"Ieva, 25\"", _app.WaitFor("label \"Tomas, 34\""));
            _Back();

            _app.Tap("InfoGroupView \"Pomėgiai\"");
            _app.WaitFor("== ProfileTagPage");
            _app.Tap("Grid \"Krepšinis\"");
            screen = _app.WaitFor("label \"Mantas, 41\"");
            Assert.Contains("== TagPage \"Krepšinis\"", screen);
            _Back();
            // The first back leaves the tag page and the second leaves the tag group page,
            // returning to the profile.
            _Back();

            // The region: the men of Kauno apskr.
            _app.Tap("label \"Kauno apskr., \"");
            screen = _app.WaitFor("label \"Tomas, 34\"");
            Assert.Contains("== LocationPage \"Kauno apskr.\"", screen);
            // The missing card shows that the region list is narrowed, not a list of all members.
            Assert.DoesNotContain("label \"Greta, 31\"", screen);

            // The own account page opens through a deep link run as a phone command, not through
            // the tabs.
            _app.Run(() => _app.Phone.Execute("link dr://account/index", Console.Out));
            _app.WaitFor("label \"Apie mane\"");
            _Scroll();
            // The friends row carries its count in the label, matching the two cards expected
            // next.
            _app.Tap("Grid \"Draugai (2)\"");
            screen = _app.WaitFor("label \"Tomas, 34\"");
            Assert.Contains("label \"Eglė, 38\"", screen);
            _app.Tap("StackLayout \"Tomas, 34\"");
            _app.WaitFor("== ProfilePage \"Tomas, 34\"");
        }

        [Fact]
        public void ATagList_OfMoreThanAPage_LoadsTheNextOnScroll_ATagOfNobodyElseShowsTheEmptyState()
        {
            // 30 members more with Fotografija, for the time of the test.
            var store = _app.Server.Services.GetRequiredService<global::Server.Store>();
            // Thirty extra members all carry tag 5 and get ids from 100900 up and names from the
            // index, e.g. i = 3 gives "Foto03". They make the tag's list longer than one page.
            var added = Enumerable.Range(0, 30).Select(i => new global::Server.Member
            {
                Id = 100900 + i, Email = $"f{i}@example.com", Password = "-", Name = $"Foto{i:00}", Sex = 2, Age = 30, City = "Vilnius", CityId = 1,
                Vip = string.Empty, Birthday = string.Empty, Registered = DateTime.Now.AddYears(-3), Tags = new List<int> { 5 }
            }).ToList();
            // The member list is read by the running server while it answers requests, so
            // additions and removals both take the store's Gate lock.
            lock (store.Gate)
                store.Data.Members.AddRange(added);
            try
            {
                _app.SignedIn("rasa@example.com", "rasa1234");
                _OpenProfile("https://www.valdetec.lt/nariai/narys/100005/", "Grid \"Fotografija\"");
                _app.Tap("Grid \"Fotografija\"");
                // Counts the printed lines that contain " item", one per list row on screen. It
                // reads the screen anew on each call.
                int Items() => _app.Show().Split('\n').Count(x => x.Contains(" item"));
                _app.WaitFor("label \"Foto");
                // Before any scroll, exactly one page of MemberPageSize rows must show.
                Assert.Equal(global::Server.Program.MemberPageSize, Items());
                _Scroll();
                var clock = System.Diagnostics.Stopwatch.StartNew();
                // Waits in 100 ms app-time steps for up to 10 s until two pages are on screen. If
                // the second page never arrives, the assert after the loop reports the real count.
                while (Items() < 2 * global::Server.Program.MemberPageSize && clock.ElapsedMilliseconds < 10000)
                    _app.Run(() => _app.Phone.Settle(100));
                Assert.Equal(2 * global::Server.Program.MemberPageSize, Items());
            }
            finally
            {
                // added.Contains removes only the members this test created, also when an assert
                // above failed.
                lock (store.Gate)
                    store.Data.Members.RemoveAll(added.Contains);
            }

            // Outside the try, so the extra members are already gone. A member whose tag nobody
            // else has then reaches the empty-state text.
            _app.SignedIn("egle@example.com", "egle1234");
            _app.Tap("tab \"Meniu\"");
            _app.Tap("label \"Eglė\"");
            _app.WaitFor("label \"Apie mane\"");
            _Scroll();
            _app.Tap("Grid \"Šachmatai\"");
            Assert.Contains("== TagPage \"Šachmatai\"", _app.WaitFor("Nėra klubo narių atitinkančių pasirinktus kriterijus."));
        }

        /// <summary>
        /// The "Nariai" tab, once it shows the text, and its "Filtras".
        /// </summary>
        private void _OpenFilter(string shown)
        {
            _app.Tap("tab \"Nariai\"");
            _app.WaitFor(shown);
            _app.Tap("toolbar \"Filtras\"");
            // The search button showing marks the form as ready for input.
            _app.WaitFor("button \"Ieškoti\"");
        }

        /// <summary>
        /// The text typed into the entry, and the suggestion tapped once it shows.
        /// </summary>
        private void _Suggested(string entry, string text, string suggestion)
        {
            _app.Type(entry, text);
            _app.WaitFor(suggestion);
            _app.Tap(suggestion);
        }

        /// <summary>
        /// "Ieškoti": the list with the filter's chip shows the member, not the others.
        /// </summary>
        private void _Search(string chip, string shown, params string[] hidden)
        {
            _app.Tap("button \"Ieškoti\"");
            // Waiting for the chip with its exact text both waits for the reload and checks the
            // summary of the chosen criteria.
            var screen = _app.WaitFor($"MembersFilterView \"{chip}\"");
            Assert.Contains(shown, screen);
            foreach (var other in hidden)
                Assert.DoesNotContain(other, screen);
        }

        private void _OpenProfile(string url, string shown)
        {
            // Opens a profile by its web link as a phone command, waits for the place row, then
            // scrolls once so lower rows are printed.
            _app.Run(() => _app.Phone.Execute("link " + url, Console.Out));
            _app.WaitFor("label \"Vietovė\"");
            _Scroll();
            _app.WaitFor(shown);
        }

        /// <summary>
        /// Scroll and then Settle, so the next read of the screen sees the list after its loads.
        /// </summary>
        private void _Scroll() => _app.Run(() =>
        {
            _app.Phone.Scroll();
            _app.Phone.Settle();
        });

        private void _Back() => _app.Run(() =>
        {
            _app.Phone.Execute("back", Console.Out);
            _app.Phone.Settle();
        });

        /// <summary>
        /// The member filter off again and the lists it filtered dropped, as the next tests expect.
        /// </summary>
        private void _ResetFilter() => _app.Run(() =>
        {
            // Clears three things: the saved Member filter in Router, the tag search in
            // PropertyStorage, and the cache of the six member lists. The drop is awaited so it
            // ends before the next test reads a list.
            Router.ResetFilter("Member");
            PropertyStorage.RemoveTagSearch();
            _app.Await(CacheDbModel.Instance.DropAsync(new List<RouterRequestCacheKey>
            {
                RouterRequestCacheKey.MemberAll, RouterRequestCacheKey.MemberOnline, RouterRequestCacheKey.MemberPopular,
                RouterRequestCacheKey.MemberNewest, RouterRequestCacheKey.MemberAround, RouterRequestCacheKey.MemberBirthday
            }));
        });
    }
}
