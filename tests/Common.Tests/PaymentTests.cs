/*
 * Tests in-app purchases of VIP and credits end to end: member 100012 signs in, a payments deep
 * link opens the plans, a card and "Pirkti" are tapped, and her server record is read back. The
 * billing in place answers unpaid; _Paid swaps in PaidBilling, which builds each order and signs
 * it with the server's billing key, so the receipt check accepts it. _Signed and _Restore reset
 * her VIP, products and credits afterwards, since the fixture and its store are shared. Other
 * tests post to the receipt callback directly, flip the menu's footer switches and open the
 * promotion popups.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Plugin.InAppBilling;
using Xunit;

namespace Common.Tests
{
    /// <summary>
    /// VIP and credits bought in the app (M1, M3, M4): the store stand-in answers unpaid; a test
    /// that pays puts a store of its own in its place, whose orders the server's receipt check
    /// takes. Saulė (100012) buys; each test gives back what she had.
    /// </summary>
    [Collection("App")]
    public class PaymentTests
    {
        private readonly AppFixture _app;

        public PaymentTests(AppFixture app)
        {
            _app = app;
        }

        /// <summary>
        /// Looked up on each access through SettingsTests, so checks see the server's current
        /// record of member 100012.
        /// </summary>
        private global::Server.Member Saule => SettingsTests.SauleOf(_app);

        [Fact]
        public void VipShare_TheMenusVipAkcijaOpensThePlansWithMore()
        {
            _app.SignedIn("mantas@example.com", "mantas1234");
            _app.Tap("tab \"Meniu\"");
            _app.Tap("button \"VIP akcija\"");
            _app.WaitFor("== VipPage \"VIP akcija\"");
            // Each plan is one card line: name, duration, price, monthly price and the share's
            // gift days.
            Assert.Contains("VIP SILVER 1 mėnuo  5,99 € 5,99 €/mėn. +8 d. dovana", _app.WaitFor("GroupedCardViewModel"));
        }

        [Fact]
        public void Unpaid_TheServersPlansAndRecentVips_PirktiLeavesHerAsSheWas_TermsAndOtherPaymentsOpenTheSite()
        {
            _Signed(() =>
            {
                // _Open returns the dump once the silver card appears, so the gold card is checked
                // on the same screen.
                var screen = _Open("dr://payments/vip", "VIP SILVER 1 mėnuo  5,99 €");
                Assert.Contains("VIP GOLD 3 mėnesiai  23,99 € 8,00 €/mėn. Geriausias", screen);
                Assert.Contains("nuotraukos/dideles/eg/eg100008a", _app.WaitFor("VIP nariais ką tik tapo"));
                // With the unpaid billing the page comes back and she is not VIP.
                _Buy("VIP SILVER 1 mėnuo");
                _app.WaitFor("VIP SILVER 1 mėnuo");
                Assert.False(Saule.IsVip);

                // Printed captures the output while the tap runs; the terms link goes to the
                // site's terms page.
                Assert.Contains("texts/termsofuse", _app.Printed(() => _app.Tap("button \"Naudojimosi taisyklės\"")));

                _app.Tap("label \"Kiti mokėjimo būdai\"");
                // Other payment methods open the site's VIP page in the webview.
                _app.WaitFor("bramelin/vip_app");
                // A payment host the site's page links to opens in the system browser.
                Assert.Contains("[device] browser (SystemPreferred): https://paypal.valdetec.lt/pay?order=1", _app.Printed(() => _app.Go("https://paypal.valdetec.lt/pay?order=1")));
            });
        }

        [Fact]
        public void Paid_TheReceiptMakesHerVip_TheSamePlanAgainIsNotCounted()
        {
            _Signed(() =>
            {
                _Open("dr://payments/vip", "VIP SILVER 1 mėnuo");
                // Only the purchase runs under PaidBilling; the server sets her plan to silver and
                // the app's stored flag turns VIP.
                _Paid(() => _Buy("VIP SILVER 1 mėnuo"));
                _app.WaitFor("Tu sėkmingai įsigijai VIP narystę!");
                Assert.Equal("silver", Saule.Vip);
                Assert.True(_app.Run(() => Models.PropertyStorage.IsVip));

                // Google's store path answers every refusal alike: the page reloads, no alert.
                _Open("dr://payments/vip", "VIP SILVER 1 mėnuo");
                // The second order has a new token but the same product; her owned products stay
                // at one and no alert shows.
                _Paid(() => _Buy("VIP SILVER 1 mėnuo"));
                Assert.DoesNotContain("ALERT", _app.WaitFor("VIP SILVER 1 mėnuo"));
                Assert.Single(Saule.OwnedProducts);
            });
        }

        [Fact]
        public void Credits_TheFirstPackHasTheBonus_TheBalanceShowsWhatWasBought()
        {
            _Signed(() =>
            {
                // Before any purchase, the 900 pack shows its first-buy bonus of 225.
                var screen = _Open("dr://payments/credits", "900 + 225 kr.");
                Assert.Contains("Pirk kreditus ir gauk net 25% daugiau kreditų!", screen);
                _Buy("900 + 225 kr.");
                // Unpaid, so no credits.
                Assert.Equal(0, Saule.Credits);

                _Paid(() => _Buy("900 + 225 kr."));
                // The bonus was the first purchase's: the plain packs now.
                _app.WaitFor("label \"900 kreditų\"");
                // 900 plus the 225 bonus gives 1125; after it, the bonus card is replaced by the
                // plain pack.
                Assert.Equal(1125, Saule.Credits);
                Assert.Contains("1125", _app.WaitFor("Tavo kreditai"));
            });
        }

        [Fact]
        public void TheReceiptCheck_RefusesAForgedSignatureAndAnOrderCountedBefore()
        {
            var ident = _app.IdentOf("saule@example.com", "saule1234");
            // A hand-made order for the 900 pack with a fixed token and her id as the account.
            var order = "{\"productId\":\"com.draugas.dr.credit900\",\"purchaseToken\":\"t-rule\",\"obfuscatedAccountId\":\"100012\"}";
            try
            {
                // A wrong signature is refused, the right HMAC is accepted once, and the same
                // token again is refused, leaving 900 credits from the one counted order.
                Assert.Equal("INVALID_SIGNATURE", _Callback(ident, order, "forged"));
                Assert.Equal("OK", _Callback(ident, order, PaidBilling.Sign(order)));
                Assert.Equal("ALREADY_COUNTED", _Callback(ident, order, PaidBilling.Sign(order)));
                Assert.Equal(900, Saule.Credits);
            }
            finally
            {
                _Restore();
            }
        }

        [Fact]
        public void TheMenusInvisibleBrowsing_SavedForAVip_KeepsHerViewsOutOfTheirVisitors()
        {
            var store = _app.Server.Services.GetRequiredService<global::Server.Store>();
            // Member 100008's record is changed by the switch and reset in finally, since the
            // store is shared.
            var egle = store.Find(100008);
            try
            {
                _FooterSwitch("egle@example.com", "egle1234", "Nematomas naršymas");
                _app.WaitFor("label \"Nematomas naršymas\"");
                Assert.True(egle.InvisibleBrowse);

                // Her visit to member 100004's profile while invisible adds no visit from 100008
                // to 100004.
                _app.Run(() => _app.Phone.Execute("link https://www.valdetec.lt/nariai/narys/100004/", Console.Out));
                _app.WaitFor("Mantas, 41");
                Assert.DoesNotContain(store.Data.Visits, x => x.From == 100008 && x.To == 100004);
            }
            finally
            {
                egle.InvisibleBrowse = false;
            }
        }

        [Fact]
        public void TheMenusVipSwitch_OfAMemberNotVip_OpensTheVipPage()
        {
            // Member 100007 is not VIP, so the switch opens the plans and InvisibleOnlineStatus
            // stays off.
            _FooterSwitch("jonas@example.com", "jonas1234", "Prisijungimo slėpimas");
            _app.WaitFor("VIP SILVER 1 mėnuo");
            Assert.False(_app.Server.Services.GetRequiredService<global::Server.Store>().Find(100007).InvisibleOnlineStatus);
        }

        [Fact]
        public void ThePromotions_TheVipSilverGiftUntilClosed_ThenTheWatchersPopupOnceADay()
        {
            // The live list; clearing her visits before and after keeps the watcher count at the
            // one this test adds.
            var visits = _app.Server.Services.GetRequiredService<global::Server.Store>().Data.Visits;
            // Other tests' views of her profile (SettingsTests) are not this test's watchers.
            visits.RemoveAll(x => x.To == 100012);
            try
            {
                _Menu("Dovanojame 3 dienas VIP SILVER narystės!");
                // The store answers unpaid: the gift is not hers, the offer is closed.
                _app.Tap("button \"Gauti nemokamą VIP\"");
                _app.WaitFor("Grid \"Taisyklės\"");
                Assert.True(Saule.VipSilverClosed);
                Assert.False(Saule.IsVip);

                // Tomas views her profile: she has a watcher.
                _app.GetWithCookies("/members/profile?id=100012", "100002", _app.IdentOf("tomas@example.com", "tomas1234"));
                _Menu("peržiūrėjo 1 paslaptingi vaikinai iš tavo miesto");
                _app.Tap("button \"Sužinok, kas tave peržiūrėjo!\"");
                _app.WaitFor("== WatchersPage");
                // Opening the watchers stamps WatchersPopupAt with the current time.
                Assert.True(Saule.WatchersPopupAt > DateTime.Now.AddMinutes(-1));
            }
            finally
            {
                // Resets what the promotions changed on her record and her visits.
                Saule.VipSilverClosed = false;
                Saule.WatchersPopupAt = default;
                visits.RemoveAll(x => x.To == 100012);
            }
        }

        /// <summary>
        /// Saulė signed in on a phone that showed no watchers popup today; the menu tab and the
        /// popup it opens.
        /// </summary>
        private void _Menu(string popup)
        {
            _app.SignedIn("saule@example.com", "saule1234");
            // Clearing the phone's stored popup time lets the once-a-day popup show again.
            _app.Run(() => Models.PropertyStorage.ShowWatchersPopupUpdatedAt = DateTime.MinValue);
            _app.Tap("tab \"Meniu\"");
            _app.WaitFor(popup);
        }

        /// <summary>
        /// Signed in, the menu's footer switch (the line before its label) tapped.
        /// </summary>
        private void _FooterSwitch(string email, string password, string label)
        {
            _app.SignedIn(email, password);
            _app.Tap("tab \"Meniu\"");
            _app.WaitFor($"label \"{label}\"");
            // An offset of -1 taps the control one dump line before the label, which is the
            // switch.
            SettingsTests.TapBeside(_app, label, -1);
        }

        private string _Callback(string ident, string data, string signature)
        {
            // Posts the order text and its signature as a form with her id and ident as cookies,
            // and returns the body synchronously.
            using var http = new System.Net.Http.HttpClient();
            using var request = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Post, _app.ServerUrl + "/google/callback")
            {
                Content = new System.Net.Http.FormUrlEncodedContent(new[] { KeyValuePair("data", data), KeyValuePair("signature", signature) })
            };
            request.Headers.Add("Cookie", $"CI=100012; IDENT={ident}");
            return http.Send(request).Content.ReadAsStringAsync().GetAwaiter().GetResult();
        }

        private static System.Collections.Generic.KeyValuePair<string, string> KeyValuePair(string key, string value) => new(key, value);

        /// <summary>
        /// Saulė signed in does the job; her VIP, plans and credits are given back.
        /// </summary>
        private void _Signed(Action job)
        {
            try
            {
                // Sign-in is inside try, so a failure there still restores her record.
                _app.SignedIn("saule@example.com", "saule1234");
                job();
            }
            finally
            {
                _Restore();
            }
        }

        private void _Restore()
        {
            // Undoes everything a purchase can set on member 100012.
            Saule.Vip = string.Empty;
            Saule.OwnedProducts.Clear();
            Saule.Credits = 0;
            Saule.CreditsBought = false;
        }

        private string _Open(string link, string card)
        {
            _app.Run(() => _app.Phone.Execute("link " + link, Console.Out));
            return _app.WaitFor(card);
        }

        /// <summary>
        /// The card tapped, then "Pirkti".
        /// </summary>
        private void _Buy(string card)
        {
            // The quote is left open, so the card is matched by its text prefix.
            _app.Tap($"GroupedCardViewModel \"{card}");
            _app.Tap("button \"Pirkti\"");
            // Gives the purchase flow and its server call time to finish.
            _app.Run(() => _app.Phone.Settle(1000));
        }

        /// <summary>
        /// The store pays while the action runs.
        /// </summary>
        private void _Paid(Action action)
        {
            // Swaps the global billing and puts the old one back in finally, so a failing action
            // doesn't leave later purchases paid.
            var unpaid = CrossInAppBilling.Current;
            CrossInAppBilling.Current = new PaidBilling();
            try
            {
                action();
            }
            finally
            {
                CrossInAppBilling.Current = unpaid;
            }
        }

        /// <summary>
        /// A store that pays every order and signs it with the store's key.
        /// </summary>
        private sealed class PaidBilling : IInAppBilling
        {
            public string ReceiptData => null;

            public static string Sign(string data)
            {
                // HMAC-SHA256 of the exact order text keyed with the server's BillingKey, in
                // base64; any change to the JSON, spacing included, changes it.
                using var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(global::Server.Program.BillingKey));
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(data)));
            }

            public Task<bool> ConnectAsync(bool enablePendingPurchases = true) => Task.FromResult(true);

            public Task DisconnectAsync() => Task.CompletedTask;

            public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string obfuscatedAccountId = null)
            {
                // A fresh token for each purchase, so each order is new to the server's
                // already-counted check.
                var token = Guid.NewGuid().ToString("N");
                var json = $"{{\"productId\":\"{productId}\",\"purchaseToken\":\"{token}\",\"obfuscatedAccountId\":\"{obfuscatedAccountId}\"}}";
                // Marked purchased, with the signed JSON as the receipt the app forwards.
                return Task.FromResult(new InAppBillingPurchase { Id = "GPA." + token, ProductId = productId, PurchaseToken = token, State = PurchaseState.Purchased, OriginalJson = json, Signature = Sign(json) });
            }

            /// <summary>
            /// Consume and finalize succeed, so the app's purchase flow runs to its end.
            /// </summary>
            public Task<bool> ConsumePurchaseAsync(string productId, string purchaseToken) => Task.FromResult(true);

            public Task<bool> FinalizePurchaseAsync(params string[] transactionIdentifier) => Task.FromResult(true);
        }
    }
}
