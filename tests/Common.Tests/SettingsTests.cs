/*
 * Tests the settings screens (the list opened through its link, each row's choice page, the e-mail
 * and password forms, profile deletion), the VIP message filter and dark mode. Saulė's changes are
 * undone in _AsSaule's finally block, and Eglė's filter and the theme in their tests' own finally
 * blocks. _Open, _Save and _Alert hold the order the screens need: open the list, tap the row's
 * "Keisti", fill in, save, then answer the alert before anything else. Some tests check the
 * outcome through the server's store or its HTTP answers rather than the screen.
 */
using System;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Common.Tests
{
    /// <summary>
    /// The settings (N1–N10): the list, the e-mail and password changes, the choice pages and the
    /// profile's deletion. Saulė (100012) changes her e-mail, password and profile, and each test
    /// gives them back; Eglė (100008) keeps the choices, which no other test reads.
    /// </summary>
    [Collection("App")]
    public class SettingsTests
    {
        private readonly AppFixture _app;

        /// <summary>
        /// The one fixture shared by the "App" collection, so the server's store is the same one
        /// the other test classes use.
        /// </summary>
        public SettingsTests(AppFixture app)
        {
            _app = app;
        }

        /// <summary>
        /// Looked up in the store on each use, so the finally blocks change the very member object
        /// the server reads.
        /// </summary>
        private global::Server.Member Saule => SauleOf(_app);

        /// <summary>
        /// Saulė (100012) in the server's state: the member the settings and payment tests change.
        /// </summary>
        internal static global::Server.Member SauleOf(AppFixture app) => app.Server.Services.GetRequiredService<global::Server.Store>().Find(100012);

        [Fact]
        public void TheListHasTheServersGroupsAndKita_AChoiceIsSavedAndLoadedAgain()
        {
            _app.SignedIn("egle@example.com", "egle1234");
            // _Open returns the list as it was before the tap, so the group labels asserted next
            // are the list's.
            var screen = _Open("Pranešimai el. paštu");
            Assert.Contains("label \"Informavimo apie įvykius nustatymai\"", screen);
            Assert.Contains("label \"Paslėpti, panaikinti anketą\"", screen);
            // "Iš karto" is the value Eglė has before the change.
            _app.WaitFor("picker \"\" = \"Iš karto\"");

            _app.Type("picker", "Kartą per dieną");
            _app.Tap("button \"Išsaugoti\"");
            _Alert("Nustatymai išsaugoti.");
            _app.Run(() => _app.Phone.Execute("back", Console.Out));
            // Opening the page again reloads the value from the server, which shows the choice was
            // saved and not just kept on screen.
            _Open("Pranešimai el. paštu");
            _app.WaitFor("picker \"\" = \"Kartą per dieną\"");
        }

        [Theory]
        [InlineData("Gautų dovanų rodymas", "Nerodyti")]
        [InlineData("Paieškos sistemos", "Neįtraukti")]
        [InlineData("Anketos rodymas", "Tik prisijungusiems nariams")]
        public void EachChoicePageSavesItsChoice(string row, string choice)
        {
            _app.SignedIn("egle@example.com", "egle1234");
            _Open(row);
            _app.Type("picker", choice);
            _app.Tap("button \"Išsaugoti\"");
            _Alert("Nustatymai išsaugoti.");
            _app.WaitFor($"picker \"\" = \"{choice}\"");
        }

        [Fact]
        public void GiftsNotShown_AnotherMembersViewOfTheProfileHasNone()
        {
            var store = _app.Server.Services.GetRequiredService<global::Server.Store>();
            // The server's data is changed under its Gate lock, so no request is read while the
            // gift is being added.
            lock (store.Gate)
                store.Data.Gifts.Add(new global::Server.Activity { From = 100007, To = 100012, SubId = 12, Date = DateTime.Now });
            _app.SignedIn("saule@example.com", "saule1234");
            _Open("Gautų dovanų rodymas");
            _app.Type("picker", "Nerodyti");
            _app.Tap("button \"Išsaugoti\"");
            _Alert("Nustatymai išsaugoti.");
            // Fetched as Rasa (cookie 100001), so this is another member's view of Saulė's
            // profile.
            Assert.DoesNotContain("Tulpės", _app.GetWithCookies("/members/profile?id=100012", "100001", _app.IdentOf("rasa@example.com", "rasa1234")));
        }

        [Fact]
        public void AStatsKindTurnedOff_TheBadgesDontCountIt()
        {
            var store = _app.Server.Services.GetRequiredService<global::Server.Store>();
            lock (store.Gate)
                store.Data.Votes.Add(new global::Server.Activity { From = 100007, To = 100012, SubType = 7, New = true, Date = DateTime.Now });
            _app.SignedIn("saule@example.com", "saule1234");
            _Open("Veiksmai anketoje");
            // "Nario anketa", the first switch, off.
            _app.Tap("switch on");
            _app.Tap("button \"Išsaugoti\"");
            _Alert("Nustatymai išsaugoti.");
            // The badges answer for Saulė must carry Type 18 with NotificationType 0 once the
            // first switch is off.
            Assert.Contains("\"Type\":18,\"NotificationType\":0", _app.GetWithCookies("/installation/badges", "100012", _app.IdentOf("saule@example.com", "saule1234")));
            // Turns Saulė's switches back on for later tests.
            Saule.StatsOff.Clear();
        }

        [Fact]
        public void StatsSwitchesAreSaved_TheLastVotingKindCannotBeTurnedOff()
        {
            _app.SignedIn("egle@example.com", "egle1234");
            _Open("Veiksmai anketoje");
            _app.WaitFor("switch on");
            _app.Tap("switch on");
            _app.Tap("button \"Išsaugoti\"");
            _Alert("Nustatymai išsaugoti.");
            // Reloaded: "Nario anketa" off, the others on.
            Assert.Contains("switch off", _app.WaitFor("switch off").Split('\n').First(x => x.Contains("switch")));

            // The model is called directly with six flags; the server refuses this set with a
            // message containing "Bent vienas".
            var refused = _app.Run(() => _app.Await(Models.Service.UserSettingsModel.StatsNotifications(false, false, false, false, true, true)));
            Assert.Contains("Bent vienas", refused.Data);
            // Saves another set of flags, which the server accepts.
            _app.Run(() => _app.Await(Models.Service.UserSettingsModel.StatsNotifications(true, false, true, true, true, true)));
        }

        [Fact]
        public void TheCometPageListsTheLiveChannelsKinds()
        {
            _app.SignedIn("egle@example.com", "egle1234");
            _Open("Įvykiai debesėlyje");
            _app.WaitFor("switch on");
            Assert.Contains("Dovanos", _app.Show());
        }

        [Fact]
        public void ANewEmailSignsInNextTime_AMismatchIsRefused() => _AsSaule(() =>
        {
            _Open("El. pašto adresas");
            _Save("El. pašto adresai nesutampa!", ("El. paštas", "saule2@example.com"), ("Pakartoti el. paštą", "saule3@example.com"));
            // A refused change leaves the stored e-mail as it was.
            Assert.Equal("saule@example.com", Saule.Email);
            _Save("El. pašto adresas pakeistas.", ("El. paštas", "saule2@example.com"), ("Pakartoti el. paštą", "saule2@example.com"));
            // Signing in with the new address proves the server stored it.
            _app.SignedIn("saule2@example.com", "saule1234");
        });

        [Fact]
        public void ANewPasswordSignsInNextTime_TheOldOneIsChecked() => _AsSaule(() =>
        {
            _Open("Slaptažodis");
            // A wrong old password is refused before the new one is looked at.
            _Save("Neteisingas senas slaptažodis.", ("Senas slaptažodis", "saule0000"), ("Naujas slaptažodis", "saule5678"), ("Pakartoti slaptažodį", "saule5678"));
            _Save("Slaptažodis pakeistas.", ("Senas slaptažodis", "saule1234"), ("Naujas slaptažodis", "saule5678"), ("Pakartoti slaptažodį", "saule5678"));
            // The session goes on with the ident the change gave.
            _app.Run(() => _app.Phone.Execute("link dr://usersettings/index", Console.Out));
            _app.WaitFor("label \"Kita\"");
            // The old password no longer signs in; the new one below does.
            _Refused();
            _app.SignedIn("saule@example.com", "saule5678");
        });

        [Fact]
        public void ADeletedProfileSignsOutAndCannotSignInAgain() => _AsSaule(() =>
        {
            _Open("Paslėpti, panaikinti anketą");
            _app.WaitFor("usersettings/hideprofile");
            // A wrong password must leave the profile in place and show the error.
            _app.Go("/usersettings/hideprofile/delete?password=saule");
            _app.WaitFor("Neteisingas slaptažodis");
            _app.Go("/usersettings/hideprofile/delete?password=saule1234");
            // The right password deletes the profile and signs out to the welcome page.
            _app.WaitFor("== WelcomePage");
            _Refused();
        });

        [Fact]
        public void TheVipFilterSaved_KeepsOutTheWritersItDoesNotLet()
        {
            // Taken before the try, so the finally block can reset the filter even if a step
            // fails.
            var egle = _app.Server.Services.GetRequiredService<global::Server.Store>().Find(100008);
            try
            {
                _app.SignedIn("egle@example.com", "egle1234");
                _app.Run(() => _app.Phone.Execute("link dr://account/vipsettings", Console.Out));
                _app.WaitFor("label \"Gaunamų žinučių filtras\"");
                // The switch sits on the line before its label, so the offset is -1.
                _Tap("Gaunamų žinučių filtras", -1);
                _app.WaitFor("label \"Moterys\"");
                // Men only, from 30: Rasa (a woman, 29) may not write, Tomas (34) may.
                _Tap("Moterys", -1);
                // The "from" age picker, which shows 18 at first, is set to 30.
                _app.Type("picker \"\" = \"18\"", "30");
                _app.Tap("button \"Išsaugoti\"");
                _Alert("Filtras išsaugotas.");

                var rasa = _app.GetWithCookies("/messages/prewritecheckup?id=100008", "100001", _app.IdentOf("rasa@example.com", "rasa1234"));
                var tomas = _app.GetWithCookies("/messages/prewritecheckup?id=100008", "100002", _app.IdentOf("tomas@example.com", "tomas1234"));
                // Rasa's check for Eglė answers Result 5 and Tomas's answers Result 0; the filter
                // decides between them.
                Assert.Contains("\"Result\":5", rasa);
                Assert.Contains("\"Result\":0", tomas);
            }
            finally
            {
                egle.VipFilter = false;
                (egle.FilterSex, egle.FilterAgeFrom) = (0, 18);
            }
        }

        [Fact]
        public void DarkMode_ThePageAndTheMenusSwitchChangeTheTheme_OnTheMenuTab()
        {
            try
            {
                _app.SignedIn("egle@example.com", "egle1234");
                _app.Run(() => _app.Phone.Execute("link dr://darkmode", Console.Out));
                _app.Tap("button \"Įjungti\"");
                _app.WaitFor("tab \"Meniu\" (current)");
                // The page's "Įjungti" button turns dark mode on and lands on the menu tab.
                Assert.True(_app.Run(() => Models.PropertyStorage.IsDarkModeEnabled));

                _app.WaitFor("label \"Įjungti tamsų režimą\"");
                // The menu's switch, the line before its label, turns it off again.
                _Tap("Įjungti tamsų režimą", -1);
                _app.WaitFor("tab \"Meniu\" (current)");
                Assert.False(_app.Run(() => Models.PropertyStorage.IsDarkModeEnabled));
            }
            finally
            {
                // Clears the theme even when an assertion failed.
                _app.Run(() => Models.DarkModeModel.Set(false));
            }
        }

        /// <summary>
        /// Taps the line so many lines from the label's (a switch's is the line before it).
        /// </summary>
        private void _Tap(string label, int offset) => TapBeside(_app, label, offset);

        /// <summary>
        /// Used by other test classes too, through the fixture they pass in.
        /// </summary>
        internal static void TapBeside(AppFixture app, string label, int offset)
        {
            var line = app.Show().Split('\n').First(x => x.Contains($"label \"{label}\""));
            // The first three characters of the screen line are the element's number; with offset
            // -1 on a line starting "42", element 41 is tapped.
            app.Run(() => app.Phone.Execute("tap " + (int.Parse(line.Substring(0, 3).Trim()) + offset), Console.Out));
            // Settle lets the tap's navigation or save finish before the caller looks at the
            // screen.
            app.Run(() => app.Phone.Settle());
        }

        /// <summary>
        /// Saulė signed in does the job; her e-mail, password and profile are given back.
        /// </summary>
        private void _AsSaule(Action job)
        {
            try
            {
                _app.SignedIn("saule@example.com", "saule1234");
                job();
            }
            finally
            {
                // Put back in finally, even when a step failed: the e-mail and password tests
                // change the first two, and deletion changes State, which 1 restores.
                Saule.Email = "saule@example.com";
                Saule.Password = "saule1234";
                Saule.State = 1;
            }
        }

        /// <summary>
        /// The form's entries typed (by placeholder), then "Išsaugoti"; its alert answered.
        /// </summary>
        private void _Save(string alert, params (string Entry, string Value)[] fields)
        {
            // Each entry is found by its placeholder text.
            foreach (var (entry, value) in fields)
                _app.Type($"entry \"{entry}\"", value);
            _app.Tap("button \"Išsaugoti\"");
            _Alert(alert);
        }

        /// <summary>
        /// Saulė's old e-mail and password no longer sign in.
        /// </summary>
        private void _Refused()
        {
            // Login, not SignedIn, because a refusal alert is expected rather than a signed-in
            // screen.
            _app.Login("saule@example.com", "saule1234");
            _Alert("Neteisingi prisijungimo duomenys!");
        }

        private void _Alert(string text)
        {
            var screen = _app.WaitFor("ALERT");
            // The screen is passed as the failure message, so a wrong alert shows what was there.
            Assert.True(screen.Contains(text), screen);
            // The alert must be answered before the next step can reach the page under it.
            _app.Answer("Gerai");
        }

        /// <summary>
        /// The settings list, then the row's "Keisti"; the screen then.
        /// </summary>
        private string _Open(string row)
        {
            // Opens the list through its app link, so it works from any page.
            _app.Run(() => _app.Phone.Execute("link dr://usersettings/index", Console.Out));
            var screen = _app.WaitFor($"label \"{row}\"");
            // The row's "Keisti" button sits on the line after its label.
            _Tap(row, 1);
            return screen;
        }
    }
}
