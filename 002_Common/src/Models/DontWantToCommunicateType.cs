/*
 * Reasons for declining contact, numbered one to five, so the default zero matches none.
 */
namespace Common.Models
{
    public enum DontWantToCommunicateType
    {
        Photo = 1,
        Info = 2,
        Gender = 3,
        Boring = 4,
        Fake = 5,
    }
}
