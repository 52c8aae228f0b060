/*
 * Shows the photos of one ongoing competition, requested with the competition id and drawn with
 * the vote icon. A tapped photo opens PhotoPage with the competition id, photo id and loaded list.
 * When built with open set, the first successful load also opens PhotoPage on its own. A vote
 * button above the grid reuses the tap path.
 */
using Common.DataModels;
using Common.Helpers;
using Common.Models;
using Common.Models.Locale;
using Common.Models.Route;
using Common.Models.Views;
using System.Linq;
using Xamarin.Forms;

namespace Common.Pages.PhotoCompetition
{
  /// <summary>A page that shows vert.3, going photo competition photo list</summary> 
  internal class GoingPhotosPage : BasePhotoCompetitionPage
  {
    private readonly PhotoCompetitionItem _item;
    private readonly bool _open;

    /// <summary>
    /// item must not be null, since item.Id is read while building the route request.
    /// </summary>
    public GoingPhotosPage(PhotoCompetitionItem item, bool open = false) : base(new RouteRequest("photocompetition/goingcompetitionpreview", new RouteParams().Set("id", item.Id), new RouteRequestCache(RouterRequestCacheKey.PhotoCompetitionGoingPhoto, RouteRequestCache.CacheValidity), null, false), "ico_vote_white.png")
    {
      Reports.Page(GetType(), TitleReports = "Fotokonkursai - vykstantys - nuotraukos");
      _item = item;
      _open = open;
      Title = item.Title ?? Settings.DefaultTitle;
    }

    protected override void AfterContentCallback(GenericContainer<GenericPaginator<PhotoCompetitionItem>> data)
    {
      if(data == null)
      {
        return;
      }

      // Auto-open runs only when List is still null, the loaded list has items and open was
      // requested.
      if(List != null || data.Data.List == null || !data.Data.List.Any() || _open == false)
      {
        return;
      }

      Models.ExtendedMainThread.BeginInvokeOnMainThread(async () =>
      {
        // Opens the first photo with no MyRating. For example, if the first two of three photos
        // are rated, the third opens; if all are rated, the first opens.
        var itemToOpen = data.Data.List.FirstOrDefault(x => x.MyRating == null) ?? data.Data.List.First();
        await Navigation.PushAsync(new PhotoPage(Title, "goingcompetition", _item.Id, itemToOpen.Id, data.Data, true));
      });
    }

    protected override async System.Threading.Tasks.Task ItemTappedCallback(PhotoCompetitionItem data, IGenericPaginator<PhotoCompetitionItem> list)
    {
      if (!CanExecuteItemTapped)
      {
        return;
      }

      // Same repeat-tap stamp as GoingPage, set before the null check.
      ItemTappedExecutedAt = System.DateTime.Now.Ticks;

      if (data == null)
      {
        return;
      }

      await Navigation.PushAsync(new PhotoPage(_item.Title, "goingcompetition", _item.Id, data.Id, list, true));
    } 

    protected override View Prepend()
    {
      var button = AppButton.Primary(Translation.T("Balsuok"), async (sender, args) =>
      {
        // The button sends the competition item itself and the current Paginator through the tap
        // handler, so the same repeat-tap check applies.
        await ItemTappedCallback(_item, Paginator);
      });

      return new StackLayout()
      {
        Padding = new Thickness(10, 15),
        Children =
        {
          button
        }
      };
    }
  }
}
