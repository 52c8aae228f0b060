// The in-app-billing host: the store's products, and the check of a purchase's receipt
// (google/callback) that makes the member VIP or adds the credits. No store is served: only an
// order signed with BillingKey (the store's key, which no stand-in of the app holds) is paid;
// each order counts once. The recent VIPs, and the credits with the first purchase's bonus.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Server
{
    public sealed partial class Member
    {
        /// <summary>
        /// The member's first credits purchase gets CreditsBonus percent more; none after it.
        /// </summary>
        public bool CreditsBought { get; set; }
        public HashSet<string> OwnedProducts { get; } = new HashSet<string>();
        /// <summary>
        /// The purchase tokens of the member's paid orders.
        /// </summary>
        public HashSet<string> Orders { get; } = new HashSet<string>();
        public DateTime VipSince { get; set; }
        /// <summary>
        /// The member is offered the VIP promotions (seeded): the 3-day VIP SILVER gift until
        /// closed, then the watchers popup at most once a day while she has watchers.
        /// </summary>
        public bool Promotions { get; set; }
        /// <summary>
        /// The member is offered the VIP share promotion (seeded): the menu's "VIP akcija" and the
        /// VIP plans with 25% more.
        /// </summary>
        public bool VipShare { get; set; }
        public bool VipSilverClosed { get; set; }
        public DateTime WatchersPopupAt { get; set; }
    }

    public static partial class Program
    {
        /// <summary>
        /// The key the store signs its orders with (HMAC-SHA256 of the order's JSON, base64).
        /// </summary>
        public const string BillingKey = "stand-in store key: orders signed with it are paid";
        public const int CreditsBonus = 25;

        /// <summary>
        /// The products as the app lists them on Android (pricing 0): id, Google price, months.
        /// </summary>
        private static readonly (string Id, double Price, int Months)[] Products =
        {
            ("com.draugas.dr.vipg1m.2406", 9.99, 1), ("com.draugas.dr.vipg3m.2406", 23.99, 3),
            ("com.draugas.dr.vips1m.2406", 5.99, 1), ("com.draugas.dr.vips3m.2406", 14.99, 3),
            ("com.draugas.dr.vipg1mplus25p.2406", 9.99, 1), ("com.draugas.dr.vipg3mplus25p.2406", 23.99, 3),
            ("com.draugas.dr.vips1mplus25p.2406", 5.99, 1), ("com.draugas.dr.vips3mplus25p.2406", 14.99, 3),
            ("com.draugas.dr.credit900", 2.99, 0), ("com.draugas.dr.credit2100", 5.99, 0), ("com.draugas.dr.credit3750", 9.99, 0),
            ("com.draugas.dr.credit900plus25p", 2.99, 0), ("com.draugas.dr.credit2100plus25p", 5.99, 0), ("com.draugas.dr.credit3750plus25p", 9.99, 0)
        };

        private static void _MapPayments(WebApplication app)
        {
            app.MapGet("/", () => _Json(Products.ToDictionary(x => x.Id, x => new
            {
                Name = x.Id,
                Type = x.Months > 0 ? 1 : 0,
                GooglePrice = x.Price,
                GooglePricePerMonth = x.Months > 0 ? Math.Round(x.Price / x.Months, 2) : x.Price
            })));
            app.MapPost("/google/callback", _GoogleCallback);
            app.MapGet("/members/latestvip", (HttpContext context) => _MemberList(context, (me, all) => all.Where(x => x.IsVip).OrderByDescending(x => x.VipSince).ThenBy(x => x.Id)));
            app.MapGet("/account/creditsshare", (HttpContext context) => _Signed(context, me => new { me.Credits, Share = _CreditsShare(me) }));
            app.MapGet("/account/credits", (HttpContext context) => _Signed(context, me => me.Credits.ToString()));
            app.MapGet("/account/closevipsilverpopup", (HttpContext context) => _Signed(context, me =>
            {
                me.VipSilverClosed = true;
                return string.Empty;
            }));
            app.MapGet("/watchers/updatepopupimpressiontime", (HttpContext context) => _Signed(context, me =>
            {
                me.WatchersPopupAt = DateTime.Now;
                return string.Empty;
            }));
        }

        private static bool _ShowVipSilver3(Member me) => me.Promotions && !me.IsVip && !me.VipSilverClosed;

        private static bool _ShowWatchersPopup(Member me) => me.Promotions && !me.IsVip && me.WatchersPopupAt < DateTime.Now.AddDays(-1)
            && _store.Data.Visits.Any(x => x.To == me.Id);

        private static int _CreditsShare(Member me) => me.CreditsBought ? 0 : CreditsBonus;

        /// <summary>
        /// "OK" for an order the store signed, for the signed-in member who placed it, not counted
        /// before: a plan (not already owned) makes the member VIP, a pack adds its credits.
        /// </summary>
        private static async Task<IResult> _GoogleCallback(HttpRequest request)
        {
            var context = request.HttpContext;
            // The app posts its fields as a JSON object.
            var form = request.HasFormContentType
                ? (await request.ReadFormAsync()).ToDictionary(x => x.Key, x => x.Value.ToString())
                : await JsonSerializer.DeserializeAsync<Dictionary<string, string>>(request.Body) ?? new Dictionary<string, string>();
            var data = form.GetValueOrDefault("data") ?? string.Empty;
            using var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(BillingKey));
            var me = _User(context);
            if (me == null || form.GetValueOrDefault("signature") != Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(data))))
                return Results.Text("INVALID_SIGNATURE");

            JsonElement order;
            try
            {
                order = JsonDocument.Parse(data).RootElement;
            }
            catch (JsonException)
            {
                return Results.Text("INVALID_ORDER");
            }
            var productId = order.TryGetProperty("productId", out var p) ? p.GetString() : null;
            var token = order.TryGetProperty("purchaseToken", out var t) ? t.GetString() : null;
            var account = order.TryGetProperty("obfuscatedAccountId", out var a) ? a.GetString() : null;
            var product = Products.FirstOrDefault(x => x.Id == productId);
            if (product.Id == null || string.IsNullOrEmpty(token) || account != me.Id.ToString())
                return Results.Text("INVALID_ORDER");

            lock (_store.Gate)
            {
                if (_store.Data.Members.Any(x => x.Orders.Contains(token)))
                    return Results.Text("ALREADY_COUNTED");
                me.Orders.Add(token);
                if (product.Months == 0)
                {
                    var credits = int.Parse(new string(productId.Substring("com.draugas.dr.credit".Length).TakeWhile(char.IsDigit).ToArray()));
                    me.Credits += productId.Contains("plus") && !me.CreditsBought ? credits + (int)Math.Ceiling(credits * CreditsBonus / 100d) : credits;
                    me.CreditsBought = true;
                    return Results.Text("OK");
                }
                if (!me.OwnedProducts.Add(productId))
                    return Results.Text("ALREADY_OWNED");
                if (productId.Contains(".vipg"))
                    me.Vip = me.Vip == "diamond" ? me.Vip : "gold";
                else if (!me.IsVip)
                    me.Vip = "silver";
                me.VipSince = DateTime.Now;
            }
            return Results.Text("OK");
        }
    }
}
