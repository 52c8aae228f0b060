/*
 * Flag set of ad placements where None is zero and All is its own bit, not the union of the list
 * bits.
 */
using System;

namespace Common.Models
{
    [Flags]
    public enum AdsVisibility
    {
        None = 0,
        All = 1,
        MemberList = 2,
        ThreadList = 4,
        MessageList = 8
    }
}
