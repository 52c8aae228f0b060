/*
 * Album tile variant that fills both action slots of the base layout with a single actions button,
 * which hands the bound item to a caller-supplied callback. The base constructor gets false for
 * hideIcons and null for the comments callback, so a comments button built by the base does
 * nothing when tapped.
 */
using System;
using Common.DataModels;
using Common.Models.Views;
using Xamarin.Forms;

namespace Common.Models.DataTemplates
{
    public class
        AlbumListItemActionSheetDataTemplateViewModel : AlbumListItemDataTemplateViewModel
    {
        private readonly Action<AlbumListItem> _actionSheetCallback;


        public AlbumListItemActionSheetDataTemplateViewModel(Size screenSize, int size, string icon, bool isMe,
            bool hideTitle, System.Collections.Generic.Dictionary<long, string> totalLikesCache,
            Action<AlbumListItem> actionSheetCallback)
            : base(screenSize, size, icon, isMe, hideTitle, false, totalLikesCache, null)
        {
            _actionSheetCallback = actionSheetCallback;
        }


        /// <summary>
        /// Both hooks return the same actions button, so the title layout and the counter and
        /// fallback layouts of the base all end with it.
        /// </summary>
        protected override StackLayout ActionSheetBlock(AlbumListItem item)
        {
            return ActionSheet(item);
        }

        protected override StackLayout ActionSheet(AlbumListItem item)
        {
            var action = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.EndAndExpand
            };

            action.Children.Add(AlbumListButton.Actions(() => { _actionSheetCallback?.Invoke(item); }));

            return action;
        }
    }
}
