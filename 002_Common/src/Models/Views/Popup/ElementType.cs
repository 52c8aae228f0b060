/*
 * Popup element kinds: List, Radio, Explanation and Action, numbered zero to three.
 */
namespace Common.Models.Views.Popup
{
    public enum ElementType
    {
        List = 0,
        Radio = 1,
        Explanation = 2,
        Action = 3,
    }
}
