using System.Linq;
using Common.Models.Route;
using Common.Models.Service;
using Xunit;

namespace Common.Tests
{
    /// <summary>
    /// MessageModel against the server stand-in, as the message pages call it.
    /// </summary>
    [Collection("App")]
    public class MessageModelTests
    {
        private readonly AppFixture _app;

        public MessageModelTests(AppFixture app)
        {
            _app = app;
        }

        [Fact]
        public void NewestThreadId_AnswersTheThreadTheChatsPageComparesWith()
        {
            _app.SignedIn("rasa@example.com", "rasa1234");
            // As Messages.BasePage.Updatable asks: with the saved message filter.
            var filter = Router.Filter("Message").Set("prisijunge", "1");
            var before = filter.ToList();

            _app.Requests.Clear();
            var answer = _app.Run(() => _app.Await(MessageModel.NewestThreadId(filter)));

            Assert.Contains(_app.Requests, x => x.StartsWith("/messages/newestthreadid?") && x.Contains("prisijunge=1"));
            // Thread 1001 is Rasa's with Tomas (the seed's first pair), whose last message is her
            // newest; the container carries the signed-in member.
            Assert.Equal("1001", answer.Data);
            Assert.Equal(100001, answer.User.Id);
            Assert.Equal(before, filter.ToList());
        }
    }
}
