/*
 * Two content callback kinds, Default as zero and Loading as one by implicit numbering.
 */
namespace Common.Models
{
    public enum ContentCallbackType
    {
        Default,
        Loading
    }
}
