// Gifts: the seeded catalogue by group, bought with the sender's seeded credits or a free gift
// (not for special gifts). A gift to another member is a gift message in their thread, published
// as "gift"; one to oneself only shows in one's own profile.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Server
{
    /// <summary>
    /// A group of gifts in the catalogue.
    /// </summary>
    public sealed class GiftGroup
    {
        public long Id { get; set; }
        public string Title { get; set; }
        public List<Gift> Gifts { get; set; } = new List<Gift>();
    }

    public sealed class Gift
    {
        public long Id { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// Credits; a special gift is never free.
        /// </summary>
        public int Price { get; set; }
        public bool Special { get; set; }

        public string Photo => $"//img.media.example/images/app/gifts/{Id}.png";
    }

    public static partial class Program
    {
        /// <summary>
        /// The app's AlbumType of a special gift.
        /// </summary>
        private const int AlbumTypeSpecial = 5;

        private static void _MapGifts(WebApplication app)
        {
            app.MapGet("/gifts/index", _GiftIndex);
            app.MapGet("/gifts/freegiftscount", (HttpContext context) => _Container(context, _User(context), _User(context)?.FreeGifts.ToString()));
            app.MapGet("/gifts/sendgift", _SendGift);
        }

        /// <summary>
        /// The groups (AlbumListItem, Total the number of gifts), or with groupId its gifts (Total
        /// the price).
        /// </summary>
        private static IResult _GiftIndex(HttpContext context)
        {
            var me = _User(context);
            if (me == null)
                return _Container(context, null, null);

            List<object> items;
            if (long.TryParse(_Query(context, "groupId"), out var groupId))
                items = _store.Data.GiftGroups.FirstOrDefault(x => x.Id == groupId)?.Gifts
                    .Select(x => (object)new { x.Id, x.Title, x.Photo, Total = x.Price, x.Price, AlbumType = x.Special ? AlbumTypeSpecial : 0, Type = 1, IsAllowed = true }).ToList();
            else
                items = _store.Data.GiftGroups
                    .Select(x => (object)new { x.Id, x.Title, x.Gifts.FirstOrDefault()?.Photo, Total = x.Gifts.Count, Type = 1, IsAllowed = true }).ToList();
            if (items == null)
                return _Container(context, me, null);

            var page = _Page(context, items, 20);
            page["PublicAlbumCount"] = 0;
            page["PermissionStatus"] = 0;
            return _Container(context, me, page);
        }

        /// <summary>
        /// Sends gift giftId to memberId (oneself too) with text: a free gift when the member has
        /// one and the gift is not special, else its price from the member's credits. The app
        /// reads the answer's words: "Klaida!", "nepakanka kreditų", or any other for success.
        /// </summary>
        private static IResult _SendGift(HttpContext context)
        {
            var me = _User(context);
            if (me == null)
                return _Container(context, null, null);

            long.TryParse(_Query(context, "giftId"), out var giftId);
            var gift = _store.Data.GiftGroups.SelectMany(x => x.Gifts).FirstOrDefault(x => x.Id == giftId);
            int.TryParse(_Query(context, "memberId"), out var memberId);
            var other = _store.Find(memberId) is { State: StateActive } found ? found : null;
            if (gift == null || other == null)
                return _Container(context, me, "Klaida! Dovana ar narys nerasti.");

            var text = (_Query(context, "text") ?? string.Empty).Trim();
            Message message = null;
            lock (_store.Gate)
            {
                if (_Marked(_store.Data.Blocks, other, me) || !_PassesVipFilter(other, me))
                    return _Container(context, me, "Klaida! Narys tavęs nenori.");
                if (me.FreeGifts > 0 && !gift.Special)
                    me.FreeGifts--;
                else if (me.Credits >= gift.Price)
                    me.Credits -= gift.Price;
                else
                    return _Container(context, me, "Tau nepakanka kreditų.");

                _store.Data.Gifts.Add(new Activity { From = me.Id, To = other.Id, SubId = gift.Id, Text = text, Date = DateTime.Now });
                if (other != me)
                    message = _AddMessage(me, other, text.Length > 0 ? text : gift.Title, 4, JsonSerializer.Serialize(new { Image = gift.Photo }));
            }

            if (message != null)
                _Publish(other, me, "gift", true, _MessageProperties(message, me, message.Text));
            return _Container(context, me, "Dovana išsiųsta!");
        }

        /// <summary>
        /// The gifts the member got, newest first (MemberGiftsItem); the app loads their Url as
        /// it is, so it is on this server's own address.
        /// </summary>
        private static List<object> _GiftsOf(Member member)
        {
            var catalogue = _store.Data.GiftGroups.SelectMany(x => x.Gifts).ToDictionary(x => x.Id);
            return _store.Data.Gifts.Where(x => x.To == member.Id && catalogue.ContainsKey(x.SubId)).OrderByDescending(x => x.Date)
                .Select(x => (object)new { Id = (long?)x.SubId, catalogue[x.SubId].Title, Url = Origin.Value + catalogue[x.SubId].Photo.Substring(catalogue[x.SubId].Photo.IndexOf('/', 2)) }).ToList();
        }
    }
}
