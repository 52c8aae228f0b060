/*
 * Base for the photo-competition grid pages: it supplies each cell template with a shared icon and
 * leaves item taps as a no-op until subclasses override them. Participate is the path for entering
 * a photo. It asks for gallery or camera, gets a photo stream on the main thread and passes it to
 * _Send. _Send uploads the stream and registers it with the competition. It then shows the
 * server's reply, drops the cached newest lists and refreshes the page. Each failure along the way
 * is reported and shown to the user as a notice.
 */
using Common.DataModels;
using Common.Helpers;
using Common.Models;
using Common.Models.DataTemplates;
using Common.Models.Db;
using Common.Models.Locale;
using Common.Models.Route;
using Common.Models.Service;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Common.Pages.PhotoCompetition
{
  /// <summary>A page that presents a grid view with a list of photos </summary>
  internal class BasePhotoCompetitionPage : GenericBaseGridListPage<PhotoCompetitionItem>
  {
    /// <summary>
    /// Icon file name handed to every cell template built by DataTemplate; subclasses pick it
    /// through the constructor.
    /// </summary>
    private readonly string _cellIcon;
    /// <summary>
    /// Action-sheet labels are translated once per page. Participate tells which button was pressed
    /// by comparing the returned text with these same fields.
    /// </summary>
    private readonly string _actionSheetCamera = Translation.T("Nufotografuoti");
    private readonly string _actionSheetChoose = Translation.T("Pasirinkti nuotrauką");
    private readonly string _actionSheetClose = Translation.T("Uždaryti");

    protected BasePhotoCompetitionPage(RouteRequest req,
      string cellIcon = "ico_photo_white.png") : base(req)
    {
      // The assignment inside the call sets TitleReports and passes the same value to the page
      // report.
      Reports.Page(GetType(), TitleReports = "Fotokonkursai");
      _cellIcon = cellIcon;
    }

    protected override string FilterPrefix() => "PhotoCompetition";

    protected string CellIcon() => _cellIcon;

    /// <summary>
    /// The id argument is ignored. Only the two newest-list cache keys are dropped, and nothing is
    /// dropped while the database cache is off.
    /// </summary>
    protected override async Task DropCache(long? id = null)
    {
      if (!Settings.IsDbCacheEnabled)
      {
        return;
      }

      await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.PhotoCompetitionNewest);
      await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.PhotoCompetitionNewestPhoto);
    }

    protected override DataTemplate DataTemplate(CollectionView view)
    {
      // Every cell gets the screen size, the computed cell size and this page's icon.
      return new DataTemplate(() => new PhotoCompetitionDataTemplateViewModel(App.ScreenSize, ScreenCellSize(), CellIcon()));
    }

    /// <summary>
    /// Taps do nothing here; subclasses that open detail pages override this.
    /// </summary>
    protected override Task ItemTappedCallback(PhotoCompetitionItem data, IGenericPaginator<PhotoCompetitionItem> list)
    {
      return Task.CompletedTask;
    }

    protected async Task Participate(PhotoCompetitionItem item)
    {
      // The assertion only reports. The guard below still stops a null item before it reaches
      // item.Title.
      Reports.Assert(item != null, typeof(BasePhotoCompetitionPage), "Participate", "item == null");

      if (item == null)
      {
        return;
      }

      // The close label is the cancel button. Dismissing the sheet returns a value that matches
      // neither branch, so nothing happens.
      var choose = await DisplayActionSheet(item.Title, _actionSheetClose, null,
        _actionSheetChoose, _actionSheetCamera);

      if (choose == _actionSheetChoose)
      {
        Reports.Click(GetType(), "Pasirinkti nuotrauką");

        // Picking is posted to the main thread, so Participate returns before the photo is picked
        // or uploaded.
        ExtendedMainThread.BeginInvokeOnMainThread(async () =>
        {
          try
          {
            var picked = await DevicePickPhotoStream();

            // A null stream means no photo was picked; the method returns quietly.
            if (picked == null)
            {
              return;
            }

            // Gallery photos are sent only through the confirmation callback, while camera photos
            // below go straight to _Send.
            await DevicePickPhotoConfirm(picked, async () =>
            {
              await _Send(item.Id, picked);
            });
          }
          catch (System.Exception e)
          {
            Reports.Exception(e);

            await Notify(Translation.T("Nuotraukos įkelti nepavyko, pabandykite pasirinkti kitą nuotrauką."), _actionSheetChoose);
          }
        });
      }
      else if (choose == _actionSheetCamera)
      {
        Reports.Click(GetType(), "Nufotografuoti");

        ExtendedMainThread.BeginInvokeOnMainThread(async () =>
        {
          try
          {
            var photo = await DeviceTakePhotoStream();

            if (photo == null)
            {
              return;
            }

            await _Send(item.Id, photo);
          }
          catch (System.Exception e)
          {
            Reports.Exception(e);

            await Notify(Translation.T("Nuotraukos įkelti nepavyko, pabandykite pasirinkti kitą nuotrauką."), _actionSheetChoose);
          }
        });
      }
    }

    /// <summary>
    /// Uploads the stream, then enters the uploaded result into competition id. Errors from either
    /// call are caught here rather than in Participate's handlers.
    /// </summary>
    private async Task _Send(long id, System.IO.Stream stream)
    {
      // Checked before the preloader is shown, so an offline attempt only shows the alert.
      if (!Connectivity.IsConnected)
      {
        await DisplayNoInternetAlert();
        return;
      }

      try
      {
        PreloaderPage();

        var resizedUpload = await UploadModel.PhotoCompetitionUpload(stream);

        // An upload that returns no data refreshes the list without any message to the user.
        if (resizedUpload?.Data == null)
        {
          await Update(false, true);
          return;
        }

        var result = await PhotoCompetitionModel.Participate(id, resizedUpload.Data);

        await Notify(result, Title);

        // Dropping the cached newest lists lets them be fetched again with the new entry.
        await DropCache();
        await Update(false, true);
      }
      catch (System.Exception e)
      {
        Reports.Exception(e);

        await Notify(Translation.T("Nuotraukos įkelti nepavyko, pabandykite pasirinkti kitą nuotrauką."), Translation.T("Įkelk nuotrauką"));
      }
    }
  }
}
