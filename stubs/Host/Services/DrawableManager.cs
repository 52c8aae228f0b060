// Stands in for the Android head's IDrawableManager: the host has no Android drawables, so no name
// exists and the app takes its remote icons.
using Common.Services;

namespace Host.Services
{
    public class DrawableManager : IDrawableManager
    {
        public bool Exists(string name)
        {
            return false;
        }
    }
}
