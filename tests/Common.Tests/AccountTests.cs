using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Common.Tests
{
    /// <summary>
    /// My profile and its forms (issue 16: H1-H9, H14) against the server stand-in. Only Jonas
    /// (100007) is changed, and each test puts back what it changed.
    /// </summary>
    [Collection("App")]
    public class AccountTests
    {
        private readonly AppFixture _app;

        public AccountTests(AppFixture app)
        {
            _app = app;
        }

        private global::Server.Member _Jonas => _app.Server.Services.GetRequiredService<global::Server.Store>().Find(100007);

        /// <summary>
        /// Jonas opens his profile from the menu header; the screen then.
        /// </summary>
        private string _MyProfile()
        {
            _app.SignedIn("jonas@example.com", "jonas1234");
            _app.Tap("tab \"Meniu\"");
            _app.Tap("label \"Jonas\"");
            return _app.WaitFor("Grid \"Pagrindiniai duomenys\"");
        }

        /// <summary>
        /// Runs the test's steps on Jonas, then puts back his seeded values.
        /// </summary>
        private void _OnJonas(Action steps)
        {
            var jonas = _Jonas;
            var (name, age, city, cityId, complete) = (jonas.Name, jonas.Age, jonas.City, jonas.CityId, jonas.ProfileComplete);
            var (tags, properties, birthday) = (jonas.Tags.ToList(), new Dictionary<string, int>(jonas.Properties), jonas.Birthday);
            try
            {
                steps();
            }
            finally
            {
                (jonas.Name, jonas.Age, jonas.City, jonas.CityId, jonas.ProfileComplete, jonas.Birthday) = (name, age, city, cityId, complete, birthday);
                (jonas.Tags, jonas.Properties, jonas.RealName, jonas.Nickname, jonas.Show, jonas.BirthDate) = (tags, properties, null, string.Empty, 1, null);
                (jonas.About, jonas.Domina, jonas.OtherInfo) = (string.Empty, null, new Dictionary<string, string>());
            }
        }

        [Fact]
        public void Interested_NoneChosenIsRefused_ThenTheAnswerIsSavedAndItsBadgeGoes()
        {
            _OnJonas(() =>
            {
                Assert.Contains("Grid \"Su kuo noriu susipažinti Užpildyk\"", _MyProfile());
                _app.Tap("Grid \"Su kuo noriu susipažinti");
                _app.WaitFor("label \"Ilgalaikiai santykiai\"");
                // His one choice off: the code refuses the save.
                _app.Tap("switch on");
                Assert.Contains("Klaida! Pažymėk, kokios pažintys domina.", _app.Tap("button \"Išsaugoti\""));
                _app.Answer("Gerai");
                _app.Requests.Clear();
                _app.Type("editor", "Ieškau draugės pasivaikščiojimams.");
                _app.Tap("label \"Draugystė\"");
                Assert.Contains("Pakeitimai išsaugoti", _app.Tap("button \"Išsaugoti\""));
                _app.Answer("Gerai");
                Assert.Contains("Grid \"Su kuo noriu susipažinti\"", _app.WaitFor("Grid \"Su kuo noriu susipažinti\""));
                Assert.Equal(new List<int> { 13 }, _Jonas.Domina);
            });
        }
    }
}
