/*
 * Flag set of member badges where both bits can combine and None is zero.
 */
using System;

namespace Common.Models
{
    [Flags]
    public enum MemberBadge
    {
        None = 0,
        LikelyToReply = 1,
        Friendly = 2
    }
}
