/*
 * Turns the paginated list page into a grid: the collection view gets a vertical GridItemsLayout
 * whose span comes from ScreenCellSize, and the list content sits in a two-row grid with a
 * HorizontalScrollView strip below it. While the page is visible it listens to SizeChanged. When
 * items are loaded and ScreenRotated returns true, it rebuilds the list content on the main thread
 * with ListViewContent(true). The handler is attached in OnAppearing only after navigation
 * validation passes, and it is detached in OnDisappearing.
 */
using Common.DataModels;
using Common.Helpers;
using Common.Models;
using Common.Models.Route;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Common.Pages
{
    public class GenericBaseGridListPage<T, TP, TParent> : GenericBaseListPage<T, TP>, IGenericBaseGridListPage
        where T : class
        where TP : IGenericPaginator<T>
        where TParent : class
    {
        private readonly RouteRequest _req;

        protected GenericBaseGridListPage(RouteRequest req) : base(req)
        {
            _req = req;
            // A tapped cell is selected, which raises ItemTappedCallback.
            CollectionViewSelectionMode = SelectionMode.Single;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (!NavigationHelper.ValidatesOnAppearing(Navigation, this, _req))
            {
                return;
            }

            _RotatePage();

            // Unsubscribing first keeps a single subscription when OnAppearing runs repeatedly; a
            // duplicate would rebuild the content twice per size change.
            SizeChanged -= _SizeChanged;
            SizeChanged += _SizeChanged;
        }

        protected override void OnDisappearing()
        {
            SizeChanged -= _SizeChanged;

            base.OnDisappearing();
        }

        /// <summary>
        /// Returns a copy of List. When item is in it and take is given, the copy is cut to at most
        /// take items starting at item: [a,b,c,d] with item b and take 2 gives [b,c]. An absent
        /// item or no take gives the whole copy, and a null List gives an empty one.
        /// </summary>
        protected List<T> ToList(T item = null, int? take = null)
        {
            var list = new List<T>();

            if (List == null)
            {
                return list;
            }

            list.AddRange(List);
            if (item != null && take.HasValue && list.Contains(item))
            {
                return list.Skip(list.IndexOf(item)).Take(take.Value).ToList();
            }

            return list;
        }

        protected override View EmptyView()
        {
            return NoResultsView(string.Empty, Prepend(), Append());
        }

        protected virtual StackLayout HorizontalScrollView()
        {
            return new StackLayout();
        }

        public override Task Update(bool force = false)
        {
            ResetListViewUpdate();
            // The base overload is called with clearData true, so the list and page parameter are
            // reset here and again there before the content page update.
            return Update(force, true);
        }

#pragma warning disable S2953
        protected override CollectionView CustomCollectionView(CollectionView layout)
        {
            layout.ItemsLayout = new GridItemsLayout(ScreenCellSize(), ItemsLayoutOrientation.Vertical);
            return layout;
        }
#pragma warning restore S2953

        protected override View HeaderTemplate()
        {
            return null;
        }

        protected override View ListLayoutTemplate(View content)
        {
            // Row 0 takes the remaining height for the collection content; row 1 sizes to the
            // HorizontalScrollView, which is an empty StackLayout unless overridden.
            var layout = new Grid { RowSpacing = 0 };
            layout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            layout.Children.Add(content);
            layout.Children.Add(HorizontalScrollView(), 0, 1);
            return layout;
        }

        private void _SizeChanged(object sender, System.EventArgs e)
        {
            _RotatePage();
        }

        private void _RotatePage()
        {
            if (List == null)
            {
                return;
            }

            if (!ScreenRotated())
            {
                return;
            }

            ExtendedMainThread.BeginInvokeOnMainThread(() =>
            {
                ListViewContent(true);
            });
        }
    }
}
