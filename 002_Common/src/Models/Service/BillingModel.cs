/*
 * Forwards store purchase data from Google, Huawei and Apple to the billing server and reports
 * whether the server accepted it. Each callback posts its fields as a string dictionary to a route
 * on a fixed billing host built with FixSchema("https"). It asks Post not to deserialize, so the
 * raw reply text comes back. It then logs the call and returns true only when that text is exactly
 * SuccessResult.
 */
using Common.Helpers;
using Common.Models.Route;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Common.Models.Service
{
    public class BillingModel : BaseModel
    {
        /// <summary>
        /// Compared with string.Equals, which is ordinal and case-sensitive, so "ok" or "OK"
        /// followed by a newline counts as a failure.
        /// </summary>
        private const string SuccessResult = "OK";

        public static async Task<bool> GoogleCallbaback(
            string signedData,
            string signature
        )
        {
            var data = new Dictionary<string, string>()
            {
                { "data", signedData },
                { "signature", signature },
            };

            var request = new RouteRequest(
                "google/callback",
                null,
                null,
                // Allow billing to create new domains
                "//inappbill.dating.example".FixSchema("https")
            );

            var url = Router.Service(request, true);

            // A null from Post (offline, a network error or a reported exception) makes the method
            // return false.
            var c = await Post<string>(url, false, data);

            // The call is logged after the post, whatever its outcome.
            Reports.Call(typeof(BillingModel), nameof(GoogleCallbaback), url, "Google mokėjimai");

            return !string.IsNullOrEmpty(c) && c.Equals(SuccessResult);
        }

        public static async Task<bool> HuaweiCallbaback(
            string signedData,
            string signature
        )
        {
            var data = new Dictionary<string, string>()
            {
                { "data", signedData },
                { "signature", signature },
            };

            var request = new RouteRequest(
                "huawei/callback",
                null,
                null,
                "//inappbill.dating.example".FixSchema("https")
            );

            var url = Router.Service(request, true);

            var c = await Post<string>(url, false, data);

            Reports.Call(typeof(BillingModel), nameof(HuaweiCallbaback), url, "Huawei mokėjimai");

            return !string.IsNullOrEmpty(c) && c.Equals(SuccessResult); 
        }

        public static async Task<bool> AppleCallback(
            string bundle, 
            string payload, 
            string signedData, 
            string productId, 
            string transactionId
        )
        {
            // Apple needs more fields than the Google and Huawei callbacks: the bundle, payload,
            // product id and transaction id, besides the signed data.
            var data = new Dictionary<string, string>()
            {
                { "bundle", bundle },
                { "payload", payload },
                { "data", signedData },
                { "productId", productId },
                { "transactionId", transactionId },
            };

            var request = new RouteRequest(
                "apple/callback",
                null,
                null, 
                "//inappbill.dating.example".FixSchema("https")
            );

            var url = Router.Service(request, true);

            var c = await Post<string>(url, false, data);

            Reports.Call(typeof(BillingModel), nameof(AppleCallback), url, "Apple mokėjimai");

            return !string.IsNullOrEmpty(c) && c.Equals(SuccessResult);
        }
    }
}
