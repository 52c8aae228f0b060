/*
 * A single call that hides the on-screen keyboard.
 */
namespace Common.Services
{
    public interface IKeyboard
    {
        void Hide();
    }
}
