/*
 * Builds a GIF picker: a search bar above a list of GIF items. The list and the search command
 * share one ObservableCollection, so each search changes what the existing list shows. Tapping an
 * item passes it to the caller's callback.
 */
using Common.DataModels;
using Common.Extensions;
using Common.Models.Locale;
using Common.Models.Service;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
namespace Common.Models.Views.Thread
{
    public class EmotionsGiphyContainerView : EmotionsContainerView
    {
        private const double ImageWidth = 200;
        private const double ImageHeight = 148;
        /// <summary>
        /// The value 3 is passed to EmotionsListView as its size.
        /// </summary>
        public EmotionsGiphyContainerView(List<GiphyItem> data, Action<GiphyItem> callback) : base(_Content(data, callback, 3))
        {
        }
        private static StackLayout _Content(List<GiphyItem> data, Action<GiphyItem> callback, int size)
        {
            var objects = new ObservableCollection<GiphyItem>(data);
            // 0.74 equals ImageHeight divided by ImageWidth, that is 148 / 200.
            var items = new EmotionsListView<GiphyItem>(objects, obj => { callback?.Invoke(obj); }, size, 0.74);
            var sections = new SearchBar { Style = StyleKit.SearchBarStyle(), BackgroundColor = StyleKit.ContentBackgroundColor, Placeholder = Translation.T("Ieškoti"), PlaceholderColor = StyleKit.SecondaryTextColor, TextColor = StyleKit.ContentTextColor };
            sections.SearchCommand = SingleRunCommand.Create(async () =>
            {
                // The list is cleared before searching, so a null or empty result leaves it empty.
                objects.SafeClear(items);
                var result = await GiphyModel.Search(sections.Text);
                if (result == null || !result.Any())
                    return;
                // Results are appended one at a time to the shared collection.
                result.ForEach(objects.Add);
            }, 1000);
            return new StackLayout
            {
                Spacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    sections,
                    items
                }
            };
        }
    }
}
