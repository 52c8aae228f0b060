using Plugin.InAppBilling;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Common.Services
{
    /// <summary>
    /// Each purchase takes an optional verifier that defaults to null.
    /// </summary>
    public interface IHuaweiInAppBilling
    {
        /// <summary>
        /// Initiative consumption
        /// </summary>
        /// <param name="productId"></param>
        /// <param name="payload">Developer's private information</param>
        /// <returns></returns>
        Task<PurchaseResult> PurchaseConsumableAsync(string productId, string payload, IInAppBillingVerifyPurchase verifyPurchase = null);

        /// <summary>
        /// Initiative non-consumable
        /// </summary>
        /// <param name="productId"></param>
        /// <param name="payload">Developer's private information</param>
        /// <returns></returns>
        Task<PurchaseResult> PurchaseNonConsumableAsync(string productId, string payload, IInAppBillingVerifyPurchase verifyPurchase = null);

        /// <summary>
        /// Initiative subscription
        /// </summary>
        /// <param name="productId"></param>
        /// <param name="payload">Developer's private information</param>
        /// <returns></returns>
		Task<PurchaseResult> PurchaseSubscriptionAsync(string productId, string payload, IInAppBillingVerifyPurchase verifyPurchase = null);

        /// <summary>
        /// Gets the owned items
        /// </summary>
        Task<IList<string>> GetOwnedProducts();

        /// <summary>
        /// Check to see if Huawei environment is ready
        /// </summary>
        void CheckEnvironment();

        /// <summary>
        /// Call CheckEnvironment before reading this flag.
        /// </summary>
        bool IsEnvironmentReady { get; }
    }
}
