/*
 * Carousel base that tells ICarouselChildPage children when they appear and disappear as the
 * current page changes.
 */
using Common.Helpers;
using Xamarin.Forms;

namespace Common.Pages
{
    public class BaseCarouselPage : CarouselPage
    {
        protected string TitleReports { get; set; }

        private ICarouselChildPage _previousPage;

        protected BaseCarouselPage()
        {
            ContentPageHelper.UpdateNavigationPage(this, null, null, "icon_transparent.png", null);
        }

        protected override void OnCurrentPageChanged()
        {
            base.OnCurrentPageChanged();

            // The previously notified page is told first; _previousPage moves only when the new
            // page implements the interface.
            _previousPage?.OnCarouselChildDisappearing();

            if (Children.Count == 0)
                return;

            var currentIndex = Children.IndexOf(CurrentPage);

            if (!(Children[currentIndex] is ICarouselChildPage currentPage))
                return;

            currentPage.OnCarouselChildAppearing();

            _previousPage = currentPage;
        }
    }
}
