/*
 * Shows the photos entered in one newest competition, fetched by the competition id, with a
 * participate button above the list. A tapped photo opens in PhotoPage along with the paginator it
 * came from.
 */
using System;
using System.Threading.Tasks;
using Common.DataModels;
using Common.Helpers;
using Common.Models;
using Common.Models.DataTemplates;
using Common.Models.Locale;
using Common.Models.Route;
using Common.Models.Views;
using Xamarin.Forms;

namespace Common.Pages.PhotoCompetition;

internal class NewestPhotosPage : BasePhotoCompetitionPage
{
    private readonly PhotoCompetitionItem _item;
    
    public NewestPhotosPage(PhotoCompetitionItem item) : base(
        new("photocompetition/newcompetitionpreview", new RouteParams().Set("id", item.Id), new(RouterRequestCacheKey.PhotoCompetitionNewestPhoto)),
        "ico_vote_white.png")
    {
        // Reported once at construction. item.Id is already read in the base call, so item must
        // not be null.
        Reports.Page(GetType(), TitleReports = "Fotokonkursai - naujausi - nuotraukos");
        _item = item;
        // Falls back to Settings.DefaultTitle when the competition has no title.
        Title = item.Title ?? Settings.DefaultTitle;
    }
    
    protected override async Task ItemTappedCallback(PhotoCompetitionItem data, IGenericPaginator<PhotoCompetitionItem> list)
    {
        if (!CanExecuteItemTapped || _item is null)
            return;

        ItemTappedExecutedAt = DateTime.Now.Ticks;

        if (data is null)
            return;
        
        // The title and id come from the stored competition and only the photo id from the tapped
        // entry; the paginator is passed along with them.
        await Navigation.PushAsync(new PhotoPage(_item.Title, "newcompetition", _item.Id, data.Id, list));
    }

    /// <summary>
    /// Placed before the photo list; the button joins the competition held in _item.
    /// </summary>
    protected override View Prepend() => new StackLayout
    {
        Padding = new Thickness(10, 15),
        Children = { AppButton.Primary(Translation.T("Dalyvauk"),
            async (sender, args) =>
            {
                await Participate(_item);
            }, null, FontAttributes.None, "ButtonPrimary", GetType(), "Dalyvauk", 1000) }
    };
}
