/*
 * Checks whether a drawable with the given name exists.
 */
namespace Common.Services
{
    public interface IDrawableManager
    {
        bool Exists(string name);
    }
}
