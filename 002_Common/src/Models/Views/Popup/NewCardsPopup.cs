/*
 * Shows up to three circular previews built from a list of key/value pairs, and each preview opens
 * CoveredListPage when tapped. The private constructor builds an empty grid. The public
 * constructor then stores the list and navigation after that chained call returns. Previews are
 * added only from OnSizeAllocated through UpdateContent, because their size comes from the
 * allocated Content width. UpdateContent fills the grid at most once.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Extensions;
using Common.Helpers;
using Common.Pages.QuestionGame;
using Xamarin.Forms;
using static Common.Models.StyleKit;

namespace Common.Models.Views.Popup
{
    public partial class NewCardsPopup : BasePopup
    {
        /// <summary>
        /// One row with three equal star columns; each preview goes into its own column.
        /// </summary>
        private readonly Grid                              _layout;
        /// <summary>
        /// Only the Key of each pair is read, as an image address or as an argument to
        /// Media.Profile.
        /// </summary>
        private          List<KeyValuePair<string, string>> _list;
        /// <summary>
        /// Kept so the tap handlers created later in UpdateContent can close the popup and open a
        /// page.
        /// </summary>
        private          INavigation                       _navigation;

        /// <summary>
        /// Any size allocation during the chained constructor finds _list still null, and
        /// UpdateContent returns without adding anything.
        /// </summary>
        public NewCardsPopup(INavigation navigation, List<KeyValuePair<string, string>> list)
            : this(navigation)
        {
            _list = list;

            _navigation = navigation;
        }

        /// <summary>
        /// Three equal columns 15 apart, which is the 30 of spacing UpdateContent takes off the
        /// width; the previews are added once the width is known.
        /// </summary>
        private NewCardsPopup(INavigation navigation) : base(navigation)
        {
            _layout = new Grid
            {
                ColumnSpacing = 15,
                RowSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            AddContent(_layout);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Runs on every size change, but the guards in UpdateContent let it build the previews
            // only once.
            UpdateContent();
        }

        public void UpdateContent()
        {
            if (_list == null || _list.Count == 0)
            {
                return;
            }

            // A Width of -1 means Content has no layout yet. Existing children mean the previews
            // were already added, so later resizes neither rebuild nor resize them.
            if (Content == null ||
                Content.Width == -1 ||
                _layout.Children.Count > 0)
            {
                return;
            }

            // Takes off the two 15-unit column gaps. For example, a Content width of 330 gives
            // (330 - 30) / 3 = 100 per image.
            var imageSize = (Content.Width - 30) / 3;

            var i = 0;

            // Items after the third are ignored, and fewer than three items leave the remaining
            // columns empty.
            foreach (var e in _list.Take(3))
            {
                // If the Key, after FixSchema with "http", is absolute, it is used directly as the
                // source. Otherwise Media.Profile builds the source from the raw Key.
                var image = new CircleImage(20, PrimaryBackgroundColor)
                                    {
                                        Margin            = 0,
                                        HorizontalOptions = LayoutOptions.Center,
                                        VerticalOptions   = LayoutOptions.Start,
                                        Aspect            = Aspect.AspectFit,
                                        WidthRequest      = imageSize,
                                        HeightRequest     = imageSize,
                                        Source = Media.IsAbsolute(StringHelpers.FixSchema(e.Key, "http"))
                                                ? StringHelpers.FixSchema(e.Key, "http")
                                                : Media.Profile(e.Key, 2,250,250,"blur")
                                    };

                var tapGestureRecognizer = new TapGestureRecognizer
                                           {
                                               Command = SingleRunCommand.Create(async () =>
                                               {
                                                   // The popup is closed before the page is opened.
                                                   await CloseAsync(_navigation);
                                                   await _navigation.OpenPage(typeof(CoveredListPage));
                                               })
                                           };

                image.GestureRecognizers.Add(tapGestureRecognizer);

                // i++ places the images in columns 0, 1 and 2 of the single row.
                _layout.Children.Add(image, i++, 0);
            }
        }
    }
}
