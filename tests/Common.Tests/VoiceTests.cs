using System;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using Common.Models;
using Xunit;

namespace Common.Tests
{
    /// <summary>
    /// Voice messages: Jonas records and sends through the app; Ieva's calls are
    /// made outside the app, as a second phone would make them.
    /// </summary>
    [Collection("App")]
    public class VoiceTests
    {
        private const string Record = "Grid \"Įrašyti garsą iki 03:00\"";

        private readonly AppFixture _app;

        public VoiceTests(AppFixture app)
        {
            _app = app;
        }

        [Fact]
        public void Voice_RecordedAndSent_TheOtherSidePlaysIt_SleepStopsBoth()
        {
            // The player's item lasts a minute, longer than the app takes to settle.
            Environment.SetEnvironmentVariable(MediaManager.CrossMediaManager.DurationVariable, "60");
            var ieva = _app.IdentOf("ieva@example.com", "ieva1234");
            _app.GetWithCookies("/messages/send?id=100007&message=Labas%2C%20Jonai", "100003", ieva);
            if (_app.SignedIn("jonas@example.com", "jonas1234").Contains("Ar patinka Valdetec.lt"))
                _app.Answer("Priminti vėliau");
            _Execute("link dr://messages/profile?id=100003");
            _app.WaitFor("ThreadListTextBoxView \"Labas, Jonai\"");

            // The mic action opens the recorder; the microphone records until send.
            var mic = int.Parse(_app.Show().Split('\n').First(x => x.Contains("image ico_mic.png")).Substring(0, 3).Trim());
            _Execute("tap " + (mic - 1));
            _app.Tap(Record);
            _app.Run(() => _app.Phone.Loop.RunFor(1000));
            _app.Tap("image ico_send.png");
            _app.WaitFor("ThreadListAttachmentTypeAudioView");

            // Ieva gets the audio message; its file is the recording, a WAV.
            var sent = JsonDocument.Parse(_app.GetWithCookies("/messages/profile?id=100007", "100003", ieva)).RootElement.GetProperty("Data").GetProperty("List")[0];
            Assert.Equal(30, sent.GetProperty("AttachmentType").GetInt32());
            var name = JsonSerializer.Deserialize<string[]>(sent.GetProperty("Attachment").GetString())[0];
            using var http = new HttpClient();
            var file = _app.Await(http.GetByteArrayAsync($"{_app.ServerUrl}/audio/{name[0]}/{name[1]}/{name[2]}/{name}"));
            Assert.Equal("RIFF", System.Text.Encoding.ASCII.GetString(file, 0, 4));

            // Ieva answers by voice: Jonas plays it, and sleep stops the player.
            _SendAudio(file, ieva);
            _app.WaitFor("Spustelk dukart");
            _app.Tap("image ico_play.png");
            _app.WaitFor("image ico_pause.png");
            _Execute("sleep");
            _Execute("resume");
            Assert.DoesNotContain("ico_pause.png", _app.WaitFor("image ico_play.png"));
            Environment.SetEnvironmentVariable(MediaManager.CrossMediaManager.DurationVariable, null);

            // Sleep stops a recording too: the recorder shows its record button again.
            _app.Tap(Record);
            Assert.True(_app.Run(() => AudioRecorderManager.Current.IsRecording));
            _Execute("sleep");
            _Execute("resume");
            _app.WaitFor(Record);
            Assert.False(_app.Run(() => AudioRecorderManager.Current.IsRecording));

            _Execute("back");
            _app.Forget(ieva, "100003", "100007");
        }

        [Fact]
        public void SendAudio_AnEmptyFile_IsRefused()
        {
            var ieva = _app.IdentOf("ieva@example.com", "ieva1234");
            Assert.Contains("\"Data\":null", _SendAudio(Array.Empty<byte>(), ieva));
        }

        /// <summary>
        /// Ieva sends the file to Jonas as a voice message; the server's answer.
        /// </summary>
        private string _SendAudio(byte[] file, string ieva)
        {
            using var http = new HttpClient();
            var request = new HttpRequestMessage(HttpMethod.Post, $"{_app.ServerUrl}/messages/sendaudio?id=100007")
            {
                Content = new MultipartFormDataContent { { new ByteArrayContent(file), "audio", "voice.wav" } }
            };
            request.Headers.Add("Cookie", $"CI=100003; IDENT={ieva}");
            return http.Send(request).Content.ReadAsStringAsync().GetAwaiter().GetResult();
        }

        private void _Execute(string command)
        {
            _app.Run(() =>
            {
                _app.Phone.Execute(command, Console.Out);
                _app.Phone.Settle();
            });
        }
    }
}
