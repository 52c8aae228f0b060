/*
 * Flags enum where Regular is zero, so Regular means the Discounted bit is clear.
 */
using System;

namespace Common.Models
{
    [Flags]
    public enum MembershipPricing
    {
        Regular = 0,
        Discounted = 1
    }
}
