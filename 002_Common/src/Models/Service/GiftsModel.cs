/*
 * Calls the gift endpoints. SendGift logs the call before the request and returns the container
 * without touching Auth. FreeGiftsCount logs after the request and passes any returned User to
 * Auth.SetUser.
 */
using Common.DataModels;
using Common.Helpers;
using Common.Models.Route;
using MessagePack;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Common.Models.Service
{
    class GiftsModel : BaseModel
    {
        public static async Task<GenericContainer<string>> SendGift(long memberId, long giftId, string text)
        {
            var parms = new RouteParams().Set("memberId", memberId).Set("giftId", giftId).Set("text", text);
            string url = Router.Service(new RouteRequest("gifts/sendgift", parms));

            Reports.Call(typeof(GiftsModel), "SendGift", url, "Nusiųsti dovaną");
            return await Get<GenericContainer<string>>(url);
        }

        public static async Task<GenericContainer<string>> FreeGiftsCount()
        {
            var parms = new RouteRequest("gifts/freegiftscount");
            string url = Router.Service(parms);
            // The count arrives as a string in Data, and any parsing is left to the caller.
            var result = await Get<GenericContainer<string>>(url);
            Reports.Call(typeof(GiftsModel), "FreeGiftsCount", url, "Nemokamų dovanų skaičius");

            if (result?.User != null)
                Auth.SetUser(result.User);

            return result;
        }
    }
}
