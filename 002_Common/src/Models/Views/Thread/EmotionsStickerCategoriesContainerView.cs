/*
 * Builds a list of sticker categories. Categories are filtered by id and turned into items showing
 * each category's default icon, and tapping one passes it to the callback.
 */
using Common.DataModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
namespace Common.Models.Views.Thread
{
    public class EmotionsStickerCategoriesContainerView : EmotionsContainerView
    {
        /// <summary>
        /// Categories whose ids are in this list are left out of the picker.
        /// </summary>
        private static readonly List<long> Ignored = new List<long> { 13, 44, 17 };
        public EmotionsStickerCategoriesContainerView(SmileItem data, Action<UrlItem> callback) : base(_Content(data, callback, 4))
        {
        }
        private static EmotionsListView<UrlItem> _Content(SmileItem data, Action<UrlItem> callback, int size)
        {
            // The value 4 is passed to EmotionsListView as its size.
            return new EmotionsListView<UrlItem>(_ToList(data.Categories.Where(x => !Ignored.Contains(x.Id)).ToList()), obj => { callback?.Invoke(obj); }, size);
        }
        /// <summary>
        /// Only categories with both a DefaultPack and a DefaultIcon produce an item. The item's id
        /// is the category id as text, and its image comes from Media.Smile. Null input yields
        /// null.
        /// </summary>
        private static ObservableCollection<UrlItem> _ToList(List<SmileCategoryItem> data)
        {
            if (data == null)
                return null;
            var items = new ObservableCollection<UrlItem>();
            foreach (var item in data)
            {
                if (item.DefaultPack != null)
                {
                    if (item.DefaultIcon != null)
                    {
                        var source = Helpers.Media.Smile(item.DefaultPack.Value, item.DefaultIcon.Value);
                        items.Add(new UrlItem(item.Id.ToString(), source));
                    }
                }
            }
            return items;
        }
    }
}
