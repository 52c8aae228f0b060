/*
 * Drives the app's message screens through the fixture shared by the App collection. A second
 * member's actions go straight to the server with that member's cookies through GetWithCookies,
 * while the signed-in member works the phone by taps, deep links and WaitFor on the printed
 * screen. Each test checks either the screen text or the JSON that the server returns. The finally
 * blocks pass the sessions and ids involved to Forget and reset the message filter, so they run
 * even when an assertion fails. The helpers find a screen line by its text and tap it by the
 * number printed at the start of that line.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using Common.Models;
using SkiaSharp;
using Xunit;

namespace Common.Tests
{
    /// <summary>
    /// Messages (filters, multi-select, emotions): the other member's calls are
    /// made outside the app, as a second phone would make them.
    /// </summary>
    [Collection("App")]
    public class ChatsTests
    {
        /// <summary>
        /// There is one fixture for all classes in the App collection, so the phone and server
        /// state seen here is shared with those tests.
        /// </summary>
        private readonly AppFixture _app;

        public ChatsTests(AppFixture app)
        {
            _app = app;
        }

        [Fact]
        public void Filter_MyLocation_HidesOthers_TheChipTurnsItOff()
        {
            // Lukas's session string, used as his cookie when he acts outside the app.
            var lukas = _app.IdentOf("lukas@example.com", "lukas1234");
            try
            {
                // Lukas (100006) writes to Eglė (100008) before she signs in, so the message is
                // already in her requests tab when it opens.
                _Send(lukas, "100006", "100008", "Labas, Egle");
                _MessagesTab("egle@example.com", "Užklausos", "label \"Labas, Egle\"");

                // Lukas lives in Vilnius, Eglė in Panevėžys.
                _app.Tap("toolbar \"Panevėžys\"");
                // WaitFor returns the screen once it shows the filter chip; the message must be
                // missing from that same screen.
                Assert.DoesNotContain("Labas, Egle", _app.WaitFor("MessagesFilterView \"Filtras: Visi Panevėžys Išjungti\""));
                _app.Tap("Frame \"Išjungti\"");
                _app.WaitFor("label \"Labas, Egle\"");
            }
            finally
            {
                // Eglė's session is looked up here as well, so Forget gets both members' sessions
                // and both ids.
                _app.Forget(lukas, "100006", "100008", _app.IdentOf("egle@example.com", "egle1234"));
            }
        }

        [Fact]
        public void Filter_OverAListWithItems_TheChipShows()
        {
            _MessagesTab("rasa@example.com", "Susirašinėjimai", "label \"Gal norėtum susitikti kavos?\"");
            try
            {
                // Tomas's question waits for Rasa's answer.
                _app.Tap("toolbar \"Neatsakytos\"");
                // The unanswered filter must keep Tomas's question, the opposite of the location
                // case above.
                Assert.Contains("label \"Gal norėtum susitikti kavos?\"", _app.WaitFor("MessagesFilterView \"Filtras: Neatsakytos Išjungti\""));
                _app.Tap("Frame \"Išjungti\"");
            }
            finally
            {
                // Runs even if an assertion fails, so the next test does not open a filtered list.
                _app.Run(() => Common.Models.Route.Router.ResetFilter("Message"));
            }
        }

        [Fact]
        public void ListCards_TheRequestsGridGetsNone()
        {
            // Jonas gets the ero-club and suggestion cards and has no requests.
            _MessagesTab("jonas@example.com", "Užklausos", "Užklausų nėra.");
        }

        [Fact]
        public void MultiSelect_HidesAThread_TheArchiveKeepsIt()
        {
            var ieva = _app.IdentOf("ieva@example.com", "ieva1234");
            var jonas = _app.IdentOf("jonas@example.com", "jonas1234");
            try
            {
                // Answered before Jonas signs in: his requests stay as they were.
                _Send(ieva, "100003", "100007", "Labas, Jonai");
                // Both messages are sent from outside before Jonas signs in, so the thread is
                // already in his conversations tab.
                _Send(jonas, "100007", "100003", "Sveika, Ieva");
                _MessagesTab("jonas@example.com", "Susirašinėjimai", "label \"Sveika, Ieva\"");

                // Holding Ieva's row selects it; the hide button then counts one selected thread.
                _app.Hold("Grid \"Ieva, 25");
                _app.Tap("button \"Slėpti (1)\"");
                // Lets the phone's loop run for 500 ms so the hide takes effect before the screen
                // is read.
                _app.Run(() => _app.Phone.Loop.RunFor(500));
                Assert.DoesNotContain("Sveika, Ieva", _app.Show());
                _app.Tap("toolbar \"Archyvas\"");
                _app.WaitFor("label \"Sveika, Ieva\"");
                Assert.DoesNotContain("Sveika, patiko tavo anketa.", _app.Show());
            }
            finally
            {
                // The filter chip is not drawn again after a hide (left as the app has it): the
                // filter is reset as the chip's "Išjungti" would.
                _app.Run(() => Common.Models.Route.Router.ResetFilter("Message"));
                // Forget gets Ieva's id and session first, then Jonas's id and session, matching
                // the two sends above.
                _app.Forget(ieva, "100003", "100007", jonas);
            }
        }

        [Fact]
        public void Emotions_SmileyStickerAndGif_AreSentAndShown()
        {
            var lukas = _app.IdentOf("lukas@example.com", "lukas1234");
            try
            {
                // Kept in a helper so the whole flow is covered by the finally block below.
                _SendEmotions();
            }
            finally
            {
                _app.Forget(lukas, "100006", "100008", _app.IdentOf("egle@example.com", "egle1234"));
            }
        }

        /// <summary>
        /// Eglė sends Lukas a smiley, a sticker and a GIF; Lukas's thread has them.
        /// </summary>
        private void _SendEmotions()
        {
            _SignedIn("egle@example.com", "egle1234");
            // The deep link opens Eglė's thread with member 100006, Lukas.
            _app.Run(() => _app.Phone.Execute("link dr://messages/profile?id=100006", System.Console.Out));
            _app.WaitFor("Siųsk žinutę ir pradėk pokalbį!");

            _OpenEmotions("label \"🙂\"");
            _app.Tap("label \"🙂\"");
            _app.Tap("editor \"Rašyti žinutę\"");
            // As with the typed text in the photo test, tapping the editor sends the chosen
            // smiley; the sent mark confirms that it went out.
            _app.WaitFor("ListItemView \"🙂 Nusiųsta\"");

            // Stickers: the categories (Katinai, Širdelės), then Katinai's two.
            _OpenEmotions("label \"Lipniukai\"");
            _app.Tap("label \"Lipniukai\"");
            _app.WaitFor("* item");
            // The first "* item" tap opens the first category, and after a 500 ms pause the next
            // "* item" tap sends the first sticker in it.
            _app.Tap("* item");
            _app.Run(() => _app.Phone.Loop.RunFor(500));
            _app.Tap("* item");
            _app.WaitFor("ThreadListAttachmentTypeStickerView");

            _OpenEmotions("label \"GIF\"");
            _app.Tap("label \"GIF\"");
            // The query is typed into the search field, and tapping the field runs the search; the
            // pause lets the results load.
            _app.Type("search \"Ieškoti\"", "katinas");
            _app.Tap("search \"Ieškoti\"");
            _app.Run(() => _app.Phone.Loop.RunFor(500));
            _app.Tap("* item");
            _app.WaitFor("ThreadListAttachmentTypeGiphyView");

            var lukas = _app.IdentOf("lukas@example.com", "lukas1234");
            // Reads the thread from Lukas's side: Eglė's id (100008) in the path, with Lukas's id
            // and session as cookies.
            var thread = _app.GetWithCookies("/messages/profile?id=100008", "100006", lukas);
            // Each entry becomes its attachment type and message joined by a space.
            var items = JsonDocument.Parse(thread).RootElement.GetProperty("Data").GetProperty("List").EnumerateArray()
                .Select(x => x.GetProperty("AttachmentType").GetInt32() + " " + x.GetProperty("Message").GetString()).ToList();
            // The list is in reverse order of sending: the GIF (type 20) comes first, then the
            // sticker (7), then the smiley (0).
            Assert.Equal(new[] { "20 l0MYt5jPR6QX5pnqM", "7 [10-1]", "0 🙂" }, items);
        }

        [Fact]
        public void Photos_WaitForAnAnswer_ThenTwoAreConfirmedAndSent()
        {
            // A fresh name for each run, so the file never clashes with a leftover one.
            var photo = Path.Combine(Path.GetTempPath(), "g8-" + Guid.NewGuid().ToString("N") + ".png");
            // A blank 1600×1200 bitmap is encoded as PNG at quality 100.
            using (var bitmap = new SKBitmap(1600, 1200))
            using (var data = bitmap.Encode(SKEncodedImageFormat.Png, 100))
                File.WriteAllBytes(photo, data.ToArray());
            // The same path is given twice, joined by the platform's path separator, so the
            // gallery yields two photos; that is why the confirmation asks about 2.
            Environment.SetEnvironmentVariable(NativeMedia.MediaGallery.PhotoVariable, photo + Path.PathSeparator + photo);
            var tomas = _app.IdentOf("tomas@example.com", "tomas1234");
            try
            {
                // Jonas has written, Tomas not yet: photos wait for the answer.
                _SignedIn("jonas@example.com", "jonas1234");
                _app.Run(() => _app.Phone.Execute("link dr://messages/profile?id=100002", System.Console.Out));
                _app.WaitFor("Siųsk žinutę ir pradėk pokalbį!");
                _app.Type("editor \"Rašyti žinutę\"", "Labas, Tomai");
                _app.Tap("editor \"Rašyti žinutę\"");
                _app.WaitFor("ListItemView \"Labas, Tomai Nusiųsta\"");
                // While only Jonas has written, the photo action shows this notice instead of
                // sending.
                _TapAction("image ico_photo.png");
                _app.WaitFor("Nuotrauką išsiųsti galėsi, kai narys tau atsakys.");
                _Back();

                // Tomas (100002) answers Jonas (100007) from outside; the thread is left and
                // opened again so the answer is loaded.
                _Send(tomas, "100002", "100007", "Sveikas, Jonai");
                _Back();
                _app.Run(() => _app.Phone.Execute("link dr://messages/profile?id=100002", System.Console.Out));
                _app.WaitFor("ThreadListTextBoxView \"Sveikas, Jonai\"");
                _TapAction("image ico_photo.png");
                _app.WaitFor("Ar tikrai nori siųsti 2 nuotraukas?");
                _app.Answer("Taip");
                // Gives the two photo uploads 1500 ms before the server is queried.
                _app.Run(() => _app.Phone.Loop.RunFor(1500));

                var thread = JsonDocument.Parse(_app.GetWithCookies("/messages/profile?id=100007", "100002", tomas)).RootElement.GetProperty("Data").GetProperty("List");
                // Attachment type 2 marks the photo entries in the thread.
                var photos = thread.EnumerateArray().Where(x => x.GetProperty("AttachmentType").GetInt32() == 2).ToList();
                Assert.Equal(2, photos.Count);
                // Resized by ImageUtils before it was sent.
                Assert.Contains("\"Width\":", photos[0].GetProperty("Attachment").GetString());
                // The source width of 1600 must not appear in the attachment, which shows the
                // photo was resized before it was sent.
                Assert.DoesNotContain("1600", photos[0].GetProperty("Attachment").GetString());
                _Back();
            }
            finally
            {
                // Clearing the variable and deleting the file in finally keeps later tests from
                // picking up these photos.
                Environment.SetEnvironmentVariable(NativeMedia.MediaGallery.PhotoVariable, null);
                File.Delete(photo);
                _app.Forget(tomas, "100002", "100007", _app.IdentOf("jonas@example.com", "jonas1234"));
            }
        }

        [Fact]
        public void Quickie_NotInterestedDeletes_SayHiAnswers_ThenTheEndScreen()
        {
            var lukas = _app.IdentOf("lukas@example.com", "lukas1234");
            var jonas = _app.IdentOf("jonas@example.com", "jonas1234");
            var ieva = _app.IdentOf("ieva@example.com", "ieva1234");
            // Both messages reach Ieva (100003) before she signs in. Lukas writes first and Jonas
            // second, and Jonas's card is shown first.
            _Send(lukas, "100006", "100003", "Labas, Ieva");
            _Send(jonas, "100007", "100003", "Kaip sekasi?");
            try
            {
                // The first time, the game explains itself.
                _MessagesTab("ieva@example.com", "Greitukas", "Kas yra \"Greitukas\"?");
                // Closes the intro that the game shows the first time.
                _app.Tap("image ico_cancel.png");

                // The card opens the thread.
                _app.Tap("TinderDataTemplateViewModel \"Jonas, 52");
                _app.WaitFor("ThreadListTextBoxView \"Kaip sekasi?\"");
                _Back();
                // The pink cancel image drops Jonas's card, and Lukas's message comes up next.
                _app.Tap("image ico_times_circle_pink.png");
                _app.WaitFor("label \"Labas, Ieva\"");
                // The wave image answers Lukas, after which the game has no messages left.
                _app.Tap("image ico_wave_circle_blue.png");
                _app.WaitFor("Žinučių nėra.");

                // The wave's answer is found in Lukas's thread on the server.
                Assert.Contains("\"Message\":\"Labas!\"", _app.GetWithCookies("/messages/profile?id=100003", "100006", lukas));
                // The dropped message is gone from Ieva's message index.
                Assert.DoesNotContain("Kaip sekasi?", _app.GetWithCookies("/messages/indexv2", "100003", ieva));
            }
            finally
            {
                _app.Forget(lukas, "100006", "100003", ieva);
                _app.Forget(jonas, "100007", "100003", ieva);
            }
        }

        [Fact]
        public void Summary_AfterTheIntro_ItsQuestionIsSent_ItIsRated()
        {
            var greta = _app.IdentOf("greta@example.com", "greta1234");
            var jonas = _app.IdentOf("jonas@example.com", "jonas1234");
            try
            {
                _SignedIn("jonas@example.com", "jonas1234");
                // The summary is offered from 31 messages on.
                for (var i = 0; i < 31; i++)
                    _app.GetWithCookies(i % 2 == 0 ? "/messages/send?id=100007&message=Ar%20eisi%20kavos%3F" : "/messages/send?id=100005&message=Kava%20puiki%20mintis", i % 2 == 0 ? "100005" : "100007", i % 2 == 0 ? greta : jonas);
                _app.Run(() => _app.Phone.Execute("link dr://messages/profile?id=100005", System.Console.Out));
                _app.WaitFor("toolbar \"Pokalbio santrauka\"");
                _app.Tap("toolbar \"Pokalbio santrauka\"");
                _app.WaitFor("Išbandyk pokalbio santrauką su dirbtinio intelekto pagalba!");
                // Accepting the intro is what produces the summary text.
                _app.Answer("Sutinku");
                _app.WaitFor("Jonas parašė 15, Greta – 16 žinučių. Dažniausiai minėta: eisi, kavos, kava.");

                _app.Tap("label \"Papasakok daugiau apie „eisi“?\"");
                _app.WaitFor("ThreadListTextBoxView \"Papasakok daugiau apie „eisi“?\"");
                // Rates the summary; the short run afterwards lets the rating reach the server
                // before it is read back.
                _app.Tap("button \"Taip\"");
                _app.WaitFor("Ačiū už įvertinimą!");
                _app.Run(() => _app.Phone.Loop.RunFor(500));
                var summary = JsonDocument.Parse(_app.GetWithCookies("/messages/summary?id=100005", "100007", jonas));
                Assert.Contains("\"Rate\":false", summary.RootElement.GetProperty("Data").GetProperty("Attachment").GetString());
                _Back();
            }
            finally
            {
                _app.Forget(greta, "100005", "100007", jonas);
            }
        }

        [Fact]
        public void Emotions_OnlySeededStickersAndGifs()
        {
            var lukas = _app.IdentOf("lukas@example.com", "lukas1234");
            // An emotion pack or name that was never seeded comes back with null Data.
            Assert.Contains("\"Data\":null", _app.GetWithCookies("/messages/emotion?id=100008&pack=1&name=1", "100006", lukas));
            Assert.Contains("\"Data\":null", _app.GetWithCookies("/messages/giphy?id=100008&giphyId=nera&width=1&height=1", "100006", lukas));
            // A GIF search for an unseeded query returns an empty JSON array.
            Assert.Equal("[]", _app.GetWithCookies("/giphy/search?q=nera", "100006", lukas));
        }

        /// <summary>
        /// Signs in; the rate-app sheet a Greta session may have left open is put off ("Priminti
        /// vėliau" asks nothing of the server).
        /// </summary>
        private void _SignedIn(string email, string password)
        {
            // SignedIn returns the screen, and the rate-app prompt is answered only when it
            // appears there.
            if (_app.SignedIn(email, password).Contains("Ar patinka Valdetec.lt"))
                _app.Answer("Priminti vėliau");
        }

        /// <summary>
        /// The member (ident, id) sends the text to member "to" from another device.
        /// </summary>
        private void _Send(string ident, string from, string to, string text)
        {
            // The text is URL-escaped, for example "Labas, Egle" becomes "Labas%2C%20Egle". The
            // from id and ident are sent as that member's cookies.
            _app.GetWithCookies($"/messages/send?id={to}&message={Uri.EscapeDataString(text)}", from, ident);
        }

        /// <summary>
        /// Signs in (the password is the name and 1234) and opens the messages' tab, once it shows
        /// the text.
        /// </summary>
        private void _MessagesTab(string email, string tab, string shown)
        {
            _SignedIn(email, email.Split('@')[0] + "1234");
            _app.Tap("tab \"Žinutės\"");
            _app.Tap($"tab \"{tab}\"");
            _app.WaitFor(shown);
        }

        /// <summary>
        /// Taps the thread's action (ActionView) whose image is on the line.
        /// </summary>
        private void _TapAction(string image)
        {
            // Each printed screen line starts with a three-character number. The first line
            // holding the image is parsed, and First throws if there is none. For a line beginning
            // " 12", the tap goes to 11.
            var line = int.Parse(_app.Show().Split('\n').First(x => x.Contains(image)).Substring(0, 3).Trim());
            _app.Run(() =>
            {
                _app.Phone.Execute("tap " + (line - 1), System.Console.Out);
                // Settles after the tap, so the next step reads the screen the action produced.
                _app.Phone.Settle();
            });
        }

        private void _Back()
        {
            _app.Run(() =>
            {
                _app.Phone.Execute("back", System.Console.Out);
                // Settles after going back, for the same reason as after a tap.
                _app.Phone.Settle();
            });
        }

        /// <summary>
        /// The smile icon opens the emotions panel.
        /// </summary>
        private void _OpenEmotions(string shown)
        {
            _TapAction("image ico_smile.png");
            _app.WaitFor(shown);
            // The panel's tabs take one tap a second.
            _app.Run(() => _app.Phone.Loop.RunFor(1000));
        }

        [Fact]
        public void Filters_LongRelationship_BadgesByScopeUnderTheFilter()
        {
            var egle = _app.IdentOf("egle@example.com", "egle1234");
            var lukas = _app.IdentOf("lukas@example.com", "lukas1234");
            // Reads Eglė's badges from the server with the given query string as a JSON array.
            JsonElement Badges(string query) => JsonDocument.Parse(_app.GetWithCookies("/installation/badges?" + query, "100008", egle)).RootElement;
            // Eglė has other members' requests too: what Lukas's adds to the MessageRequests badge (25).
            int Requests(string query) => Badges(query).EnumerateArray().Single(x => x.GetProperty("Type").GetInt32() == 25).GetProperty("IntValue").GetInt32();
            // Baselines are taken before Lukas writes, so the checks below are relative to the
            // seeded requests.
            var unanswered = Requests("scope=Messages&neatsakytos=true");
            var serious = Requests("rimti=true");
            try
            {
                _Send(lukas, "100006", "100008", "Labas");
                // Lukas does not look for a long relationship.
                Assert.DoesNotContain("\"Name\":\"Lukas\"", _app.GetWithCookies("/messages/indexv2?type=Requests&rimti=true", "100008", egle));
                Assert.Contains("\"Name\":\"Lukas\"", _app.GetWithCookies("/messages/indexv2?type=Requests", "100008", egle));

                // With the Messages scope and the unanswered filter, exactly these badge types
                // come back, in this order.
                Assert.Equal(new[] { 1, 22, 23, 25 }, Badges("scope=Messages&neatsakytos=true").EnumerateArray().Select(x => x.GetProperty("Type").GetInt32()));
                Assert.Equal(unanswered + 1, Requests("scope=Messages&neatsakytos=true"));
                // The long-relationship count stays the same, since Lukas's request does not match
                // that filter.
                Assert.Equal(serious, Requests("rimti=true"));
            }
            finally
            {
                // Forget gets Lukas's session and id, then Eglė's id and session.
                _app.Forget(lukas, "100006", "100008", egle);
            }
        }
    }
}
