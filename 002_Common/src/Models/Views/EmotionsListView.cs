using System;
using System.Collections.ObjectModel;
using System.Linq;
using Common.Helpers;
using Common.Models.DataTemplates;
using Xamarin.Forms;

namespace Common.Models.Views
{
    /// <summary>
    /// Grid of stickers or GIFs (UrlItem or GiphyItem) with size columns; tapping one hands it to
    /// the callback. The list follows the collection, so items added later show up.
    /// </summary>
    public class EmotionsListView<T> : CollectionView where T : class
    {
        private readonly Action<T> _callback;

        /// <summary>
        /// Each cell is a column wide and ratio times that high, e.g. 4 columns on a 400 screen
        /// and ratio 1 give 100 × 100.
        /// </summary>
        public EmotionsListView(ObservableCollection<T> items, Action<T> callback, int size, double ratio = 1)
        {
            _callback = callback;

            var height = BaseDataTemplateViewModel.CalculateHeight(App.ScreenSize, size, ratio);

            ItemTemplate = new DataTemplate(() => new UrlItemDataTemplateViewModel(height));
            ItemsLayout = new GridItemsLayout(size, ItemsLayoutOrientation.Vertical);
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.FillAndExpand;
            BackgroundColor = StyleKit.ContentBackgroundColor;

            SelectionMode = SelectionMode.Single;
            SelectionChanged += (_, args) =>
            {
                if (!(args.CurrentSelection.FirstOrDefault() is T item))
                {
                    return;
                }

                // Cleared at once so the same item can be picked again; the null selection that
                // follows returns above.
                SelectedItem = null;
                _callback?.Invoke(item);
            };

            BugFixHelper.BugFix41584(this, items ?? new ObservableCollection<T>());
        }
    }
}
