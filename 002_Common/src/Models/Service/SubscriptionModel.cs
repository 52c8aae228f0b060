/*
 * Creates and deletes subscriptions on the service. Save posts caller-built parameters and
 * refreshes the stored user from the reply, while Delete sends the id by Get and returns the reply
 * as received.
 */
using Common.DataModels;
using Common.Helpers;
using Common.Models.Route;
using System;
using System.Threading.Tasks;

namespace Common.Models.Service
{
    internal class SubscriptionModel : BaseModel
    {
        #region Public
        /// <summary>
        /// The caller builds every subscription field into param, so this method adds no keys of
        /// its own.
        /// </summary>
        public static async Task<GenericContainer<string>> Save(RouteParams param) {
            var request = new RouteRequest("subscriptions/index", param);
            var url = Router.Service(request);
            var document = await Post<GenericContainer<string>>(url);
            Reports.Call(typeof(SubscriptionModel), "Save", url, "Sukurti prenumeratą");
            if (document?.User != null) {
                Auth.SetUser(document.User);
            }
            return document;
        }

        public static async Task<GenericContainer<string>> Delete(long id) {
            var request = new RouteRequest(
                "subscriptions/delete",
                new RouteParams().Set("id", id));
            var url = Router.Service(request);
            // The call is logged before the request is sent, and the result gets no Auth update.
            Reports.Call(typeof(SubscriptionModel), "Delete", url, "Trinti prenumeratą");
            var document = await Get<GenericContainer<string>>(url);
            return document;
        }

        #endregion
    }
}
