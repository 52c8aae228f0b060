// Stand-in for the Plugin.InAppBilling package: the store's purchase flow.
using System.Threading.Tasks;

namespace Plugin.InAppBilling
{
    public interface IInAppBilling
    {
        /// <summary>
        /// The app's receipt, which platforms other than Android send for verification.
        /// </summary>
        string ReceiptData { get; }

        Task<bool> ConnectAsync(bool enablePendingPurchases = true);

        Task DisconnectAsync();

        /// <summary>
        /// The purchase, or null when it was not made.
        /// </summary>
        Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string obfuscatedAccountId = null);

        Task<bool> ConsumePurchaseAsync(string productId, string purchaseToken);

        Task<bool> FinalizePurchaseAsync(params string[] transactionIdentifier);
    }

    /// <summary>
    /// Checks a purchase's signed data with the app's server.
    /// </summary>
    public interface IInAppBillingVerifyPurchase
    {
        Task<bool> VerifyPurchase(string signedData, string signature, string productId = null, string transactionId = null);
    }
}
