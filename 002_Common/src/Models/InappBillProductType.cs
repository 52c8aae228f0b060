/*
 * Billing product kinds: a one-time in-app purchase as zero, a subscription as one.
 */
namespace Common.Models
{
    public enum InAppBillProductType
    {
        InAppPurchase,
        Subscription,
    }
}
