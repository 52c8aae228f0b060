/*
 * Flags for missing profile parts; Complete is zero, so AboutMissing combined with TagsMissing
 * gives 1 plus 8, which is nine.
 */
using System;
namespace Common.Models
{
    [Flags]
    public enum ProfileCompletionStatus
    {
        Complete = 0,
        AboutMissing = 1,
        DetailsMissing = 2,
        OtherInfoMissing = 4,
        TagsMissing = 8,
        UserQuizMissing = 16,
        NonDefaultAlbumMissing = 32,
    }
}
