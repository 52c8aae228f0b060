/*
 * Lists ongoing competitions as full-width cells. Tapping a cell opens that competition's photos.
 * The cell's own action opens the same page with the auto-open flag, which jumps straight into a
 * photo viewer. Navigation badges reload after every content load.
 */
using Common.DataModels;
using Common.Helpers;
using Common.Models;
using Common.Models.DataTemplates;
using Common.Models.Locale;
using Common.Models.Route;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Common.Pages.PhotoCompetition
{
  /// <summary>A page that shows vert.2, going photo competition list</summary> 
  internal class GoingPage : BasePhotoCompetitionPage
  {
    /// <summary>
    /// Also the route this page requests, cached under the going-competitions key.
    /// </summary>
    public const string RouterRequestPath = "photocompetition/index";

    public GoingPage() : base(new RouteRequest(RouterRequestPath, null, new RouteRequestCache(RouterRequestCacheKey.PhotoCompetitionGoing, RouteRequestCache.CacheValidity), null, false), "ico_photo_white.png")
    {
      Title = Translation.T("Vykstantys");
    }

    protected override void OnAppearing()
    {
      base.OnAppearing();
      Reports.Page(GetType(), TitleReports = "Fotokonkursai - vykstantys");
    }

    protected virtual bool IsAdsEnabled(AdBannerSizeType type)
    {
      return false;
    }

    protected override double CellViewSize()
    {
      // A cell is as wide as the screen.
      return App.ScreenSize.Width;
    }

    protected override async Task ContentCallback(
      GenericContainer<GenericPaginator<PhotoCompetitionItem>> data,
      ContentCallbackType type = ContentCallbackType.Default)
    {
      // The base handles the data first; badges reload only after that.
      await base.ContentCallback(data, type);
      ReloadNavigationBadges(0);
    }

    protected override async Task ItemTappedCallback(PhotoCompetitionItem data, IGenericPaginator<PhotoCompetitionItem> list)
    {
      // CanExecuteItemTapped and the timestamp below limit repeated taps. The stamp is written
      // before the null check, so a tap with no data still counts.
      if (!CanExecuteItemTapped)
      {
        return;
      }

      ItemTappedExecutedAt = System.DateTime.Now.Ticks;

      if (data == null)
      {
        return;
      }

      await Navigation.PushAsync(new GoingPhotosPage(data));
    }

    protected override DataTemplate DataTemplate(CollectionView view)
    {
      // The cell action passes true, so GoingPhotosPage opens a photo by itself once its list
      // loads.
      return new DataTemplate(() => new PhotoCompetitionGoingDataTemplateViewModel(App.ScreenSize, ScreenCellSize(), CellIcon(), async (obj) =>
      {
        await Navigation.PushAsync(new GoingPhotosPage(obj, true));
      }));
    }
  }
}
