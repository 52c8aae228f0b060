/*
 * Lists the newest photo competitions as full-width cells and opens a tapped competition's photo
 * list in NewestPhotosPage. Each cell can also open the user's own entry in a carousel or start
 * joining through the shared Participate helper.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.DataModels;
using Common.Helpers;
using Common.Models;
using Common.Models.DataTemplates;
using Common.Models.Locale;
using Common.Models.Routes;
using Common.Models.Views;
using Common.Pages.Gallery;
using Xamarin.Forms;

namespace Common.Pages.PhotoCompetition;

[Routes(RouterRequestPath)]
internal class NewestPage : BasePhotoCompetitionPage
{
    /// <summary>
    /// Read by the Routes attribute; the constructor passes the same path as a literal, so both
    /// must change together.
    /// </summary>
    public const string RouterRequestPath = "photocompetition/new";

    public NewestPage() : base(
        new("photocompetition/new", null, new(RouterRequestCacheKey.PhotoCompetitionNewest)),
        "ico_photo_white.png")
    {
        Title = Translation.T("Nauji");
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Reports the view each time the page appears, unlike the photo pages, which report once
        // when they are built.
        Reports.Page(GetType(), TitleReports = "Fotokonkursai - naujausi");
    }
    
    protected virtual bool IsAdsEnabled(AdBannerSizeType type) => false;

    /// <summary>
    /// Each cell spans the whole screen width.
    /// </summary>
    protected override double CellViewSize() => App.ScreenSize.Width;
    
    protected override async Task ItemTappedCallback(PhotoCompetitionItem data, IGenericPaginator<PhotoCompetitionItem> list)
    {
        if (!CanExecuteItemTapped)
            return;

        // The tap time is stamped before the null check, so a tap with no data still updates it.
        ItemTappedExecutedAt = DateTime.Now.Ticks;

        if (data is null)
            return;

        await Navigation.PushAsync(new NewestPhotosPage(data));
    }

    protected override DataTemplate DataTemplate(CollectionView view)
        => new(() => new PhotoCompetitionNewestDataTemplateViewModel(App.ScreenSize, ScreenCellSize(), CellIcon(),
            async obj =>
            {
                var image = Media.Gallery(obj.MyPhoto);
                // The carousel gets a one-element list holding the same image, so it shows only
                // the user's own photo.
                await Navigation.PushAsync(new PhotoCarouselPage(image, new List<string>{image}, false));
            },
            async obj => { await Participate(obj); }));
}
