/*
 * Shows the photos of one finished competition, fetched by its id and cached with the long
 * validity, and opens a tapped photo in PhotoPage. It has no participate button, unlike the newest
 * photo page.
 */
using System;
using System.Threading.Tasks;
using Common.DataModels;
using Common.Helpers;
using Common.Models;
using Common.Models.Route;

namespace Common.Pages.PhotoCompetition;

internal class OldPhotosPage : BasePhotoCompetitionPage
{
    private readonly PhotoCompetitionItem _item;
    
    /// <summary>
    /// item must not be null, since item.Id is read while calling the base constructor.
    /// </summary>
    public OldPhotosPage(PhotoCompetitionItem item) : base(
        new("photocompetition/oldcompetitionpreview", new RouteParams().Set("id", item.Id), new(RouterRequestCacheKey.PhotoCompetitionOldPhoto, RouteRequestCache.LongCacheValidity)),
        "ico_vote_white.png")
    {
        Reports.Page(GetType(), TitleReports = "Fotokonkursai - pasibaigę - nuotraukos");
        _item = item;
        Title = item.Title ?? Settings.DefaultTitle;
    }
    
    protected override async Task ItemTappedCallback(PhotoCompetitionItem data, IGenericPaginator<PhotoCompetitionItem> list)
    {
        if (!CanExecuteItemTapped || _item is null)
            return;

        ItemTappedExecutedAt = DateTime.Now.Ticks;

        if (data is null)
            return;
        
        // Passes the old-competition section key, the stored competition's title and id, the
        // tapped photo's id and the paginator.
        await Navigation.PushAsync(new PhotoPage(_item.Title, "oldcompetition", _item.Id, data.Id, list));
    }
}
