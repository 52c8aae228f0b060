/*
 * Sets up gift album pages: the constructor logs a page report, storing the fixed report title in
 * TitleReports through the same assignment, and uses Settings.DefaultTitle when no title is
 * passed; cells are GiftDataTemplateViewModel objects sized from the screen and cell size.
 */
using Common.Models;
using Common.Models.DataTemplates;
using Common.Models.Locale;
using Common.Models.Route;
using Xamarin.Forms;

namespace Common.Pages.Gift
{
    internal class BasePage : Gallery.BaseAlbumPage
    {
        protected BasePage(RouteRequest req, string title = null) : base(req, "ico_photo_white.png")
        {
            Helpers.Reports.Page(GetType(), TitleReports = "Dovanos");
            Title = title ?? Settings.DefaultTitle;
        }

        protected override DataTemplate DataTemplate(CollectionView view)
        {
            return new DataTemplate(() => new GiftDataTemplateViewModel(App.ScreenSize, ScreenCellSize()));
        }
    }
}
