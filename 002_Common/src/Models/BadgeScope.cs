/*
 * Flag set of badge scopes; None is zero, and All is its own bit rather than a union.
 */
using System;

namespace Common.Models
{
    [Flags]
    public enum BadgeScope
    {
        None = 0,
        All = 1,
        Messages = 2,
    }
}
