/*
 * Lets a carousel child page react to appearing and disappearing.
 */
namespace Common.Pages
{
    public interface ICarouselChildPage
    {
        void OnCarouselChildAppearing();
        void OnCarouselChildDisappearing();
    }
}
