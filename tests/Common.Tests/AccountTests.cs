using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Common.Tests
{
    /// <summary>
    /// My profile and its forms against the server stand-in. Only Jonas
    /// (100007) is changed, and each test puts back what it changed.
    /// </summary>
    [Collection("App")]
    public class AccountTests
    {
        /// <summary>
        /// One fixture is shared by every class in the xUnit "App" collection, so the phone, the
        /// signed-in user and the server's store carry over from test to test. That is why each
        /// test puts back what it changes.
        /// </summary>
        private readonly AppFixture _app;

        public AccountTests(AppFixture app)
        {
            _app = app;
        }

        /// <summary>
        /// This reads the server's live record from the Store in the fixture's service provider.
        /// Asserts see what the app's requests changed, and setting a field here changes what the
        /// server answers.
        /// </summary>
        private global::Server.Member _Jonas => _app.Server.Services.GetRequiredService<global::Server.Store>().Find(100007);

        /// <summary>
        /// Jonas opens his profile from the menu header; the screen then.
        /// </summary>
        private string _MyProfile()
        {
            _app.SignedIn("jonas@example.com", "jonas1234");
            _app.Tap("tab \"Meniu\"");
            _app.Tap("label \"Jonas\"");
            // The profile counts as open once the "Pagrindiniai duomenys" grid is on screen.
            return _app.WaitFor("Grid \"Pagrindiniai duomenys\"");
        }

        /// <summary>
        /// Runs the test's steps on Jonas, then puts back his seeded values.
        /// </summary>
        private void _OnJonas(Action steps)
        {
            var jonas = _Jonas;
            // Only these fields are copied. The other fields the forms can set are put back in the
            // finally as fixed values, which are taken to be Jonas's seeded ones.
            var (name, age, city, cityId, complete) = (jonas.Name, jonas.Age, jonas.City, jonas.CityId, jonas.ProfileComplete);
            // Tags and photos are copied into new lists and Properties into a new dictionary, so
            // changes the server makes to the live collections leave the copy as it was.
            var (tags, properties, birthday, photos) = (jonas.Tags.ToList(), new Dictionary<string, int>(jonas.Properties), jonas.Birthday, jonas.Photos.ToList());
            try
            {
                steps();
            }
            finally
            {
                (jonas.Name, jonas.Age, jonas.City, jonas.CityId, jonas.ProfileComplete, jonas.Birthday) = (name, age, city, cityId, complete, birthday);
                (jonas.Tags, jonas.Properties, jonas.RealName, jonas.Nickname, jonas.Show, jonas.BirthDate) = (tags, properties, null, string.Empty, 1, null);
                (jonas.About, jonas.Domina, jonas.OtherInfo, jonas.Photos) = (string.Empty, null, new Dictionary<string, string>(), photos);
                (jonas.PhotoVerified, jonas.VerifyPose) = (false, 0);
                // Clearing the variable stops a PNG chosen by _PhotoOfSize from reaching the
                // camera and gallery in later tests.
                Environment.SetEnvironmentVariable(Plugin.Media.CrossMedia.PhotoVariable, null);
            }
        }

        /// <summary>
        /// Jonas opens the shortcut of his profile; the screen once its page is on it.
        /// </summary>
        private string _Shortcut(string shortcut, string page)
        {
            _MyProfile();
            // The closing quote is left off, so the grid's text only has to start with the
            // shortcut, and a badge such as "Užpildyk" may follow it.
            _app.Tap($"Grid \"{shortcut}");
            return _app.WaitFor($"== {page}");
        }

        /// <summary>
        /// "Išsaugoti": the server's notice, answered.
        /// </summary>
        private void _Save(string notice = "Pakeitimai išsaugoti")
        {
            // Tap returns the screen after the tap, which must show the notice. Answering "Gerai"
            // closes the alert so the next step starts from the page.
            Assert.Contains(notice, _app.Tap("button \"Išsaugoti\""));
            _app.Answer("Gerai");
        }

        /// <summary>
        /// The 1000 ms guard of the profile's buttons passes.
        /// </summary>
        private void _Pause() => _app.Run(() => _app.Phone.Loop.RunFor(1000));

        /// <summary>
        /// Runs a raw phone command such as "back", "scroll", "link …" or "push …", lets the phone
        /// settle, and returns the screen as text.
        /// </summary>
        private string _Execute(string command) => _app.Run(() =>
        {
            _app.Phone.Execute(command, Console.Out);
            _app.Phone.Settle();
            return _app.Show();
        });

        [Fact]
        public void MyProfile_BadgesWhereDataIsMissing_AccountPageReloadRefreshesThem()
        {
            _OnJonas(() =>
            {
                var screen = _MyProfile();
                // Jonas has no "about me" and no other info; he has an interest.
                Assert.Contains("Grid \"Su kuo noriu susipažinti Užpildyk\"", screen);
                Assert.Contains("Grid \"Papildoma informacija Užpildyk\"", screen);
                Assert.Contains("Grid \"Pomėgiai\"", screen);
                // The profile page is loaded from /account/index.
                Assert.Contains(_app.Requests, x => x.StartsWith("/account/index?"));

                // Changing the server record alone does not redraw the page. SetAccountPageReload
                // makes the app fetch the profile again, and the grid losing its "Užpildyk" badge
                // (matched here with its closing quote) shows that it did.
                _Jonas.OtherInfo["Music"] = "Džiazas";
                _app.Run(() => Models.Messaging.SetAccountPageReload());
                _app.WaitFor("Grid \"Papildoma informacija\"");
            });
        }

        [Fact]
        public void Edit_ANicknameShownWithoutOne_IsRefused_ThenTheMenuAndOthersSeeTheChange()
        {
            _OnJonas(() =>
            {
                _Shortcut("Pagrindiniai duomenys", "EditPage");
                // Part of a town name brings up suggestions. The one tapped becomes the city,
                // which the save sends as CityId=2.
                _app.Type("entry \"Vietovė\"", "Kaun");
                _app.WaitFor("Grid \"Kaunas, Kauno apskr., Lietuva\"");
                _app.Tap("Grid \"Kaunas, Kauno apskr., Lietuva\"");
                // Choosing to show a nickname while the nickname entry is still empty makes the
                // save refuse.
                _app.Type("picker \"\" = \"Vardą\"", "Pseudonimą");
                _Save("Klaida! Nurodykite pseudonimą");

                // The entry with no label and no value is the nickname. The twelve-option picker
                // is sent as Month=5, and the nickname choice is sent as Show=2.
                _app.Type("entry \"\" = \"\"", "Jonukas");
                _app.Type("picker \"\" = \"1\" of [\"1\", \"2\", \"3\", \"4\", \"5\", \"6\", \"7\", \"8\", \"9\", \"10\", \"11\", \"12\"]", "5");
                // Cleared so that the assert below sees only this save's request.
                _app.Requests.Clear();
                Assert.Contains("Pakeitimai išsaugoti", _app.Tap("button \"Išsaugoti\""));
                Assert.Contains(_app.Requests, x => x.StartsWith("/account/edit?") && x.Contains("CityId=2") && x.Contains("Show=2") && x.Contains("Month=5"));
                _app.Answer("Gerai");

                _Execute("back");
                // Back on the menu, the header shows the nickname. Another member, fetching the
                // profile with Rasa's ident cookie, sees the new name and city.
                Assert.Contains("label \"Jonukas\"", _app.WaitFor("label \"Jonukas\""));
                var seen = _app.GetWithCookies("/members/profile?id=100007", "100001", _app.IdentOf("rasa@example.com", "rasa1234"));
                Assert.Contains("\"Name\":\"Jonukas\"", seen);
                Assert.Contains("\"LocationCity\":\"Kaunas\"", seen);
            });
        }

        [Fact]
        public void EditDetails_SomeLeftUnset_StaysThere_AllSet_CompletesTheProfile()
        {
            _OnJonas(() =>
            {
                _Shortcut("Daugiau apie mane", "EditDetailsPage");
                // This picker is found by its first option, and only the relationship is set
                // before the first save.
                _app.Type("picker \"\" = \"\" of [\"Vienišas(-a)\"", "Vienišas(-a)");
                _Save();
                // Details are left unset: the profile is not complete and the page stays.
                Assert.False(_Jonas.ProfileComplete);
                // The other pickers are found by the option text alone. Once every detail has a
                // value, the save completes the profile and the app returns to the profile page.
                foreach (var choice in new[] { "Neturi", "Sportiškas(-a)", "Aukštasis", "Dirba", "500–1000 €" })
                    _app.Type($"\"{choice}\"", choice);
                _Save();
                _app.WaitFor("Grid \"Pagrindiniai duomenys\"");
                Assert.True(_Jonas.ProfileComplete);
                Assert.Equal(1, _Jonas.Properties["Relationship"]);
            });
        }

        [Fact]
        public void MainInfo_AFourthDominaIsRefused_ThreeAreSaved()
        {
            _OnJonas(() =>
            {
                _app.SignedIn("jonas@example.com", "jonas1234");
                // Opening the site's address makes the app show its own MainInfoPage.
                _Execute("link https://www.valdetec.lt/account/maininfo");
                _app.WaitFor("== MainInfoPage");
                foreach (var domina in new[] { "Draugystė", "Susitikimai", "Kiti dalykai" })
                    _app.Tap($"label \"{domina}\"");
                // The taps on top of the choice already marked would make four, so the alert
                // refuses the last tap, and the save stores three ids.
                Assert.Contains("Pažymėk ne daugiau nei 3 reikšmes.", _app.Show());
                _app.Answer("Gerai");
                _Save();
                Assert.Equal(new List<int> { 15, 13, 22 }, _Jonas.Domina);
            });
        }

        [Fact]
        public void OtherInfo_TheAnswersAreSaved_AndTheProfileShowsThem()
        {
            _OnJonas(() =>
            {
                _Shortcut("Papildoma informacija", "OtherInfoPage");
                // The page's editor takes the answer, which the profile JSON fetched with Rasa's
                // cookie shows under Music.
                _app.Type("editor", "Džiazas");
                _Save();
                _app.WaitFor("Grid \"Papildoma informacija\"");
                Assert.Contains("\"Music\":\"Džiazas\"", _app.GetWithCookies("/members/profile?id=100007", "100001", _app.IdentOf("rasa@example.com", "rasa1234")));
            });
        }

        [Fact]
        public void Tags_AddedFromTheSuggestions_DeletedAfterTheConfirmation()
        {
            _OnJonas(() =>
            {
                _Shortcut("Pomėgiai", "TagsPage");
                // Jonas starts with the Kulinarija tag. Typing "kel" brings up the Kelionės
                // suggestion, and tapping it adds the tag.
                _app.WaitFor("Grid \"Kulinarija X\"");
                _app.Type("entry \"Įvesk pomėgį\"", "kel");
                _app.WaitFor("Grid \"Kelionės\"");
                _app.Tap("Grid \"Kelionės\"");
                _app.WaitFor("Grid \"Kelionės X\"");
                // Without the pause, the 1000 ms guard would swallow the tap that deletes the tag.
                _Pause();
                Assert.Contains("\"Kulinarija\": \"Ar tikrai norite ištrinti?\"", _app.Tap("Grid \"Kulinarija X\""));
                _app.Answer("Taip");
                _app.WaitFor("== TagsPage");
                Assert.Equal(new List<int> { 1 }, _Jonas.Tags);
            });
        }

        [Fact]
        public void Interested_NoneChosenIsRefused_ThenTheAnswerIsSavedAndItsBadgeGoes()
        {
            _OnJonas(() =>
            {
                _Shortcut("Su kuo noriu susipažinti", "AboutPage");
                // His one choice off: the code refuses the save.
                _app.Tap("switch on");
                _Save("Klaida! Pažymėk, kokios pažintys domina.");
                _app.Requests.Clear();
                _app.Type("editor", "Ieškau draugės pasivaikščiojimams.");
                _app.Tap("label \"Draugystė\"");
                _Save();
                Assert.Contains("Grid \"Su kuo noriu susipažinti\"", _app.WaitFor("Grid \"Su kuo noriu susipažinti\""));
                Assert.Equal(new List<int> { 13 }, _Jonas.Domina);
            });
        }

        [Fact]
        public void NotificationSound_TheSwitchTurnsItOff_ThePhonesNotificationIsSilent()
        {
            _MyProfile();
            _Execute("scroll");
            _app.WaitFor("label \"Pranešimų garsas\"");
            try
            {
                // Printed captures the console lines a command writes. The phone prints each
                // notification with "(with sound)" or "(silent)".
                Assert.Contains("(with sound)", _app.Printed(() => _Execute("push dr://friendship/online")));
                _app.Tap("switch on");
                Assert.True(Models.PropertyStorage.IsNotificationsSoundDisabled);
                Assert.Contains("NOTIFICATION dr://friendship/online (silent)", _app.Printed(() => _Execute("push dr://friendship/online")));
            }
            finally
            {
                // The setting lives in the app's PropertyStorage, not in Jonas's record, so
                // _OnJonas would not restore it. This finally does.
                Models.PropertyStorage.IsNotificationsSoundDisabled = false;
            }
        }

        /// <summary>
        /// The phone's camera and gallery give a blank PNG (or one of the colour) of the size from now on.
        /// </summary>
        private static void _PhotoOfSize(int width, int height, uint colour = 0)
        {
            // The file name carries the size and colour, so photos of different sizes get
            // different files. In SKColor's ARGB, 0 is transparent black and 0xFFFF0000 is opaque
            // red.
            var photo = Path.Combine(Path.GetTempPath(), $"account-{width}x{height}-{colour:x}.png");
            using (var bitmap = new SkiaSharp.SKBitmap(width, height))
            {
                bitmap.Erase(new SkiaSharp.SKColor(colour));
                using var data = bitmap.Encode(SkiaSharp.SKEncodedImageFormat.Png, 100);
                File.WriteAllBytes(photo, data.ToArray());
            }
            Environment.SetEnvironmentVariable(Plugin.Media.CrossMedia.PhotoVariable, photo);
        }

        /// <summary>
        /// My profile's photo button, then the sheet's choice.
        /// </summary>
        private string _PhotoSheet(string choice)
        {
            // The photo button sits behind the same guard, so each use waits first. Answer then
            // picks the sheet's choice.
            _Pause();
            _app.Tap("image ico_crop_circle_white.png");
            return _app.Answer(choice);
        }

        /// <summary>
        /// The saved alert answered, the profile back with Jonas's uploaded photo first.
        /// </summary>
        private void _PhotoSaved()
        {
            Assert.Contains("\"Profilio nuotrauka išsaugota.\"", _app.WaitFor("ALERT"));
            _app.Answer("Gerai");
            // Uploading and cropping can take a while, so this wait allows 15000 ms.
            _app.WaitFor("Grid \"Pagrindiniai duomenys\"", 15000);
            // The stored name is "jo", the member id, "u" and a number, for example jo100007u3.
            Assert.Matches("^jo100007u\\d+$", _Jonas.Photos[0]);
        }

        [Fact]
        public void ProfilePhoto_TooSmallIsRefused_CroppedByHandAndTurned_ThenDeleted_TheMenuOffersOne()
        {
            _OnJonas(() =>
            {
                _MyProfile();
                // A 300x400 photo is below the 500x750 minimum, so the camera's photo is refused.
                _PhotoOfSize(300, 400);
                Assert.Contains("Nuotrauka turi būti ne mažesnio kaip 500x750 taškų formato.", _PhotoSheet("Fotografuoti"));
                _app.Answer("Gerai");

                // An 800x1000 photo is large enough. It is cropped by hand, turned once, then
                // saved.
                _PhotoOfSize(800, 1000);
                _PhotoSheet("Fotografuoti");
                _app.Tap("button \"Noriu iškirpti pats\"");
                _app.Tap("button \"Pasukti\"");
                _app.Tap("button \"Kirpti\"");
                _PhotoSaved();

                _PhotoSheet("Trinti");
                _app.Answer("Taip");
                _app.WaitFor("button \"Pridėti nuotrauką\"");
                Assert.Empty(_Jonas.Photos);
                // Without a photo the menu offers to upload one.
                _app.Run(() => _app.Phone.Execute("back", Console.Out));
                // With no opening quote, the text only has to end with "dėmesio! Įkelti dabar".
                _app.Tap("dėmesio! Įkelti dabar\"");
                Assert.Contains("answer \"Fotografuoti\"", _app.WaitFor("ACTION SHEET"));
                _app.Answer("Uždaryti");
            });
        }

        [Fact]
        public void ProfilePhoto_TheUploadedPhotoIsServedAtItsAddress_AtTheAskedSize()
        {
            _OnJonas(() =>
            {
                _MyProfile();
                // The photo is opaque red so that the served crop can be told from the grey
                // placeholder.
                _PhotoOfSize(600, 900, 0xFFFF0000);
                _PhotoSheet("Įkelti nuotrauką");
                _app.Tap("image StreamImageSource");
                _PhotoSaved();
                // /crop/300x100/ asks the server for that size, and the pixel checked below is the
                // centre of the crop.
                var address = $"{_app.ServerUrl}/crop/300x100/nuotraukos/dideles/jo/{_Jonas.Photos[0]}";
                using var photo = SkiaSharp.SKBitmap.Decode(new System.Net.Http.HttpClient().GetByteArrayAsync(address).GetAwaiter().GetResult());
                Assert.Equal((300, 100), (photo.Width, photo.Height));
                // Red, not the grey placeholder.
                Assert.True(photo.GetPixel(150, 50).Red > 200 && photo.GetPixel(150, 50).Green < 80);
            });
        }

        [Fact]
        public void ProfilePhoto_PickedFromMyGallery_ItsSuggestedCropIsSaved()
        {
            _OnJonas(() =>
            {
                _MyProfile();
                // The gallery page lists items. Tapping one and then its suggested crop saves it
                // without cropping by hand.
                _PhotoSheet("Pasirinkti iš fotogalerijos");
                _app.WaitFor("== ProfilePhotoPage");
                _app.Tap("item");
                _app.Tap("image StreamImageSource");
                _PhotoSaved();
            });
        }

        [Fact]
        public void ProfilePhoto_ALandscapePhotoHasNoFace_TheTipsShowAndItIsDiscarded()
        {
            _OnJonas(() =>
            {
                _MyProfile();
                // A 1000x800 photo is landscape. The app shows the face tips and asks the server
                // to discard the upload, which leaves no UploadedPhoto.
                _PhotoOfSize(1000, 800);
                _app.Requests.Clear();
                _PhotoSheet("Įkelti nuotrauką");
                _app.WaitFor("label \"Įkelk nuotrauką su veidu\"");
                Assert.Contains(_app.Requests, x => x.StartsWith("/account/discarduncroppedphoto?"));
                Assert.Null(_Jonas.UploadedPhoto);
                _app.Tap("button \"Atgal\"");
            });
        }

        [Fact]
        public void Verify_ALandscapeSelfieFails_APortraitOneInThePoseVerifiesThePhoto()
        {
            _OnJonas(() =>
            {
                _MyProfile();
                _Pause();
                _app.Tap("image ico_verify_circle_white.png");
                _app.WaitFor("image verify_pose_male_1.jpg");
                // The help opens in the web view, titled with the page's path, and back returns to
                // the pose.
                _app.Tap("Kas yra nuotraukos patvirtinimas?");
                _app.WaitFor("title \"verify/whatisphotoverification\"");
                _Execute("back");

                // A landscape selfie does not match the main photo. The portrait retry below
                // verifies the photo.
                _PhotoOfSize(1000, 800);
                _app.Tap("button \"Fotografuoti\"");
                _app.Tap("button \"Taip, patvirtinti\"");
                _app.WaitFor("label \"Veidas nesutampa su pagrindine nuotrauka\"");
                Assert.False(_Jonas.PhotoVerified);

                _PhotoOfSize(600, 900);
                _app.Tap("button \"Bandyti iš naujo\"");
                _app.Tap("button \"Taip, patvirtinti\"");
                _app.WaitFor("label \"Sveikiname tavo nuotrauka patvirtinta!\"");
                Assert.True(_Jonas.PhotoVerified);
                Assert.Contains("\"IsPhotoVerified\":true", _app.GetWithCookies("/members/profile?id=100007", "100001", _app.IdentOf("rasa@example.com", "rasa1234")));
            });
        }

        [Fact]
        public void AnIncompleteProfile_MenusPildytiOpensTheSitesForm_ItsEndShowsMyProfile()
        {
            _OnJonas(() =>
            {
                // The incomplete record is what makes the menu offer "Pildyti".
                _Jonas.ProfileComplete = false;
                _app.SignedIn("jonas@example.com", "jonas1234");
                _app.Tap("tab \"Meniu\"");
                _app.Tap("Pildyti\"");
                _app.WaitFor("title \"account/choosedetails\"");
                // Go hands the app the site's completion address, and the app answers by showing
                // the profile page.
                _app.Go("https://www.valdetec.lt/account/choosedetailscompleted");
                _app.WaitFor("Grid \"Daugiau apie mane Užpildyk\"");
            });
        }

        [Theory]
        [InlineData("10 svarbių klausimų", "membertests/mytest")]
        [InlineData("Asmenybė pagal žvaigždes", "fortuna/member")]
        public void ASitesPageFromMyProfile_OpensSignedIn(string shortcut, string path)
        {
            // The page name is empty here, so the title check below is what shows the site's page
            // opened.
            _Shortcut(shortcut, "");
            _app.WaitFor($"title \"{path}\"");
        }

        [Fact]
        public void FacebookImport_WhenTheServerEnablesIt_EndsWithTheCancelledSignIn()
        {
            _app.SignedIn("rasa@example.com", "rasa1234");
            _app.Run(() => _app.Phone.Execute("link dr://account/index", Console.Out));
            _app.WaitFor("Grid \"Įkelti nuotraukas iš Facebook\"");
            Assert.Contains("externalapplogin/facebook", _app.Printed(() => _app.Tap("Grid \"Įkelti nuotraukas iš Facebook\"")));
            Assert.Contains("== MainPage \"Rasa, 29\"", _app.Show());
        }
    }
}
