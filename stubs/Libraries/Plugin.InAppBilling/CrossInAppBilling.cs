// Stand-in for the Plugin.InAppBilling package: the phone's store. There is no store here: it
// connects, and every purchase answers unpaid (PurchaseAsync gives null, the purchase refused).
// A test that needs another answer sets Current to a billing of its own.
using System.Threading.Tasks;

namespace Plugin.InAppBilling
{
    public static class CrossInAppBilling
    {
        public static bool IsSupported => true;

        public static IInAppBilling Current { get; set; } = new UnpaidInAppBilling();

        private class UnpaidInAppBilling : IInAppBilling
        {
            public string ReceiptData => null;

            public Task<bool> ConnectAsync(bool enablePendingPurchases = true)
            {
                return Task.FromResult(true);
            }

            public Task DisconnectAsync()
            {
                return Task.CompletedTask;
            }

            public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType,
                string obfuscatedAccountId = null)
            {
                return Task.FromResult<InAppBillingPurchase>(null);
            }

            public Task<bool> ConsumePurchaseAsync(string productId, string purchaseToken)
            {
                return Task.FromResult(false);
            }

            public Task<bool> FinalizePurchaseAsync(params string[] transactionIdentifier)
            {
                return Task.FromResult(false);
            }
        }
    }
}
