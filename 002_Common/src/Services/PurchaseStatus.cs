/*
 * Purchase outcomes numbered implicitly: Success zero, Canceled one and AlreadyOwned two.
 */
namespace Common.Services
{
    public enum PurchaseStatus
    {
        Success,
        Canceled,
        AlreadyOwned
    }
}
