// Stands in for the Android head's IHuaweiInAppBilling (Huawei in-app purchases): it answers
// unpaid. Every purchase is refused (canceled, no token) and nothing is owned.
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.Services;
using Plugin.InAppBilling;

namespace Host.Services
{
    public class HuaweiInAppBilling : IHuaweiInAppBilling
    {
        public bool IsEnvironmentReady => true;

        public void CheckEnvironment()
        {
        }

        public Task<PurchaseResult> PurchaseConsumableAsync(string productId, string payload, IInAppBillingVerifyPurchase verifyPurchase = null)
        {
            return Task.FromResult(PurchaseResult.Canceled());
        }

        public Task<PurchaseResult> PurchaseNonConsumableAsync(string productId, string payload, IInAppBillingVerifyPurchase verifyPurchase = null)
        {
            return Task.FromResult(PurchaseResult.Canceled());
        }

        public Task<PurchaseResult> PurchaseSubscriptionAsync(string productId, string payload, IInAppBillingVerifyPurchase verifyPurchase = null)
        {
            return Task.FromResult(PurchaseResult.Canceled());
        }

        public Task<IList<string>> GetOwnedProducts()
        {
            return Task.FromResult<IList<string>>(new List<string>());
        }
    }
}
