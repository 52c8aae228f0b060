/*
 * Outcome of a purchase: either a token with Success status, or a bare status such as Canceled or
 * AlreadyOwned from the factory methods.
 */
namespace Common.Services
{
    public class PurchaseResult
    {
        public string Token { get; set; }

        public PurchaseStatus Status { get; set; }

        public PurchaseResult()
        {
        }

        /// <summary>
        /// Passing a token always implies Success.
        /// </summary>
        public PurchaseResult(string purchaseToken)
        {
            Token = purchaseToken; 
            Status = PurchaseStatus.Success;
        }

        /// <summary>
        /// Status-only results leave Token null.
        /// </summary>
        public PurchaseResult(PurchaseStatus status)
        {
            Status = status;
        }

        public static PurchaseResult Canceled()
        {
            return new PurchaseResult
            {
                Status = PurchaseStatus.Canceled,
            };
        }

        public static PurchaseResult AlreadyOwned()
        {
            return new PurchaseResult
            {
                Status = PurchaseStatus.AlreadyOwned,
            };
        }
    }
}
