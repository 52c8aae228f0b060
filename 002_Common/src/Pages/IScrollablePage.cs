/*
 * Lets a page be asked to scroll its content back to the top.
 */
namespace Common.Pages
{
    public interface IScrollablePage
    {
        void ScrollToTop();
    }
}
