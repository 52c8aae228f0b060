/*
 * Builds a sticker grid from every emotion in the item, with no filtering.
 */
using Common.DataModels;
using Common.Helpers;
using System;
using System.Collections.ObjectModel;
namespace Common.Models.Views.Thread
{
    public class EmotionsStickersContainerView : EmotionsContainerView
    {
        public EmotionsStickersContainerView(SmileItem data, Action<UrlItem> callback) : base(_Content(data, callback, 4))
        {
        }
        private static EmotionsListView<UrlItem> _Content(SmileItem item, Action<UrlItem> callback, int size)
        {
            var items = new ObservableCollection<UrlItem>();
            foreach (var emotion in item.Emotions)
            {
                // Media.Smile builds each sticker's image from the emotion's pack and name. The
                // name also becomes the item id.
                var source = Media.Smile(emotion.Pack, emotion.Name);
                items.Add(new UrlItem(emotion.Name.ToString(), source));
            }
            return new EmotionsListView<UrlItem>(items, obj => { callback?.Invoke(obj); }, size);
        }
    }
}
