using System;
using System.IO;
using Xunit;
using Xunit.Abstractions;

namespace Common.Tests
{
    [Collection("App")]
    public class ScratchTests
    {
        private readonly AppFixture _app;
        public ScratchTests(AppFixture app) { _app = app; }

        [Fact]
        public void Explore()
        {
            var log = new StringWriter();
            log.WriteLine(_app.Show());
            log.WriteLine(_app.Tap("button \"Prisijungti\""));
            _app.Type("entry \"El. paštas\"", "rasa@example.com");
            _app.Type("entry \"Slaptažodis\"", "rasa1234");
            log.WriteLine(_app.Tap("button \"Prisijungti\""));
            _app.Run(() => _app.Phone.Settle(2000));
            log.WriteLine(_app.Show());
            log.WriteLine(_app.Run(() => { var p = (Xamarin.Forms.ContentPage)Host.Screen.TopPage(); var inner = ((Xamarin.Forms.StackLayout)((Xamarin.Forms.StackLayout)p.Content).Children[0]).Children[0]; return inner.GetType().FullName + " " + System.Environment.StackTrace; }));
            File.WriteAllText("/tmp/apptests/explore.txt", log.ToString());
        }
    }
}
