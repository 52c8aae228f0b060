/*
 * Drives the running app through text commands (link, tap, back, scroll, typing and answering
 * dialogs) and reads its screen dump back as numbered lines. Results are checked two ways: against
 * the list of requests the app sent, and by calling the server as a given member with their
 * cookies. Helpers find a line in the dump by its text, then tap that line's number or one near
 * it, because an icon's button is listed next to the icon. Being in the "App" collection, the
 * tests share one fixture and its server data, so a change made by one test stays visible to the
 * tests after it.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Common.Models;
using SkiaSharp;
using Xunit;

namespace Common.Tests
{
    /// <summary>
    /// Photo galleries against the server stand-in's seeded
    /// albums. Only Greta's (100005) albums and Lukas's (100006) likes, comments, requests and
    /// credits change.
    /// </summary>
    [Collection("App")]
    public class GalleryTests
    {
        /// <summary>
        /// The shared fixture: it holds the phone, the server, the recorded requests and the
        /// sign-in helpers.
        /// </summary>
        private readonly AppFixture _app;

        public GalleryTests(AppFixture app)
        {
            _app = app;
        }

        /// <summary>
        /// Every phone command goes through _app.Run, and its output is written to the console.
        /// </summary>
        private void _Link(string url) => _app.Run(() => _app.Phone.Execute("link " + url, Console.Out));

        private void _Back() => _app.Run(() => _app.Phone.Execute("back", Console.Out));

        /// <summary>
        /// The 1000 ms guard of the buttons passes.
        /// </summary>
        private void _Pause() => _app.Run(() => _app.Phone.Loop.RunFor(1000));

        /// <summary>
        /// Taps the line before the nth (from 0) line with the text: the button around an icon.
        /// </summary>
        private void _TapAt(string text, int nth = 0, int before = 1)
        {
            // Each dump line starts with its number in the first three characters, which the next
            // lines parse.
            var lines = _app.Show().Split('\n').Where(x => x.Contains(text)).ToList();
            Assert.True(lines.Count > nth, "no line with " + text);
            // before = 1 taps the line above the match, before = 0 taps the match itself, and a
            // negative value goes down, so -3 taps the third line below it.
            var n = int.Parse(lines[nth].Substring(0, 3).Trim()) - before;
            _app.Run(() => _app.Phone.Execute("tap " + n, Console.Out));
        }

        /// <summary>
        /// Taps the (last) list item that shows the text (a title, an image).
        /// </summary>
        private void _TapItem(string text)
        {
            // WaitFor returns the dump once the text appears.
            var lines = _app.WaitFor(text).Split('\n').ToList();
            // Searches backwards from the last line with the text to the nearest line above
            // containing " item", which is the list item that encloses it. If there is none, the
            // index is -1 and the lookup on the next line throws.
            var at = lines.FindLastIndex(lines.FindLastIndex(x => x.Contains(text)), x => x.Contains(" item"));
            _app.Run(() => _app.Phone.Execute("tap " + lines[at].Substring(0, 3).Trim(), Console.Out));
        }

        /// <summary>
        /// Calls the server as a member: "greta" uses id 100005 and any other name uses 100006. The
        /// password is always the name followed by 1234.
        /// </summary>
        private string _As(string name, string path) => _app.GetWithCookies(path, name == "greta" ? "100005" : "100006", _app.IdentOf(name + "@example.com", name + "1234"));

        /// <summary>
        /// The member opens the newest galleries and the album of that title.
        /// </summary>
        private string _Album(string email, string title)
        {
            // The password is the part of the address before the @ followed by 1234.
            _app.SignedIn(email, email.Split('@')[0] + "1234");
            _Link("dr://gallery/new");
            _TapItem($"label \"{title}\"");
            _app.WaitFor($"== AlbumPage \"{title}\"");
            // Returns the dump once the album's photo items are listed.
            return _app.WaitFor("* item");
        }

        [Fact]
        public void NewestAndTop_TheFilterKeepsTheMatchingOwners_TurnedOffShowsAll()
        {
            _app.SignedIn("rasa@example.com", "rasa1234");
            _Link("dr://gallery/top");
            _app.Tap("tab \"Populiariausios\"");
            // The first tab ranks albums by popularity, so the assertion checks the order in which
            // the two titles appear.
            var top = _app.WaitFor("label \"Automobiliai\"");
            Assert.True(top.IndexOf("Automobiliai", StringComparison.Ordinal) < top.IndexOf("Kelionės", StringComparison.Ordinal));

            _app.Tap("tab \"Naujausios\"");
            _app.Tap("toolbar \"Filtras\"");
            _app.WaitFor("== FilterPage");
            // Men only: Greta's and Rasa's albums go.
            _app.Tap("label \"Moterys\"");
            _app.Tap("button \"Ieškoti\"");
            var men = _app.WaitFor("button \"Išjungti filtrą\"");
            Assert.Contains("label \"Žvejyba\"", men);
            Assert.DoesNotContain("label \"Kelionės\"", men);
            // The filtered search is sent as /gallery/new with lytis=2 in its query.
            Assert.Contains(_app.Requests, x => x.StartsWith("/gallery/new?") && x.Contains("lytis=2"));

            _app.Tap("button \"Išjungti filtrą\"");
            _app.WaitFor("label \"Kelionės\"");
            // Turning the filter off makes the app fetch the default search values again.
            Assert.Contains(_app.Requests, x => x.StartsWith("/account/defaultsearchvalues"));
        }

        [Fact]
        public void AnAlbum_TheCarouselsHeartLikesOnce_TheOwnerSeesIt_TheMembersProfile()
        {
            _Album("lukas@example.com", "Kelionės");
            // The second photo: nobody likes it yet.
            _TapAt("item", 1, 0);
            _app.WaitFor("== PhotoCarouselItemPage");
            // The carousel shows the photo's fhd version.
            Assert.Contains("fhd_gr5a02", _app.WaitFor("image ico_vote_white.png"));
            // Cleared so that only the requests from the next tap are checked.
            _app.Requests.Clear();
            _TapAt("image ico_vote_white.png");
            // Lets the like request go out before the requests are checked.
            _app.Run(() => _app.Phone.Loop.RunFor(1000));
            Assert.Contains(_app.Requests, x => x.StartsWith("/gallery/like?") && x.Contains("id=5004"));
            // The heart takes no second like.
            _app.Requests.Clear();
            // Matches the heart whatever its icon after the first like, so this taps the same
            // button again.
            _TapAt("image ico_vote");
            Assert.DoesNotContain(_app.Requests, x => x.StartsWith("/gallery/like?"));
            // The owner's voting list now holds an entry with SubType 1.
            Assert.Contains("\"SubType\":1", _As("greta", "/voting/index2"));
            Assert.Contains("\"TotalLikes\":1", _As("lukas", "/gallery/photo?id=5004"));

            _Back();
            _app.Tap("toolbar \"Nario profilis\"");
            _app.WaitFor("== ProfilePage \"Greta, 31\"");
        }

        [Fact]
        public void MyAlbumsPhoto_Download_SavesTheLargeImage()
        {
            _app.SignedIn("greta@example.com", "greta1234");
            _Link("dr://gallery/profilealbums");
            _TapItem("label \"Kelionės\"");
            _app.WaitFor("== AlbumPage \"Kelionės\"");
            _app.WaitFor("* item");
            // The first photo of the owner's own album.
            _TapAt("item", 0, 0);
            _app.WaitFor("image ico_download_white.png");
            _app.Requests.Clear();
            _TapAt("image ico_download_white.png");
            Assert.Contains("Nuotrauka sėkmingai išsaugota.", _app.WaitFor("ALERT"));
            _app.Answer("Gerai");
            // The saved file is fetched from the fhd path, the large image.
            Assert.Contains(_app.Requests, x => x.Contains("/galerija/g/r/5/fhd_gr5a01"));
        }

        [Fact]
        public void Comments_ALinkIsRefused_ACommentReachesTheOwnersList()
        {
            _Album("lukas@example.com", "Kelionės");
            // The first photo's comment button: Jonas's comment.
            _TapAt("image ico_message_white.png");
            _app.WaitFor("ListItemView \"Jonas");
            // Typing and then tapping the editor sends what was typed.
            _app.Type("editor \"Parašyk komentarą...\"", "žiūrėk www.example.com");
            _app.Tap("editor \"Parašyk komentarą...\"");
            Assert.Contains("juodąjį sąrašą", _app.WaitFor("ALERT"));
            _app.Answer("Gerai");
            _app.Type("editor \"Parašyk komentarą...\"", "Labai gražu");
            _app.Tap("editor \"Parašyk komentarą...\"");
            _app.WaitFor("Labai gražu");
            // The comment reaches both the owner's comment list and the photo's own data.
            Assert.Contains("Labai gražu", _As("greta", "/comments/index"));
            Assert.Contains("Labai gražu", _As("lukas", "/gallery/photo?id=5003"));
        }

        [Fact]
        public void AComment_IsMarkedSent()
        {
            _Album("lukas@example.com", "Kelionės");
            // nth = 1 picks the second photo's comment button. That photo has no comments yet.
            _TapAt("image ico_message_white.png", 1);
            _app.WaitFor("Komentarų nėra.");
            _app.Type("editor \"Parašyk komentarą...\"", "Puiki vieta");
            _app.Tap("editor \"Parašyk komentarą...\"");
            // A sent comment is a ListItemView, its time before the text.
            Assert.DoesNotContain("Siunčiama", _app.WaitFor(" Puiki vieta\""));
        }

        /// <summary>
        /// Lukas opens the owner's galleries from the profile reached from the album of that title.
        /// </summary>
        private string _Galleries(string album, string owner)
        {
            _Album("lukas@example.com", album);
            _app.Tap("toolbar \"Nario profilis\"");
            _app.WaitFor($"== ProfilePage \"{owner}\"");
            _app.WaitFor("toolbar \"Rašyti žinutę\"");
            // The galleries link is below the visible part of the profile.
            _app.Run(() => _app.Phone.Execute("scroll", Console.Out));
            _app.Tap("Fotogalerijos\"");
            return _app.WaitFor("== ProfilePage \"Fotogalerijos\"");
        }

        [Fact]
        public void ALockedAlbum_RequestedOnce_APaidOneOpensForCredits_TheOwnerGrantsFromTheThread()
        {
            _Galleries("Kelionės", "Greta, 31");
            // The locked album is tapped through its list item, found by the lock icon's image
            // name.
            _TapItem("1.album.locked.png");
            _app.WaitFor("== SendRequestPage");
            _app.Tap("button \"Siųsti\"");
            Assert.Contains("Prašymas peržiūrėti albumą išsiųstas. Lauk atsakymo!", _app.WaitFor("ALERT"));
            _app.Answer("Gerai");
            // Without the pause the second tap would fall inside the 1000 ms button guard.
            _Pause();
            _TapItem("1.album.locked.png");
            _app.Tap("button \"Siųsti\"");
            // A second request for the same album is refused.
            Assert.Contains("jau išsiųstas", _app.WaitFor("ALERT"));
            _app.Answer("Gerai");

            _Pause();
            _TapItem("1.album.locked.pay.png");
            // The paid album offers a credit price in an action sheet instead of a request.
            Assert.Contains("answer \"Žiūrėti už 20 kreditų\"", _app.WaitFor("ACTION SHEET"));
            _app.Answer("Žiūrėti už 20 kreditų");
            _app.WaitFor("== AlbumPage \"Mokamos\"");
            _app.WaitFor("galerija/g/r/5/gr5c01");
            // After paying, the buyer's account shows 10 credits.
            Assert.Contains("\"Credits\":10", _As("lukas", "/account/index"));

            // Greta finds both in her thread with Lukas and grants the request there.
            var lukas = _app.IdentOf("lukas@example.com", "lukas1234");
            _app.SignedIn("greta@example.com", "greta1234");
            _Link("dr://messages/profile?id=100006");
            _app.WaitFor("Peržiūrėjau tavo albumą");
            _app.Tap("button \"Patvirtinti\"");
            _app.Run(() => _app.Phone.Loop.RunFor(1000));
            // After granting, the thread no longer shows the grant button.
            Assert.DoesNotContain("button \"Patvirtinti\"", _app.Show());
            // The requester's id now appears among the owner's opened requests.
            Assert.Contains("\"Id\":100006", _As("greta", "/gallery/openedrequests"));
            _app.Forget(lukas, "100006", "100005");
        }

        [Fact]
        public void APaidAlbum_ShortOfCredits_OffersToBuyThem()
        {
            _Galleries("Žvejyba", "Jonas, 52");
            // Cleared so the assertion below sees only what this tap sent.
            _app.Requests.Clear();
            _TapItem("2.album.locked.pay.png");
            Assert.Contains("nepakankamai kreditų", _app.WaitFor("ALERT"));
            _app.Answer("Pirkti kreditų");
            // Choosing to buy credits must not send the album payment request.
            Assert.DoesNotContain(_app.Requests, x => x.StartsWith("/gallery/payforalbumpermission"));
        }

        /// <summary>
        /// "Pridėti nuotrauką" with a picked photo of that size.
        /// </summary>
        private void _AddPhoto(int width, int height)
        {
            // A unique temporary PNG of the given size, blank because the bitmap is never drawn
            // on.
            var photo = Path.Combine(Path.GetTempPath(), "gallery-" + Guid.NewGuid().ToString("N") + ".png");
            using (var bitmap = new SKBitmap(width, height))
            using (var data = bitmap.Encode(SKEncodedImageFormat.Png, 100))
                File.WriteAllBytes(photo, data.ToArray());
            // Sets the media plugin's PhotoVariable to the file's path only while the add-photo
            // button is tapped and the picking option is answered.
            Environment.SetEnvironmentVariable(Plugin.Media.CrossMedia.PhotoVariable, photo);
            try
            {
                _Pause();
                _app.Tap("button \"Pridėti nuotrauką\"");
                _app.Answer("Pasirinkti nuotrauką");
                // Two seconds of app time for the pick and the upload.
                _app.Run(() => _app.Phone.Loop.RunFor(2000));
            }
            finally
            {
                // The finally block clears the variable and deletes the file even if a tap fails.
                Environment.SetEnvironmentVariable(Plugin.Media.CrossMedia.PhotoVariable, null);
                File.Delete(photo);
            }
        }

        [Fact]
        public void CreateAnAlbum_AddPhotos_AnUnsafeOneGoesToTheSecretAlbum()
        {
            _app.SignedIn("greta@example.com", "greta1234");
            _Link("dr://gallery/profilealbums");
            _app.WaitFor("button \"Kurti albumą\"");
            _app.Tap("button \"Kurti albumą\"");
            _app.WaitFor("== CreateAlbumPage");
            _app.Tap("button \"Sukurti\"");
            // Creating an album with no title raises an alert instead of creating it.
            Assert.Contains("Nurodykite albumo pavadinimą", _app.WaitFor("ALERT"));
            _app.Answer("Gerai");
            _app.Type("entry", "Jūra");
            // Typing into the picker selects the named option.
            _app.Type("picker \"\" = \"Visiems\"", "Tik draugams");
            _Pause();
            _app.Tap("button \"Sukurti\"");
            _app.WaitFor("== AlbumPage \"Jūra\"");
            // A new album has no cover photo yet.
            Assert.Contains("\"Title\":\"Jūra\",\"Photo\":null", _As("greta", "/gallery/profilealbums?id=100005"));

            _AddPhoto(600, 600);
            // The first, square photo shows up in the album.
            _app.WaitFor("galerija/g/r/1");
            _AddPhoto(1200, 500);
            // The 1200 × 500 photo is the one expected to end in the separate album whose title
            // the alert shows.
            Assert.Contains("Paslaptingos nuotraukos", _app.WaitFor("ALERT"));
            _app.Answer("Uždaryti");
            var albums = _As("greta", "/gallery/profilealbums?id=100005");
            // Both albums now have a cover photo from the owner's uploads.
            Assert.Contains("\"Title\":\"Paslaptingos nuotraukos\",\"Photo\":\"gr100005g", albums);
            Assert.Contains("\"Title\":\"Jūra\",\"Photo\":\"gr100005g", albums);
        }

        [Fact]
        public void Requests_AllowAPendingOne_ForbidAnApprovedOne_TheRequestersSeeIt()
        {
            _app.SignedIn("greta@example.com", "greta1234");
            _Link("dr://gallery/requests");
            _app.Tap("tab \"Nepatvirtinti\"");
            _app.WaitFor("StackLayout \"Jonas, 52 Asmeninės\"");
            _Pause();
            // Tapping the pending request allows it, and the lines with that requester's name then
            // leave the list.
            _TapAt("StackLayout \"Jonas, 52 Asmeninės\"");
            _app.Run(() => _app.Phone.Loop.RunFor(1500));
            Assert.DoesNotContain("Jonas, 52", _app.Show());
            // The requester (100007) can now see the album's photo.
            Assert.Contains("\"Photo\":\"gr5b01\"", _app.GetWithCookies("/gallery/album?id=502", "100007", _app.IdentOf("jonas@example.com", "jonas1234")));

            _app.Tap("tab \"Patvirtinti\"");
            _app.WaitFor("StackLayout \"Eglė, 38 Asmeninės\"");
            // before = -3 taps the third line below the requester's label, which opens the sheet
            // with the forbid option.
            _TapAt("StackLayout \"Eglė, 38 Asmeninės\"", 0, -3);
            Assert.Contains("Uždrausti", _app.WaitFor("ACTION SHEET"));
            _app.Answer("Uždrausti");
            Assert.Contains("Leidimas nesuteiktas.", _app.WaitFor("ALERT"));
            _app.Answer("Gerai");
            // After the refusal, the other requester (100008) sees PermissionStatus 3 for the
            // album.
            Assert.Contains("\"PermissionStatus\":3", _app.GetWithCookies("/gallery/album?id=502", "100008", _app.IdentOf("egle@example.com", "egle1234")));
        }

        /// <summary>
        /// The album's (or photo's) edit sheet, from the settings button before its title.
        /// </summary>
        private void _Edit(string title, int nth, string action)
        {
            _Pause();
            _app.WaitFor($"label \"{title}\"");
            // before = 2 taps two lines above the title label: the settings button. nth picks
            // which label with that title.
            _TapAt($"label \"{title}\"", nth, 2);
            _app.WaitFor("ACTION SHEET");
            _app.Answer(action);
        }

        [Fact]
        public void MyAlbum_RenameItMakeItFriendsOnly_CoverDeleteAPhoto_DeleteIt()
        {
            _app.SignedIn("greta@example.com", "greta1234");
            _Link("dr://gallery/profilealbums");
            _Edit("Senos", 0, "Keisti pavadinimą");
            _app.WaitFor("entry \"\" = \"Senos\"");
            _app.Type("entry", "Senos nuotraukos");
            _app.Tap("button \"Išsaugoti\"");
            _Edit("Senos nuotraukos", 0, "Privatumas");
            _app.Type("picker \"\" = \"Visiems\"", "Tik draugams");
            _app.Tap("button \"Išsaugoti\"");
            _app.Run(() => _app.Phone.Loop.RunFor(1000));
            // Seen by the other member, the album lists Type 4 after the privacy change.
            Assert.Contains("\"Title\":\"Senos nuotraukos\",\"Photo\":null,\"Total\":2,\"TotalLikes\":0,\"TotalComments\":0,\"Type\":4", _As("lukas", "/gallery/profilealbums?id=100005"));

            _TapItem("label \"Senos nuotraukos\"");
            _app.WaitFor("galerija/g/r/5/gr5e02");
            // On the album page, nth = 1 picks the second photo's settings, and the first photo's
            // settings come at nth = 0.
            _Edit("Senos nuotraukos", 1, "Rodyti albumo viršelyje");
            // The alert is answered only when it mentions the cover. Otherwise an answer that
            // matches nothing is given.
            _app.Answer(_app.WaitFor("ALERT").Contains("viršelyje") ? "Gerai" : "?");
            _Edit("Senos nuotraukos", 0, "Ištrinti");
            _app.WaitFor("galerija/g/r/5/gr5e02");
            // The first photo has left the album's data, and the second photo is now the album's
            // cover with a total of 1.
            Assert.DoesNotContain("gr5e01", _As("greta", "/gallery/album?id=510"));
            Assert.Contains("\"Photo\":\"gr5e02\",\"Total\":1", _As("greta", "/gallery/profilealbums?id=100005"));

            _Back();
            // Back on the album list, deleting the album asks for a confirmation.
            _Edit("Senos nuotraukos", 0, "Ištrinti");
            _app.WaitFor("ALERT");
            _app.Answer("Taip");
            _app.Run(() => _app.Phone.Loop.RunFor(1000));
            Assert.DoesNotContain("Senos", _As("greta", "/gallery/profilealbums?id=100005"));
        }

        [Fact]
        public void AProfilesPhotos_TheGalleryOpensTheCarousel_AlbumPhotosFollow_Zoom_Comments()
        {
            _Album("lukas@example.com", "Kelionės");
            _app.Tap("toolbar \"Nario profilis\"");
            _app.WaitFor("toolbar \"Rašyti žinutę\"");
            _app.Run(() => _app.Phone.Loop.RunFor(1500));
            _app.Run(() => _app.Phone.Execute("scroll", Console.Out));
            // The profile shows three gallery photos picked at random.
            var shown = Regex.Match(_app.Show(), "720x720/galerija/g/r/5/(gr5[a-z0-9]+)").Groups[1].Value;
            _TapItem("720x720/galerija/g/r/5/" + shown);
            _app.WaitFor("== PhotoCarouselItemPage");
            // The carousel opens on the fhd version of the same photo.
            _app.WaitFor("galerija/g/r/5/fhd_" + shown);
            _Back();

            // Going back leads to the album carousel, on its first photo.
            _app.WaitFor("galerija/g/r/5/fhd_gr5a01");
            _TapAt("image ico_zoom_in_white.png");
            _app.WaitFor("== PhotoZoomPage");
            _Back();
            _TapAt("image ico_message_white.png");
            _app.WaitFor("ListItemView \"Jonas");
        }
    }
}
