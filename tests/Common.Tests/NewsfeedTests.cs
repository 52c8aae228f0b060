/*
 * Runs the app end to end against the in-process server for the newsfeed and the photo
 * competitions. Each test signs in as a seeded member, drives the phone through text commands
 * (link, tap, type, back) and text matches on the screen dump, then checks both the screen and the
 * server's Store data. Helpers open deep links, push the native entry page directly, and tap a
 * star by reading its control number from the dump. The fixture is shared by the "App" collection,
 * so seeded data changed here persists into other tests; only entry 305 is deleted, and member
 * 100003's entries are kept.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using SkiaSharp;
using Xunit;

namespace Common.Tests
{
    /// <summary>
    /// The newsfeed's native parts and the photo competitions: Ieva
    /// (100003) and Jonas (100007) act on the seeded entries 301-305 and competitions 10-12; Ieva's
    /// three entries stay.
    /// </summary>
    [Collection("App")]
    public class NewsfeedTests
    {
        /// <summary>
        /// Shared fixture holding the running server, the phone driver and the signed-in state for
        /// every test of the "App" collection.
        /// </summary>
        private readonly AppFixture _app;

        public NewsfeedTests(AppFixture app)
        {
            _app = app;
        }

        /// <summary>
        /// Resolved from the server's service container on each access; assertions read its Data
        /// directly after the app's requests.
        /// </summary>
        private global::Server.Store Store => _app.Server.Services.GetRequiredService<global::Server.Store>();

        [Fact]
        public void TheFilter_ReloadsNaujausiAndTop_PostingStaysInTheFeed_MyProfilesSrautasOpensMano()
        {
            _app.SignedIn("ieva@example.com", "ieva1234");
            _Link("dr://newsfeed/index");
            _app.Tap("tab \"Top\"");
            _app.Tap("toolbar \"Filtras\"");
            _app.WaitFor("== FilterPage");
            // Women only (the second switch, men, off), from 30.
            _app.Run(() => _app.Phone.Execute("tap 3", Console.Out));
            _app.Run(() => _app.Phone.Execute("type 6 30", Console.Out));
            _app.Tap("button \"Ieškoti\"");
            _app.WaitFor("webview " + _app.ServerUrl + "/newsfeed/top?");
            // The filter travels as the webview URL's query; amzius2=70 was not typed, so it comes
            // from the filter's default upper bound.
            Assert.Contains("amzius=30&amzius2=70&fromfilter=true&lytis=1 title \"newsfeed/top\"", _app.Show());
            _app.Tap("tab \"Naujausi\"");
            // Switching tabs keeps the same query, so the filter holds for both feeds and not only
            // the tab it was opened from.
            Assert.Contains("amzius=30&amzius2=70&fromfilter=true&lytis=1 title \"newsfeed/index\"", _app.WaitFor("title \"newsfeed/index\""));
            // Posting stays in the web feed.
            _app.Go(_app.ServerUrl + "/newsfeed/create");
            _app.WaitFor("title \"newsfeed/create\"");

            // The phone's back leaves the create page before the menu tab is reached.
            _app.Run(() => _app.Phone.Execute("back", Console.Out));
            _app.Tap("tab \"Meniu\"");
            _app.Tap("label \"Ieva\"");
            _app.Tap("Grid \"Srautas\"");
            // The feed opened from one's own profile goes to the per-member URL with the "Mano"
            // tab current.
            Assert.Contains("tab \"Mano\" (current)", _app.WaitFor("title \"newsfeed/feed/100003\""));
        }

        [Fact]
        public void AnEntrysComments_ALinkRefused_WrittenThenDeleted_AnothersReported()
        {
            _app.SignedIn("ieva@example.com", "ieva1234");
            _Link("dr://newsfeed/index");
            _app.WaitFor("webview");
            // A site link opened inside the webview is routed to the native thread of entry 304,
            // whose seeded comment "Kur tai?" shows.
            _app.Go("https://www.valdetec.lt/srautas/irasas/304");
            _app.WaitFor("ThreadListTextBoxView \"Kur tai?\"");

            // A link is on the blacklist: nothing is sent.
            _app.Type("editor", "Žiūrėk www.example.com");
            // Tapping the editor sends; the refusal is an alert that must be answered before the
            // next try.
            _app.Tap("editor");
            Assert.Contains("\"juodąjį sąrašą\"", _app.Show());
            _app.Answer("Gerai");
            // So is an e-mail address, in capitals too.
            _app.Type("editor", "Rašyk IEVA@EXAMPLE.COM");
            _app.Tap("editor");
            Assert.Contains("\"juodąjį sąrašą\"", _app.Show());
            _app.Answer("Gerai");

            _app.Type("editor", "Prie Platelių ežero?");
            _app.Tap("editor");
            _app.WaitFor("ThreadListTextBoxView \"Prie Platelių ežero?\"");
            // The comment is kept in two places: on the entry and in the global Comments list,
            // keyed by sender, entry author (100007) and entry id.
            Assert.Contains(Store.Data.NewsfeedEntries.Single(x => x.Id == 304).Comments, x => x.From == 100003 && x.Text == "Prie Platelių ežero?");
            // Jonas has it in his comment stats till it is deleted.
            Assert.Contains(Store.Data.Comments, x => x.From == 100003 && x.To == 100007 && x.SubId == 304 && x.Text == "Prie Platelių ežero?");
            // Long-press delete must remove it from both places, which the three checks below
            // confirm.
            _app.Hold("ThreadListTextBoxView \"Prie Platelių ežero?\"");
            _app.Answer("Trinti");
            _app.Answer("Taip");
            Assert.DoesNotContain("Prie Platelių ežero?", _app.WaitFor("ThreadListTextBoxView \"Kur tai?\""));
            Assert.DoesNotContain(Store.Data.NewsfeedEntries.Single(x => x.Id == 304).Comments, x => x.Text == "Prie Platelių ežero?");
            Assert.DoesNotContain(Store.Data.Comments, x => x.From == 100003 && x.Text == "Prie Platelių ežero?");

            // The seeded comment is another member's (100005), so the menu offers a report,
            // recorded with reporter, author and text.
            _app.Hold("ThreadListTextBoxView \"Kur tai?\"");
            _app.Answer("Pranešti");
            Assert.Contains("Apie netinkamą komentarą buvo pranešta.", _app.Show());
            Assert.Contains(Store.Data.Reports, x => x.From == 100003 && x.To == 100005 && x.Text == "Kur tai?");
            _app.Answer("Uždaryti");
        }

        [Fact]
        public void AnEntryPage_LikedOnce_OwnDeletedAfterTheConfirmation()
        {
            _app.SignedIn("jonas@example.com", "jonas1234");
            // Entry 301 starts with one like; the liker here is not its author.
            _OpenEntry(301);
            _app.Tap("button \"Patiko (1)\"");
            _app.WaitFor("button \"Patiko (2)\"");
            // The like is stored as a vote from the liker to the entry's author, with the entry id
            // as SubId.
            Assert.Contains(Store.Data.Votes, x => x.From == 100007 && x.To == 100003 && x.SubType == 2 && x.SubId == 301);
            // A second like (another phone of his) is not counted.
            _app.GetWithCookies("/newsfeed/like?id=301", Models.Auth.Id, Models.Auth.Ident);
            _app.Run(() => _app.Phone.Execute("back", Console.Out));
            _OpenEntry(301);
            _app.WaitFor("button \"Patiko (2)\"");
            _app.Run(() => _app.Phone.Execute("back", Console.Out));

            // Entry 305 is member 100007's own, so the page offers deletion; Settle gives the
            // request time to finish before the store is read.
            _OpenEntry(305);
            _app.Tap("button \"Ištrinti\"");
            _app.Answer("Taip");
            _app.Run(() => _app.Phone.Settle(500));
            Assert.DoesNotContain(Store.Data.NewsfeedEntries, x => x.Id == 305);
            // The profile's entry count drops to 1 after the deletion.
            Assert.Contains("\"TotalNewsfeed\":1,", _app.GetWithCookies("/members/profile?id=100007", Models.Auth.Id, Models.Auth.Ident));
        }

        [Fact]
        public void AStickerOnAnEntry_ItsAuthorsCommentStatsOpenTheEntrysWebPage()
        {
            var ieva = _app.IdentOf("ieva@example.com", "ieva1234");
            // Posted with member 100003's cookies and no phone; the stored message is the pack and
            // name in brackets.
            Assert.Contains("\"Message\":\"[3-12]\",\"Date\"", _app.GetWithCookies("/newsfeed/emotion?id=304&pack=3&name=12", "100003", ieva));
            _app.SignedIn("jonas@example.com", "jonas1234");
            _app.Tap("tab \"Peržiūros\"");
            _app.Tap("tab \"Komentarai\"");
            // The comment-stats row of the sticker opens the entry's web item page, not the native
            // one.
            _app.Tap("StackLayout \"Ieva, 25");
            _app.WaitFor("title \"newsfeed/item\"");
            Assert.Contains("== ItemWebPage", _app.Show());
        }

        [Fact]
        public void AnotherMembersEntryOrComment_IsNotDeleted_NorOnesOwnPhotoVotedFor()
        {
            var jonas = _app.IdentOf("jonas@example.com", "jonas1234");
            // Both deletions are sent by member 100007 for entry 302, which is not his; Single
            // also fails if the entry itself was removed.
            _app.GetWithCookies("/newsfeed/delete?id=302", "100007", jonas);
            _app.GetWithCookies("/newsfeed/deletecomment?id=1&entryId=302", "100007", jonas);
            Assert.Single(Store.Data.NewsfeedEntries.Single(x => x.Id == 302).Comments);

            // A grade from member 100007 on photo 1201 leaves its Votes empty.
            _app.GetWithCookies("/photocompetition/vote?id=12&img=1201&grade=5", "100007", jonas);
            Assert.Empty(Store.Data.PhotoCompetitions.Single(x => x.Id == 12).Photos.Single(x => x.Id == 1201).Votes);
        }

        [Fact]
        public void Competitions_TheTabsAndTheWebLinks()
        {
            _app.SignedIn("ieva@example.com", "ieva1234");
            // Each tab lists a different seeded competition; the ended one opens its photos page.
            _Link("dr://photocompetition/index");
            _app.WaitFor("label \"Rudens spalvos\"");
            _app.Tap("tab \"Nauji\"");
            _app.WaitFor("label \"Žiemos pasaka\"");
            _app.Tap("tab \"Pasibaigę\"");
            _app.WaitFor("label \"Vasaros akimirkos\"");
            _app.TapItem("Vasaros akimirkos");
            Assert.Contains("galerija/i/e/1/ie100003a", _app.WaitFor("== OldPhotosPage"));
            _app.Run(() => _app.Phone.Execute("back", Console.Out));

            _Link("dr://newsfeed/index");
            _app.WaitFor("webview");
            // The site's link to ended competition 10 is routed to the native OldPage.
            _app.Go("https://www.valdetec.lt/fotokonkursai/pasibaige/10");
            Assert.Contains("label \"Vasaros akimirkos\"", _app.WaitFor("== OldPage"));
        }

        [Fact]
        public void Balsuok_StarsGradeEachPhotoOnce_TillAllAreVoted()
        {
            _app.SignedIn("jonas@example.com", "jonas1234");
            _Link("dr://photocompetition/index");
            _app.WaitFor("button \"Balsuok\"");
            _app.Tap("button \"Balsuok\"");
            _app.WaitFor("== GoingPhotosPage");
            _app.Tap("button \"Balsuok\"");
            _app.WaitFor("label \"Ieva, 25\"");
            // Taps the fourth empty star, a grade of 4; each grade moves on to the next photo of
            // competition 11.
            _Star(4);
            // The next photo: Lukas's, 4 from Tomas.
            _app.WaitFor("label \"Įvertinimas: 4, balsavo: 1\"");
            _Star(2);
            _app.WaitFor("label \"Mantas, 41\"");
            _Star(5);
            _app.WaitFor("Jūs prabalsavote už visas šio konkurso nuotraukas.");
            _app.Answer("Gerai");
            var photos = Store.Data.PhotoCompetitions.Single(x => x.Id == 11).Photos;
            // Votes is keyed by voter id; the grades read back in the photos' order, the order
            // they were shown.
            Assert.Equal(new[] { 4, 2, 5 }, photos.Select(x => x.Votes[100007]));
            // A grade also adds a vote record from voter to the photo's author, with the photo id
            // as SubId.
            Assert.Contains(Store.Data.Votes, x => x.From == 100007 && x.To == 100003 && x.SubType == 8 && x.SubId == 1101);

            // Again: the first photo, voted.
            _app.WaitFor("button \"Balsuok\"");
            _app.Tap("button \"Balsuok\"");
            _app.WaitFor("== GoingPhotosPage");
            _app.Tap("button \"Balsuok\"");
            _app.WaitFor("label \"Įvertinimas: 4, balsavo: 1\"");
            // The first photo shows its earlier grade, and tapping a star is refused.
            _app.Tap("image ico_star_white.png");
            Assert.Contains("Jūs jau balsavote", _app.Show());
            _app.Answer("Gerai");
        }

        [Fact]
        public void Dalyvauk_ThePickedPhotoEntersTheNewCompetition()
        {
            // A blank 400x300 PNG with a unique temp name serves as the picked photo.
            var photo = Path.Combine(Path.GetTempPath(), "k3-" + Guid.NewGuid().ToString("N") + ".png");
            using (var bitmap = new SKBitmap(400, 300))
            using (var data = bitmap.Encode(SKEncodedImageFormat.Png, 100))
                File.WriteAllBytes(photo, data.ToArray());
            // The media plugin returns this file; finally clears the variable and deletes the file
            // so later tests don't pick it.
            Environment.SetEnvironmentVariable(Plugin.Media.CrossMedia.PhotoVariable, photo);
            try
            {
                _app.SignedIn("ieva@example.com", "ieva1234");
                _Link("dr://photocompetition/new");
                _app.Tap("tab \"Nauji\"");
                _app.WaitFor("button \"Dalyvauk\"");
                _app.Tap("button \"Dalyvauk\"");
                _app.Answer("Pasirinkti nuotrauką");
                _app.Tap("button \"Siųsti\"");
                _app.WaitFor("Jūsų nuotrauka dalyvauja konkurse.");
                _app.Answer("Gerai");
                _app.WaitFor("button \"Dalyvauji\"");
                // The photo joins competition 12 under member 100003.
                Assert.Contains(Store.Data.PhotoCompetitions.Single(x => x.Id == 12).Photos, x => x.From == 100003);
                // Once a member.
                Assert.Contains("Jūs jau dalyvaujate", _app.GetWithCookies("/photocompetition/participate?id=12&file=x", Models.Auth.Id, Models.Auth.Ident));
            }
            finally
            {
                Environment.SetEnvironmentVariable(Plugin.Media.CrossMedia.PhotoVariable, null);
                File.Delete(photo);
            }
        }

        /// <summary>
        /// Taps the n-th star of the photo page.
        /// </summary>
        private void _Star(int n)
        {
            // Keeps the dump lines of empty stars in order and takes the control number from each
            // line's first three characters; n counts only empty stars, and an n past their count
            // throws.
            var line = _app.Show().Split('\n').Where(x => x.Contains("image ico_star_empty_white.png")).ElementAt(n - 1);
            _app.Run(() => _app.Phone.Execute("tap " + line.Substring(0, 3).Trim(), Console.Out));
        }

        /// <summary>
        /// Opens a deep link as the phone's system would.
        /// </summary>
        private void _Link(string url) => _app.Run(() => _app.Phone.Execute("link " + url, Console.Out));

        /// <summary>
        /// The native entry page, as the voting stats would open it (nothing in the app reaches it).
        /// </summary>
        private void _OpenEntry(long id)
        {
            // The page type is found by name through reflection and built with the entry id, a
            // source label and null.
            var type = typeof(App).Assembly.GetType("Common.Pages.Newsfeed.ItemPage");
            // Pushed onto the main page's navigation, so a test must sign in first so that
            // App.Instance has a main page.
            _app.Run(() => App.Instance.MainPage.Navigation.PushAsync((Xamarin.Forms.Page)Activator.CreateInstance(type, id, "Balsavimai", null)));
            // The prefix match on "Patiko" waits for the like button whatever its count.
            _app.WaitFor("button \"Patiko");
        }
    }
}
