/*
 * Shows the gift groups for an id and, during the Christmas season, prepends a button that opens
 * the Christmas page for the same id. Tapping a group pushes the gift ListPage, which leads on to
 * the ItemPage that sends the gift, so _id is carried through every step.
 */
using Common.DataModels;
using Common.Extensions;
using Common.Helpers;
using Common.Models;
using Common.Models.Route;
using Common.Models.Views;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Locale = Common.Models.Locale;

namespace Common.Pages.Gift
{
    internal class MainPage : BasePage
    {
        #region Variables

        private readonly long _id;

        #endregion
        #region Constructors

        /// <summary>
        /// Uses CacheValidity here, whereas the group list below it uses LongCacheValidity; the
        /// title stays null when none is given.
        /// </summary>
        public MainPage(long id, string title = null) : base(new RouteRequest("gifts/index", new RouteParams().Set("id", id, true),
            new RouteRequestCache(RouterRequestCacheKey.Gift, RouteRequestCache.CacheValidity)), title) 
        {
            Reports.Page(GetType(), TitleReports = "Dovanos");

            _id = id;
        }

        #endregion
        #region Override methods

        protected override View Prepend()
        {
            // Checked on each Prepend call, so outside the season the base view is used.
            if (PropertyStorage.IsChristmasSeasonOn)
            {
                // One star column and one auto row give the single button the full width.
                var box = new Grid
                {
                    Padding = 20,
                    Background = StyleKit.NavigationBackgroundColor,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },

                    },
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                    }
                };

                var christmasButtonWidget = AppButton.ImageText("ico_christmas.png", Locale.Translation.T("Papuošk eglutę"),
                    new Size(30, 30),
                    new EventHandler(async (sender, args) => { await Navigation.PushAsync(new Account.ChristmasPage(_id)); }),
                    ColorPalette.Green.Background,
                    ColorPalette.Green.Text);

                box.Children.Add(christmasButtonWidget, 0, 0);

                return box;
            }
            return base.Prepend();
        }

        #endregion
        #region Overrided methods

        protected override async Task ItemTappedCallback(AlbumListItem item, IGenericPaginator<AlbumListItem> list)
        {
            Reports.Assert(item != null, typeof(MainPage), "ItemTappedCallback", "item == null");
            if (item == null)
            {
                return;
            }
            // The tapped group's Id becomes groupId in the list request, while _id is passed along
            // unchanged.
            await Navigation.PushAsync(new ListPage(_id, item));
        }

        #endregion
    }
}
