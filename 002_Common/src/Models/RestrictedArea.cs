/*
 * Flags enum where All and LocalPayments share bit one and compare equal.
 */
using System;

namespace Common.Models
{
    [Flags]
    public enum RestrictedArea
    {
        None = 0,
        All = 1,
        LocalPayments = 1,
    }
}
