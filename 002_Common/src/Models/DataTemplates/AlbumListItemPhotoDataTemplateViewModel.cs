/*
 * Album tile that, for albums the viewer can open, puts a bar with comments, like and actions
 * buttons into both hook slots of the base layout. On another user's album that is locked (needs
 * permission, request sent, request denied, or needs payment), the base's empty block is used
 * instead. hideIcons is always passed as false.
 */
using System;
using System.Collections.Generic;
using Common.DataModels;
using Common.Models.Views;
using Xamarin.Forms;
using Common.Helpers;

namespace Common.Models.DataTemplates
{
    public class AlbumListItemPhotoDataTemplateViewModel : AlbumListItemDataTemplateViewModel
    {
        /// <summary>
        /// These keep their own copies of constructor arguments that the base stores in private
        /// fields.
        /// </summary>
        private readonly bool _isMe;
        private readonly Dictionary<long, string> _totalLikesCache;
        private readonly Action<AlbumListItem> _commentsCallback;
        private readonly Action<AlbumListItem> _actionSheetCallback;

        public AlbumListItemPhotoDataTemplateViewModel(Size screenSize, int size, string icon, bool isMe, bool hideTitle, 
            Dictionary<long, string> totalLikesCache, Action<AlbumListItem> commentsCallback, Action<AlbumListItem> actionSheetCallback = null) 
            : base(screenSize, size, icon, isMe, hideTitle, false, totalLikesCache, commentsCallback)
        {
            _isMe = isMe;
            _totalLikesCache = totalLikesCache;
            _commentsCallback = commentsCallback;
            _actionSheetCallback = actionSheetCallback;
        }

        /// <summary>
        /// Sending ActionSheet to ActionSheetBlock makes the title layout show the same bar as the
        /// other layouts.
        /// </summary>
        protected override StackLayout ActionSheet(AlbumListItem item)
        {
            return ActionSheetBlock(item);
        }

        protected override StackLayout ActionSheetBlock(AlbumListItem item)
        {
            // The owner always gets the full bar, whatever the album's permission type.
            if (!_isMe)
            {
                if (item.Type == AlbumPermissionType.NeedPermission ||
                    item.Type == AlbumPermissionType.RequestSent ||
                    item.Type == AlbumPermissionType.RequestDenied ||
                    item.Type == AlbumPermissionType.NeedToPay)
                    {
                        return base.ActionSheetBlock(item);
                    }
            }

            // Comments and like sit on the left and actions are pushed right by EndAndExpand. Taps
            // pass the item to the callbacks; a null callback, such as the default actions
            // callback, makes the tap do nothing.
            var container = new StackLayout
            {
                Padding = new Thickness(5, 0, 5, 5),
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.Start,
                        Orientation = StackOrientation.Horizontal,
                        Children =
                        {
                            AlbumListButton.Comments(item, () =>
                            {
                                _commentsCallback?.Invoke(item);
                            }),
                            AlbumListButton.Like(item, AlbumListButton.ButtonSize.Normal, _totalLikesCache)
                        }
                    },
                    new StackLayout
                        {
                        HorizontalOptions = LayoutOptions.EndAndExpand,
                        Children =
                        {
                            AlbumListButton.Actions(() =>
                            {
                                _actionSheetCallback?.Invoke(item);
                            })
                        }
                    }
                }
            };

            return container;
        }
    }
}
