/*
 * Describes an in-app product by name and type. It holds a total price and a per-month price for
 * each of three stores, and each of those six prices has a nullable old price beside it.
 */
using Common.Models;

namespace Common.DataModels
{
    public class InAppBillProductItem
    {
        public string Name { get; set; }

        public InAppBillProductType Type { get; set; }

        public double ApplePrice { get; set; }
        public double? AppleOldPrice { get; set; }

        public double GooglePrice { get; set; }
        public double? GoogleOldPrice { get; set; }

        public double HuaweiPrice { get; set; }
        public double? HuaweiOldPrice { get; set; }

        public double ApplePricePerMonth { get; set; }
        public double? AppleOldPricePerMonth { get; set; }

        public double GooglePricePerMonth { get; set; }
        public double? GoogleOldPricePerMonth { get; set; }

        public double HuaweiPricePerMonth { get; set; }
        public double? HuaweiOldPricePerMonth { get; set; }
    }
}
