/*
 * Two location lookup modes numbered one and two, leaving zero unassigned.
 */
namespace Common.Models
{
    public enum LocationSearchType
    {
        Choose = 1,
        Search = 2
    }
}
