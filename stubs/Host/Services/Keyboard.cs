// Stands in for the Android head's IKeyboard: there is no soft keyboard to hide.
using Common.Services;

namespace Host.Services
{
    public class Keyboard : IKeyboard
    {
        public void Hide()
        {
        }
    }
}
