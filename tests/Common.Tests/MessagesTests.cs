using System.Linq;
using System.Text.Json;
using Common.Models;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Common.Tests
{
    /// <summary>
    /// Messages: the other member's calls are made outside the app, as a second
    /// phone would make them.
    /// </summary>
    [Collection("App")]
    public class MessagesTests
    {
        private readonly AppFixture _app;

        public MessagesTests(AppFixture app)
        {
            _app = app;
        }

        [Fact]
        public void Thread_SendsText_TheOtherSeesItLive_AndTypes_LeavingMarksSeen()
        {
            _app.SignedIn("rasa@example.com", "rasa1234");
            // IdentOf gives the member's ident, sent with the member id as cookies for calls made
            // as that member.
            var egle = _app.IdentOf("egle@example.com", "egle1234");
            // The deep link opens the thread with member 100008. While empty, it shows the prompt
            // to send a first message.
            _app.Run(() => _app.Phone.Execute("link dr://messages/profile?id=100008", System.Console.Out));
            _app.WaitFor("Siųsk žinutę ir pradėk pokalbį!");

            _app.Type("editor \"Rašyti žinutę\"", "Labas, Egle");
            // The tap on the editor sends the typed text, and the item's "Nusiųsta" status shows
            // it was accepted.
            _app.Tap("editor \"Rašyti žinutę\"");
            _app.WaitFor("ListItemView \"Labas, Egle Nusiųsta\"");
            // Reading the thread as the receiver proves the message reached the server, not only
            // the local list.
            Assert.Contains("Labas, Egle", _app.GetWithCookies("/messages/profile?id=100001", "100008", egle));

            // Opened again, the thread has its list, where the typing indicator waits.
            _Back();
            _app.Run(() => _app.Phone.Execute("link dr://messages/profile?id=100008", System.Console.Out));
            _app.WaitFor("ListItemView \"Labas, Egle");
            // The typing call made as the other member must bring up the typing indicator in the
            // open thread.
            _app.GetWithCookies("/messages/typing?id=100001", "100008", egle);
            _app.WaitFor("ThreadListTypingView");
            var answer = JsonDocument.Parse(_app.GetWithCookies("/messages/send?id=100001&message=Sveika%2C%20Rasa", "100008", egle));
            // The id of the live reply, taken from Data.Id of the send answer, is looked up below
            // in the receiver's view.
            var id = answer.RootElement.GetProperty("Data").GetProperty("Id").GetInt64();
            _app.WaitFor("ListItemView \"Sveika, Rasa");

            _Back();
            // After the thread is left, the sender's view must no longer flag the reply as new for
            // the receiver.
            var seen = JsonDocument.Parse(_app.GetWithCookies("/messages/profile?id=100001", "100008", egle));
            foreach (var item in seen.RootElement.GetProperty("Data").GetProperty("List").EnumerateArray())
            {
                if (item.GetProperty("Id").GetInt64() == id)
                    Assert.False(item.GetProperty("IsNewReceiver").GetBoolean());
            }

            // Deletes the thread between 100008 and the default signed-in member 100001.
            _Forget(egle, "100008");
        }

        [Fact]
        public void SendFromALinkedThread_TheReceiversVipFilterKeepsItOut()
        {
            // Find returns the store's member object, so the changes below act on the live server
            // data and are undone in finally.
            var egle = _app.Server.Services.GetRequiredService<global::Server.Store>().Find(100008);
            // Eglė (VIP) lets only men write: Saulė's message is refused.
            (egle.VipFilter, egle.FilterSex) = (true, 2);
            try
            {
                _app.SignedIn("saule@example.com", "saule1234");
                _app.Run(() => _app.Phone.Execute("link dr://messages/profile?id=100008", System.Console.Out));
                _app.WaitFor("Siųsk žinutę ir pradėk pokalbį!");
                _app.Type("editor \"Rašyti žinutę\"", "Labas, Egle");
                _app.Tap("editor \"Rašyti žinutę\"");
                // A refused send leaves nothing to wait for, so the loop runs 1.5 s before the
                // absence is checked.
                _app.Run(() => _app.Phone.Loop.RunFor(1500));
                Assert.DoesNotContain("Nusiųsta", _app.Show());
                // The thread read as member 100008 with member 100012 must not hold the refused
                // text.
                Assert.DoesNotContain("Labas, Egle", _app.GetWithCookies("/messages/profile?id=100012", "100008", _app.IdentOf("egle@example.com", "egle1234")));
                _Back();
            }
            finally
            {
                (egle.VipFilter, egle.FilterSex) = (false, 0);
            }
        }

        [Fact]
        public void APhotoSentInAThread_IsServedAtTheAddressItsMessageGives()
        {
            // Writes an 800×600 solid red PNG to the temp folder and names it through
            // MediaGallery.PhotoVariable as the photo the gallery pick returns.
            var file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "g8-red.png");
            using (var bitmap = new SkiaSharp.SKBitmap(800, 600))
            {
                bitmap.Erase(SkiaSharp.SKColors.Red);
                using var data = bitmap.Encode(SkiaSharp.SKEncodedImageFormat.Png, 100);
                System.IO.File.WriteAllBytes(file, data.ToArray());
            }
            System.Environment.SetEnvironmentVariable(NativeMedia.MediaGallery.PhotoVariable, file);
            var tomas = _app.IdentOf("tomas@example.com", "tomas1234");
            var jonas = _app.IdentOf("jonas@example.com", "jonas1234");
            try
            {
                // Jonas has written and Tomas answered: Jonas may send a photo.
                _app.GetWithCookies("/messages/send?id=100002&message=Labas", "100007", jonas);
                _app.GetWithCookies("/messages/send?id=100007&message=Sveikas", "100002", tomas);
                _app.SignedIn("jonas@example.com", "jonas1234");
                _app.Run(() => _app.Phone.Execute("link dr://messages/profile?id=100002", System.Console.Out));
                _app.WaitFor("ThreadListTextBoxView \"Sveikas\"");
                // Waits a second so the thread's action buttons are drawn before the screen is
                // read.
                _app.Run(() => _app.Phone.Loop.RunFor(1000));
                // Each printed line starts with its target number in its first three characters.
                // For a line such as " 42 image ico_photo.png" the parse gives 42 and the tap goes
                // to 41.
                var action = _app.Show().Split('\n').First(x => x.Contains("ico_photo.png"));
                _app.Run(() => _app.Phone.Execute("tap " + (int.Parse(action.Substring(0, 3).Trim()) - 1), System.Console.Out));
                // The photo's address holds the served size just before /galerija/. A path with
                // /400x300/galerija/ gives groups "400" and "300".
                var address = System.Text.RegularExpressions.Regex.Match(_app.WaitFor("/galerija/"), @"http://\S+/(\d+)x(\d+)/galerija/\S+");
                using var photo = SkiaSharp.SKBitmap.Decode(new System.Net.Http.HttpClient().GetByteArrayAsync(address.Value).GetAwaiter().GetResult());
                // The served image must have exactly the size its address states.
                Assert.Equal(address.Groups[1].Value + "x" + address.Groups[2].Value, photo.Width + "x" + photo.Height);
                // Red, not the grey placeholder.
                Assert.True(photo.GetPixel(photo.Width / 2, photo.Height / 2).Red > 200 && photo.GetPixel(photo.Width / 2, photo.Height / 2).Green < 80);
                _Back();
            }
            finally
            {
                System.Environment.SetEnvironmentVariable(NativeMedia.MediaGallery.PhotoVariable, null);
                // Clears the photo variable first so no later pick returns the file, then deletes
                // the thread both members made.
                _app.Forget(tomas, "100002", "100007", jonas);
            }
        }

        [Fact]
        public void Chats_NewestFirst_ReloadWhenTheNewestThreadChanges()
        {
            _app.SignedIn("rasa@example.com", "rasa1234");
            _app.Tap("tab \"Žinutės\"");
            _app.WaitFor("label \"Gal norėtum susitikti kavos?\"");
            // Jonas only wrote to Rasa: a request, not a chat.
            Assert.DoesNotContain("Sveika, patiko tavo anketa.", _app.Show());

            // Rasa wrote to Mantas from another device; Mantas answers: the live message makes
            // the list reload as it appears again, Mantas first.
            var mantas = _app.IdentOf("mantas@example.com", "mantas1234");
            _app.GetWithCookies("/messages/send?id=100004&message=Labas%2C%20Mantai", "100001", Auth.Ident);
            _app.GetWithCookies("/messages/send?id=100001&message=Sveika%2C%20Rasa", "100004", mantas);
            // Runs the loop 1 s so the live message arrives before the tabs are switched.
            _app.Run(() => _app.Phone.Loop.RunFor(1000));
            _app.Tap("tab \"Užklausos\"");
            _app.WaitFor("Sveika, patiko tavo anketa.");
            _app.Tap("tab \"Susirašinėjimai\"");
            var screen = _app.WaitFor("label \"Sveika, Rasa\"");
            // The thread with the fresh reply must sort above the older one.
            Assert.True(screen.IndexOf("Mantas, 41") < screen.IndexOf("Tomas, 34"));

            _Forget(mantas, "100004");
        }

        [Fact]
        public void Chats_ALiveMessageInARunningChat_KeepsItThere()
        {
            var mantas = _app.IdentOf("mantas@example.com", "mantas1234");
            _app.SignedIn("rasa@example.com", "rasa1234");
            _app.GetWithCookies("/messages/send?id=100004&message=Labas%2C%20Mantai", "100001", Auth.Ident);
            _app.GetWithCookies("/messages/send?id=100001&message=Sveika%2C%20Rasa", "100004", mantas);
            _app.Tap("tab \"Žinutės\"");
            _app.WaitFor("label \"Sveika, Rasa\"");

            _app.GetWithCookies("/messages/send?id=100001&message=Ar%20rytoj%20gali%3F", "100004", mantas);
            // The line holding the chat row's name must also hold the new text, so the live
            // message updates that chat's own row.
            Assert.Contains(_app.WaitFor("label \"Ar rytoj gali?\"").Split('\n'), x => x.Contains("Grid \"Mantas, 41") && x.Contains("Ar rytoj gali?"));

            _Forget(mantas, "100004");
        }

        [Fact]
        public void Requests_TheExplanationAndFilter_AnAnswerMovesTheThreadToChats()
        {
            var ieva = _IevasRequestToGreta("Labas, Greta");
            // The explanation sits below the requests, so the list is scrolled first.
            _app.Run(() => _app.Phone.Execute("scroll", System.Console.Out));
            _app.WaitFor("Jei nariui atrašysi, žinutės persikels į \"Susirašinėjimai\"");

            // Greta is VIP: the filter opens her VIP settings.
            _app.Tap("button \"Filtras\"");
            _app.WaitFor("== VipSettingsPage");
            _Back();

            _TapItemWith("label \"Labas, Greta\"");
            _app.WaitFor("ThreadListTextBoxView \"Labas, Greta\"");
            _app.Type("editor \"Rašyti žinutę\"", "Labas, Ieva");
            _app.Tap("editor \"Rašyti žinutę\"");
            _app.WaitFor("Nusiųsta");
            _Back();
            _app.Tap("tab \"Susirašinėjimai\"");
            _app.WaitFor("label \"Labas, Ieva\"");
            // After the answer, the server's request count for member 100005 is zero because the
            // thread is now a chat.
            Assert.Contains("\"RequestsCount\":0", _app.GetWithCookies("/messages/indexv2?type=Requests", "100005", Auth.Ident));

            _Forget(ieva, "100003", "100005");
        }

        [Fact]
        public void Requests_ACardsX_DeletesTheThread()
        {
            var ieva = _IevasRequestToGreta("Nepastebesi");
            // The 1000 ms guard of the tabs' taps passes.
            _app.Run(() => _app.Phone.Loop.RunFor(1000));
            // The X is tapped again when the list was drawn anew between the print and the tap.
            for (var tries = 0; tries < 3 && _app.Show().Contains("Nepastebesi"); tries++)
            {
                var lines = _app.Show().Split('\n').ToList();
                // From the request's label line onward, the first line with the white X icon is
                // that card's delete button.
                var x = lines.Skip(lines.FindIndex(l => l.Contains("label \"Nepastebesi\""))).First(l => l.Contains("image ico_check_x_white.png"));
                _app.Run(() => _app.Phone.Execute("tap " + x.Substring(0, 3).Trim(), System.Console.Out));
                // Waits 2 s after each tap for the delete and the redraw before the loop checks
                // again.
                _app.Run(() => _app.Phone.Loop.RunFor(2000));
            }
            Assert.DoesNotContain("Nepastebesi", _app.Show());
            // The server must no longer list the request either.
            Assert.DoesNotContain("Nepastebesi", _app.GetWithCookies("/messages/indexv2?type=Requests", "100005", Auth.Ident));

            _Forget(ieva, "100003", "100005");
        }

        [Fact]
        public void TheAdministration_ItsButtonOpensTheLink_AMessageToItIsRedirected()
        {
            _app.SignedIn("rasa@example.com", "rasa1234");
            // Thread with member 555555. It shows a button that leads to the signed-in member's
            // own profile.
            _app.Run(() => _app.Phone.Execute("link dr://messages/profile?id=555555", System.Console.Out));
            _app.WaitFor("button \"Mano anketa\"");
            _app.Tap("button \"Mano anketa\"");
            _app.WaitFor("== MainPage \"Rasa, 29\"");
            _Back();

            _app.Type("editor \"Rašyti žinutę\"", "Kaip pakeisti nuotrauką?");
            _app.Tap("editor \"Rašyti žinutę\"");
            // A message to this thread raises an alert about the redirect, and the text then turns
            // up in the thread with member 4551753.
            Assert.Contains("peradresuota pagalbos administratorei Ievai", _app.WaitFor("ALERT"));
            _app.Answer("Gerai");
            _app.Run(() => _app.Phone.Loop.RunFor(1000));
            Assert.Contains("Kaip pakeisti nuotrauką?", _app.GetWithCookies("/messages/profile?id=4551753", "100001", Auth.Ident));
            _app.Forget(Auth.Ident, "100001", "4551753");
        }

        [Fact]
        public void MessageSheet_LikesTheirs_DeletesOwnForVip()
        {
            var ieva = _app.IdentOf("ieva@example.com", "ieva1234");
            _app.GetWithCookies("/messages/send?id=100005&message=Kaip%20sekasi%3F", "100003", ieva);
            _app.SignedIn("greta@example.com", "greta1234");
            _app.Run(() => _app.Phone.Execute("link dr://messages/profile?id=100003", System.Console.Out));
            _app.WaitFor("ThreadListTextBoxView \"Kaip sekasi?\"");

            // Holding a message opens its action sheet, and Answer picks an option by its label.
            _app.Hold("ThreadListTextBoxView \"Kaip sekasi?\"");
            _app.Answer("Patinka");
            _app.Run(() => _app.Phone.Loop.RunFor(500));
            // The like on the other member's message is seen by that member as IsLiked true.
            Assert.Contains("\"IsLiked\":true", _app.GetWithCookies("/messages/profile?id=100005", "100003", ieva));

            _app.Type("editor \"Rašyti žinutę\"", "Klaidinga");
            _app.Tap("editor \"Rašyti žinutę\"");
            _app.WaitFor("Nusiųsta");
            _app.Hold("ThreadListTextBoxView \"Klaidinga\"");
            // Deleting an own message at once turns its bubble into the deleted marker, and the
            // server copy must be gone too.
            Assert.Contains("ThreadListTextBoxView \"Žinutė ištrinta\"", _app.Answer("Trinti"));
            _app.Run(() => _app.Phone.Loop.RunFor(500));
            Assert.DoesNotContain("Klaidinga", _app.GetWithCookies("/messages/profile?id=100005", "100003", ieva));

            _Back();
            _Forget(ieva, "100003", "100005");
        }

        [Fact]
        public void Translate_ForAVipWhoUsesEnglish_ShowsTheTranslation()
        {
            var lukas = _app.IdentOf("lukas@example.com", "lukas1234");
            _app.GetWithCookies("/messages/send?id=100008&message=Labas%2C%20Egle", "100006", lukas);
            _app.GetWithCookies("/messages/send?id=100008&message=Kaip%20sekasi%3F", "100006", lukas);
            _app.SignedIn("egle@example.com", "egle1234");
            try
            {
                // Sets the server locale of member 100008 to English so the translation targets
                // it. It is set back to empty in finally.
                _app.GetWithCookies("/account/setlocale?locale=eng", "100008", Auth.Ident);
                _app.Run(() => _app.Phone.Execute("link dr://messages/profile?id=100006", System.Console.Out));
                _app.WaitFor("ThreadListTextBoxView \"Kaip sekasi?\"");
                _app.Hold("ThreadListTextBoxView \"Kaip sekasi?\"");
                _app.Answer("Išversti");
                _app.WaitFor("ThreadListTextBoxView \"How are you?\"");
                _Back();
            }
            finally
            {
                _app.GetWithCookies("/account/setlocale?locale=", "100008", Auth.Ident);
                _app.Forget(lukas, "100006", "100008", Auth.Ident);
            }
        }

        [Fact]
        public void Send_RefusesEmptyAndTooLongTexts()
        {
            var ieva = _app.IdentOf("ieva@example.com", "ieva1234");
            // A message of one space (%20) gets Data null, and so does one of 1501 characters.
            Assert.Contains("\"Data\":null", _app.GetWithCookies("/messages/send?id=100004&message=%20", "100003", ieva));
            Assert.Contains("\"Data\":null", _app.GetWithCookies("/messages/send?id=100004&message=" + new string('a', 1501), "100003", ieva));
        }

        /// <summary>
        /// Taps the list item whose lines have the text.
        /// </summary>
        /// <summary>
        /// Ieva writes the text to Greta from another device; Greta signs in and opens her
        /// requests, where it shows. Ieva's ident.
        /// </summary>
        private string _IevasRequestToGreta(string text)
        {
            var ieva = _app.IdentOf("ieva@example.com", "ieva1234");
            // EscapeDataString keeps spaces and commas valid in the query, e.g. "Labas, Greta"
            // becomes Labas%2C%20Greta.
            _app.GetWithCookies("/messages/send?id=100005&message=" + System.Uri.EscapeDataString(text), "100003", ieva);
            _app.SignedIn("greta@example.com", "greta1234");
            _app.Tap("tab \"Žinutės\"");
            _app.Tap("tab \"Užklausos\"");
            _app.WaitFor($"label \"{text}\"");
            return ieva;
        }

        /// <summary>
        /// Takes the lines above the first one containing the text, picks the last of them marked
        /// "* item", and taps its leading number. If no line has the text, FindIndex gives -1, Take
        /// yields nothing and Last throws.
        /// </summary>
        private void _TapItemWith(string text)
        {
            // The 1000 ms guard of the tabs' taps passes.
            _app.Run(() => _app.Phone.Loop.RunFor(1000));
            var lines = _app.Show().Split('\n').ToList();
            var item = lines.Take(lines.FindIndex(x => x.Contains(text))).Last(x => x.Contains("* item"));
            _app.Run(() =>
            {
                // Target turns the printed number into a screen element, which is tapped directly
                // instead of through a command string.
                _app.Phone.Tap(_app.Phone.Screen.Target(int.Parse(item.Substring(0, 3).Trim())));
                _app.Phone.Settle();
            });
        }

        /// <summary>
        /// Back then Settle, so the previous screen has finished loading before the next step.
        /// </summary>
        private void _Back()
        {
            _app.Run(() =>
            {
                _app.Phone.Execute("back", System.Console.Out);
                _app.Phone.Settle();
            });
        }

        /// <summary>
        /// The member deletes the threads the test made with the signed-in member (Rasa by
        /// default), so the next tests find the seeded ones only.
        /// </summary>
        private void _Forget(string ident, string id, string signedIn = "100001")
        {
            _app.Forget(ident, id, signedIn);
        }
    }
}
