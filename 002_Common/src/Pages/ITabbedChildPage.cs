/*
 * Lets a tabbed child page react when it appears; it has no disappearing callback.
 */
namespace Common.Pages
{
    public interface ITabbedChildPage
    {
        void OnTabbedChildAppearing();
    }
}
