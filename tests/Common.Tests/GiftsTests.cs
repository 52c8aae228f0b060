/*
 * Drives the signed-in app through sending gifts, the message thread's cards and toolbar, and the
 * cards in the conversations list, then checks the results in the server's JSON using another
 * member's cookies. Each step taps a target found in the screen's text dump and waits for text to
 * appear before the next step. _TapAbove finds a tap target in that dump. _Link and _Thread open
 * pages by deep link, and GetWithCookies reads the server's data as a given id and ident. All
 * tests drive one app and one server, so credits, blocks and hidden threads left by one test are
 * seen by later ones.
 */
using System;
using System.Linq;
using Common.Models;
using Xunit;

namespace Common.Tests
{
    /// <summary>
    /// Gifts and the thread's cards and toolbar.
    /// Jonas (credits and a free gift) gives to Mantas; Eglė's credits buy gifts for herself.
    /// </summary>
    [Collection("App")]
    public class GiftsTests
    {
        /// <summary>
        /// The "App" collection fixture is shared by every test class in that collection, so xUnit
        /// runs them one at a time against the same app and server.
        /// </summary>
        private readonly AppFixture _app;

        public GiftsTests(AppFixture app)
        {
            _app = app;
        }

        /// <summary>
        /// Taps the nearest line with "kind" above the line with the text: a list item (a gift
        /// group or a gift) by its title, an action of the thread's form by its icon.
        /// </summary>
        private void _TapAbove(string text, string kind = " item") => _app.Run(() =>
        {
            var lines = _app.WaitFor(text).Split('\n').ToList();
            // Keeps only the lines before the first one containing the text, then takes the last
            // of those that contains the kind, which is the nearest entry above. If the text never
            // appears, FindIndex gives -1, Take yields nothing and Last throws. Last also throws
            // when no line above has the kind.
            var line = lines.Take(lines.FindIndex(x => x.Contains(text))).Last(x => x.Contains(kind));
            // Each dump line starts with its target number in the first three characters, so
            // Substring and Trim leave only the number; a line beginning " 12" gives target 12.
            _app.Phone.Tap(_app.Phone.Screen.Target(int.Parse(line.Substring(0, 3).Trim())));
            // Settle lets the app handle the tap before the next step reads the screen.
            _app.Phone.Settle();
        });

        /// <summary>
        /// Gift groups and gifts are list items whose title label sits below the item's own line,
        /// so the item line nearest above the label is the one tapped.
        /// </summary>
        private void _TapItem(string title) => _TapAbove($"label \"{title}\"");

        /// <summary>
        /// Runs the phone's link command and returns what it printed, so a deep link opens its page
        /// the way a tapped link would.
        /// </summary>
        private string _Link(string link) => _app.Printed(() => _app.Run(() => _app.Phone.Execute("link " + link, System.Console.Out)));

        #region Gifts

        [Fact]
        public void Gift_FromAProfile_TheFreeGiftGoes_TheReceiverSeesItInProfileAndThread()
        {
            _app.SignedIn("jonas@example.com", "jonas1234");
            _app.Tap("tab \"Nariai\"");
            _app.Tap("tab \"Visi\"");
            _app.Tap("StackLayout \"Mantas, 41\"");
            _app.WaitFor("toolbar \"Rašyti žinutę\"");
            // The gift button lies below the first screen of the profile, and scrolling brings it
            // into the dump before it is tapped.
            _app.Run(() => _app.Phone.Execute("scroll", System.Console.Out));
            _app.Tap("StackLayout \"Dovanoti\"");
            _TapItem("Gėlės");
            _TapItem("Rožė");
            // The free-gift count of 1 must show before sending, so this send uses the free gift.
            _app.WaitFor("label \"Turi nemokamų dovanų: 1\"");
            _app.Type("entry \"Parašyk žinutę...\"", "Sveikas, Mantai");
            _app.Tap("button \"Dovanoti\"");
            _app.WaitFor("Dovana išsiųsta!");
            _app.Answer("Gerai");

            // The receiver's side is checked on the server only: IdentOf gets the ident, and both
            // GETs carry member 100004's id and ident as cookies.
            var mantas = _app.IdentOf("mantas@example.com", "mantas1234");
            Assert.Contains("\"Title\":\"Rožė\"", _app.GetWithCookies("/account/index", "100004", mantas));
            // The thread with the sender, 100007, must now hold a message with attachment type 4.
            Assert.Contains("\"AttachmentType\":4", _app.GetWithCookies("/messages/profile?id=100007", "100004", mantas));
        }

        [Fact]
        public void GiftFromAThread_WithoutCredits_OffersToBuyThem()
        {
            _app.SignedIn("rasa@example.com", "rasa1234");
            // Opens the thread with member 100007 by deep link instead of going through the
            // profile.
            _Link("dr://messages/profile?id=100007");
            // The gift action is an ActionView with no label of its own, so it is found as the
            // action nearest above its gift icon.
            _TapAbove("image ico_gift.png", "ActionView");
            _TapItem("Gėlės");
            _TapItem("Rožė");
            // This member sees the gift's price instead of a free-gift count, and sending must end
            // in the not-enough-credits alert.
            _app.WaitFor("label \"Dovanos kaina - 20 kreditų\"");
            _app.Tap("button \"Dovanoti\"");
            _app.WaitFor("Tavo sąskaitoje yra nepakankamai kreditų.");
            // Choosing to buy in the alert must lead to the credits page.
            _app.Answer("Pirkti kreditų");
            _app.WaitFor("== CreditsPage \"Pirkti kreditų\"");
        }

        [Fact]
        public void SendGift_FreeGiftsFirst_ThenCredits_ASpecialOneOnlyForCredits()
        {
            // Runs on the server only: member 100008's cookies serve as the sender, and 100008 is
            // also the receiver.
            var egle = _app.IdentOf("egle@example.com", "egle1234");
            // Each call sends one gift by id, with empty text, and returns the raw answer.
            string Send(long gift) => _app.GetWithCookies($"/gifts/sendgift?memberId=100008&giftId={gift}&text=", "100008", egle);

            // Order matters, because each accepted send lowers the free gifts or credits that the
            // next call sees. Gift 99 gets an error answer. Gift 21 is refused for credits while
            // the free gift is still unused. Gift 12 uses the free gift, so the count reads 0.
            // Gift 11 is paid with credits. Gift 12 again finds neither.
            Assert.Contains("Klaida!", Send(99));
            Assert.Contains("nepakanka kreditų", Send(21));
            Assert.Contains("Dovana išsiųsta!", Send(12));
            Assert.Contains("\"Data\":\"0\"", _app.GetWithCookies("/gifts/freegiftscount", "100008", egle));
            Assert.Contains("Dovana išsiųsta!", Send(11));
            Assert.Contains("nepakanka kreditų", Send(12));
            var account = _app.GetWithCookies("/account/index", "100008", egle);
            // After the paid send the balance is 0 credits, and the received gift's title appears
            // on the same account's page.
            Assert.Contains("\"Credits\":0", account);
            Assert.Contains("\"Title\":\"Rožė\"", account);
        }

        [Fact]
        public void AMembersQuiz_AndInTheSeasonTheirChristmasTree_OpenTheirWebPages()
        {
            _app.SignedIn("rasa@example.com", "rasa1234");
            // Her profile by its address: who is online (first in "Visi") depends on the tests before.
            _Link("https://www.valdetec.lt/nariai/narys/100008/");
            _app.WaitFor("toolbar \"Rašyti žinutę\"");
            // The question icon opens the member's quiz in the web view, and the page's title
            // carries its path with the member's id.
            _app.Tap("image ico_question_circle_white.png");
            _app.WaitFor("title \"membertests/solve/100008\"");
            _app.Run(() => _app.Phone.Execute("back", System.Console.Out));
            // Back returns to the profile, and the scroll brings the Christmas-tree card into the
            // dump so it can be tapped.
            _app.Run(() => _app.Phone.Execute("scroll", System.Console.Out));
            _app.Tap("StackLayout \"Papuošk šio nario Kalėdų eglutę!");
            _app.WaitFor("title \"kaledos/narys/100008\"");
        }

        #endregion

        #region The thread's cards and toolbar

        /// <summary>
        /// Opens a thread by deep link and blocks until the given text shows, so the caller works
        /// on a loaded thread rather than an empty page.
        /// </summary>
        private void _Thread(string id, string waitFor)
        {
            _Link("dr://messages/profile?id=" + id);
            _app.WaitFor(waitFor);
        }

        [Fact]
        public void Toolbar_TheVipBannerCloses_TheReadReceiptAsksForVip_HideArchivesTheThread()
        {
            _app.SignedIn("jonas@example.com", "jonas1234");
            _Thread("100008", "Deja, bet tavo išsiųsta žinutė liks neperskaityta");
            // The first open shows the VIP banner whose text was waited for, and its cancel image
            // closes it.
            _app.Tap("image ico_cancel.png");
            _app.Run(() => _app.Phone.Execute("back", System.Console.Out));
            // After back and a reopen, the read-receipt card shows and the banner does not, so the
            // banner stays closed across opens.
            _Thread("100008", "Nori sužinoti ar tavo žinutę jau perskaitė?");
            Assert.DoesNotContain("Deja, bet tavo", _app.Show());
            _app.Tap("button \"Sužinoti\"");
            _app.WaitFor("Tapk VIP ir sužinok ar tavo žinutę perskaitė!");
            _app.Tap("button \"Tapk VIP nariu!\"");
            _app.WaitFor("== VipPage \"Tapk VIP nariu!\"");
            _app.Run(() => _app.Phone.Execute("back", System.Console.Out));

            // The delete toolbar item shows that the thread's page is back after the VIP page
            // before hide is tapped.
            _app.WaitFor("toolbar \"Trinti susirašinėjimą\"");
            _app.Tap("toolbar \"Slėpti susirašinėjimą\"");
            _app.WaitFor("== MainPage");
            var jonas = _app.IdentOf("jonas@example.com", "jonas1234");
            // Read with 100007's cookies, the hidden thread has left the normal list and shows in
            // the archive list (archyvas=1).
            Assert.DoesNotContain("Eglė", _app.GetWithCookies("/messages/indexv2", "100007", jonas));
            Assert.Contains("Eglė", _app.GetWithCookies("/messages/indexv2?archyvas=1", "100007", jonas));
        }

        [Fact]
        public void Toolbar_BlockWithoutReport_ClosesTheThread_ItsNoticeUnblocks()
        {
            _app.SignedIn("mantas@example.com", "mantas1234");
            _Thread("100008", "toolbar \"Blokuoti ir pranešti\"");
            _app.Tap("toolbar \"Blokuoti ir pranešti\"");
            // Choosing to block without a report leads to a second "Blokuoti" button, which is
            // tapped only after the phone's loop has run for 1100 ms.
            _app.Tap("button \"Blokuoti nepranešant\"");
            _app.Run(() => _app.Phone.Loop.RunFor(1100));
            _app.Tap("button \"Blokuoti\"");
            _app.WaitFor("== MainPage");
            // Reopening the blocked thread shows the blocked notice. Its unblock button brings the
            // earlier messages back and no unblock button is left.
            _Thread("100008", "Narys įtrauktas į blokuojamų asmenų sąrašą.");
            _app.Tap("button \"Atblokuoti\"");
            _app.WaitFor("ListItemView \"Labas, gražuole!");
            Assert.DoesNotContain("Atblokuoti", _app.Show());
        }

        [Fact]
        public void FirstMessageButtons_LabasAnswers_NesudominoRefusesAndCloses()
        {
            _app.SignedIn("egle@example.com", "egle1234");
            _Thread("100004", "Frame \"Labas!\"");
            // The first-message "Labas!" frame opens a confirmation, and its button sends the
            // greeting.
            _app.Tap("Frame \"Labas!\"");
            _app.WaitFor("Paspaudus šį mygtuką nariui bus išsiųsta žinutė");
            _app.Tap("button \"Labas!\"");
            _app.WaitFor("ListItemView \"Labas! Nusiųsta\"");
            // Once the greeting is sent, the thread no longer offers the "Nesudomino" choice.
            Assert.DoesNotContain("Frame \"Nesudomino\"", _app.Show());

            _app.Run(() => _app.Phone.Execute("back", System.Console.Out));
            _Thread("100003", "Frame \"Nesudomino\"");
            // In a second thread, with 100003, the refusal's confirmation warns that the
            // conversation will be deleted, and confirming it returns to the main page.
            _app.Tap("Frame \"Nesudomino\"");
            _app.WaitFor("Pokalbis bus ištrintas");
            _app.Tap("button \"Nesudomino\"");
            _app.WaitFor("== MainPage");

            var ieva = _app.IdentOf("ieva@example.com", "ieva1234");
            // Seen from 100003's side, the thread with 100008 carries DontWantToCommunicateId 4,
            // and a message sent to 100008 returns null data.
            Assert.Contains("\"DontWantToCommunicateId\":4", _app.GetWithCookies("/messages/profile?id=100008", "100003", ieva));
            Assert.Contains("\"Data\":null", _app.GetWithCookies("/messages/send?id=100008&message=Labas", "100003", ieva));
        }

        [Fact]
        public void FirstMessageIdea_FromTheMembersProfile_IntoTheEditorOnlyForVip()
        {
            _app.SignedIn("rasa@example.com", "rasa1234");
            _Thread("100004", "image ico_chat_star.png");
            // The idea action is found like the gift action: the ActionView nearest above its star
            // icon.
            _TapAbove("image ico_chat_star.png", "ActionView");
            _app.Tap("button \"Gauti žinutės idėją\"");
            // For this account the idea shows in the dialog next to a VIP offer, and that button
            // leads to the VIP page.
            _app.WaitFor("Labas, Mantas! Matau, kad tau patinka krepšinis.");
            _app.Tap("button \"Tapk VIP nariu!\"");
            _app.WaitFor("== VipPage \"Tapk VIP nariu!\"");

            // A second account signs in over the first. For it, the same button writes the idea
            // straight into the message editor.
            _app.SignedIn("greta@example.com", "greta1234");
            _Thread("100007", "image ico_chat_star.png");
            _TapAbove("image ico_chat_star.png", "ActionView");
            _app.Tap("button \"Gauti žinutės idėją\"");
            _app.WaitFor("editor \"Rašyti žinutę\" = \"Labas, Jonas! Matau, kad tau patinka kulinarija.");
        }

        [Fact]
        public void Cards_AGameButton_TheConversationRated_AWrongProfanityFlagReported_TheFriendInvitationConfirmed()
        {
            _app.SignedIn("egle@example.com", "egle1234");
            _Thread("100002", "Ši žinutė gali turėti neigiamo turinio.");
            // The game buttons open a game aimed at Tomas.
            _app.Tap("StackLayout \"Merginų norai\"");
            // The game page's dump must carry ads id 1662 and the thread partner's id 100002.
            Assert.Contains("ads_id=1662&id=100002", _app.WaitFor("== WouldLikeGamePage"));
            _app.Run(() => _app.Phone.Execute("back", System.Console.Out));
            // Tapping the "Draugiškas" grid rates the conversation, after which the partner's
            // profile has no rating button (null).
            _app.Tap("Grid \"Draugiškas\"");
            var egle = _app.IdentOf("egle@example.com", "egle1234");
            _app.WaitFor("Ši žinutė");
            Assert.Contains("\"RateConversationButton\":null", _app.GetWithCookies("/members/profile?id=100002", "100008", egle));

            // Shows the message hidden behind the profanity card, then reports its flag as wrong.
            // The only check is that a reportprofanity request went out.
            _app.Tap("button \"Parodyti žinutę\"");
            _app.WaitFor("Tu visai ne kvailė, tu labai protinga!");
            _app.Tap("button \"Pranešti apie klaidingą įvertinimą\"");
            Assert.Contains(_app.Requests, x => x.StartsWith("/messages/reportprofanity"));

            // Confirming the friend invitation makes 100002's profile data name 100008 as a
            // friend, and the profanity card's text leaves the screen.
            _app.Tap("button \"Patvirtinti\"");
            _app.WaitFor("Kvietimas draugauti priimtas!");
            var tomas = _app.IdentOf("tomas@example.com", "tomas1234");
            Assert.Contains("\"IsFriend\":true", _app.GetWithCookies("/members/profile?id=100008", "100002", tomas));
            Assert.DoesNotContain("neigiamo", _app.Show());
        }

        [Fact]
        public void ListCards_EroClubOpensAuthorisedInTheBrowser_TheSuggestionsLinkOpens_ThenHidden()
        {
            _app.SignedIn("jonas@example.com", "jonas1234");
            _app.Tap("tab \"Žinutės\"");
            _app.Tap("tab \"Susirašinėjimai\"");
            _app.WaitFor("EroClubCellView \"ERO Erotikos klubas");
            // Tapping the ero-club card prints the device's external-browser launch of the
            // server's redirect address, and the card then leaves the list.
            Assert.Contains("[device] browser (External): " + _app.ServerUrl + "/account/redirect/encoded", _app.Printed(() => _app.Tap("EroClubCellView")));
            Assert.DoesNotContain("EroClubCellView", _app.Show());

            // The suggestion card opens the online members' page.
            _app.Tap("CustomSuggestionCellView \"Draugai prisijungę");
            _app.WaitFor("== OnlinePage \"Prisijungę\"");
            _app.Run(() => _app.Phone.Execute("back", System.Console.Out));
            // The ero-club card is gone: the first close is the suggestion's.
            _app.WaitFor("CustomSuggestionCellView");
            _app.Tap("image ico_cancel_white");
            // Settle runs pending work, so the server's list is read only after the close has been
            // handled.
            _app.Run(() => _app.Phone.Settle());
            var jonas = _app.IdentOf("jonas@example.com", "jonas1234");
            Assert.Contains("\"CustomSuggestion\":null", _app.GetWithCookies("/messages/indexv2", "100007", jonas));
        }

        #endregion
    }
}
