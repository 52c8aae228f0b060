// Stand-in for the Plugin.InAppBilling package: a purchase and its kinds, states and failures.
using System;

namespace Plugin.InAppBilling
{
    public class InAppBillingPurchase
    {
        public string Id { get; set; }

        public string ProductId { get; set; }

        public string PurchaseToken { get; set; }

        public PurchaseState State { get; set; }

        /// <summary>
        /// The store's signed order, as JSON.
        /// </summary>
        public string OriginalJson { get; set; }

        public string Signature { get; set; }
    }

    public enum ItemType
    {
        InAppPurchase,
        Subscription,
    }

    public enum PurchaseState
    {
        Purchased,
    }

    public enum PurchaseError
    {
        UserCancelled,
    }

    public class InAppBillingPurchaseException : Exception
    {
        public InAppBillingPurchaseException(PurchaseError error) : base(error.ToString())
        {
            PurchaseError = error;
        }

        public PurchaseError PurchaseError { get; }
    }
}
