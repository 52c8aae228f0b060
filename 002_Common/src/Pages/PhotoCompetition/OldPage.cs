/*
 * Lists finished photo competitions and opens a tapped one's photo list in OldPhotosPage. It
 * follows the newest list but has no participate action and does not override the cell template or
 * sizing.
 */
using System;
using System.Threading.Tasks;
using Common.DataModels;
using Common.Helpers;
using Common.Models;
using Common.Models.DataTemplates;
using Common.Models.Locale;
using Common.Models.Routes;
using Xamarin.Forms;

namespace Common.Pages.PhotoCompetition;

[Routes(RouterRequestPath)]
internal class OldPage : BasePhotoCompetitionPage
{
    /// <summary>
    /// Must match the path literal given to the base constructor.
    /// </summary>
    public const string RouterRequestPath = "photocompetition/old";
    
    public OldPage() : base(
        new("photocompetition/old", null, new(RouterRequestCacheKey.PhotoCompetitionOld)),
        "ico_photo_white.png")
    {
        Title = Translation.T("Pasibaigę");
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Runs on each appearance, so returning from a competition reports the page again.
        Reports.Page(GetType(), TitleReports = "Fotokonkursai - pasibaigę");
    }
    
    protected override async Task ItemTappedCallback(PhotoCompetitionItem data, IGenericPaginator<PhotoCompetitionItem> list)
    {
        if (!CanExecuteItemTapped)
            return;

        // Stamped before the null check, so a tap without data still updates the time.
        ItemTappedExecutedAt = DateTime.Now.Ticks;

        if (data is null)
            return;

        await Navigation.PushAsync(new OldPhotosPage(data));
    }
}
