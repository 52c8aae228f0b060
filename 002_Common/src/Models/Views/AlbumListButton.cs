/*
 * Builds small tappable overlay buttons for album photos (love, like, comments, share, download,
 * zoom, actions) and returns each one as a Xamarin.Forms view. Every builder goes through _Button.
 * That method takes the outer layout from Block, a transparent StackLayout holding a
 * half-transparent rounded Frame from BlockRounded, whose content is the icon-and-count row from
 * BlockContent. It then attaches a tap command that runs the handler on the main thread with that
 * outer layout. Handlers that change the look clear the outer layout's children and add a new
 * block, so the view already on the page stays the same object. Like keeps its state in captured
 * locals plus an optional caller-owned dictionary read through _Liked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Helpers;
using Common.DataModels;
using Common.Pages.Gallery;
using Xamarin.Essentials;
using Xamarin.Forms;
using Connectivity = Common.Helpers.Connectivity;

namespace Common.Models.Views
{
    public static class AlbumListButton
    {
        /// <summary>
        /// Image file names handed to AppImage as sources in BlockContent. The blue and red vote
        /// icons mark a liked photo, blue in light mode and red in dark mode.
        /// </summary>
        private const string IconComments = "ico_message_white.png";
        private const string IconVoting = "ico_vote_white.png";
        private const string IconVotingBlue = "ico_vote_blue.png";
        private const string IconVotingRed = "ico_vote_red.png";
        private const string IconShare = "ico_share_white.png";
        private const string IconZoomIn = "ico_zoom_in_white.png";
        private const string IconActions = "ico_settings_white.png";
        private const string IconDownload = "ico_download_white.png";
        private const string IconDownloadRed = "ico_download_red.png";
        
        //для Profile
        private const string IconLovedActive = "ico_heart.png";
        private const string IconLoved = "ico_heart_white.png";

        /// <summary>
        /// The tap handler captures the loved flag and flips it on each tap, so the button toggles
        /// by itself. The caller only learns of a tap through callback, which runs after the icon
        /// swap and receives no state.
        /// </summary>
        public static View Love(bool loved, Action callback, ButtonSize size = ButtonSize.Normal)
        {
            string icon = loved ? IconLovedActive :IconLoved;
            string text = "";
            var view = _Button(icon, text, layout =>
            {
                // Offline taps are ignored entirely: there is no toggle, no redraw and no
                // callback.
                if (!Connectivity.IsConnected)
                {
                    return;
                }

                loved = !loved;
                
                if (layout.Children.Any())
                {
                    layout.Children.Clear();
                }

                // The text is empty, so BlockContent adds only the icon. Passing null for the
                // colour keeps the white default.
                layout.Children.Add(BlockRounded(loved ? IconLovedActive : IconLoved, "", null, size));

                callback?.Invoke();
                
            },null, size);
            return view;
        }
        /// <summary>
        /// When cached is given, the caller keeps it across rebuilt buttons. It maps an item id to
        /// the like-count text to show, and an entry also makes _Icon and _TextColor draw the liked
        /// style even when item.Liked is false.
        /// </summary>
        public static View Like(AlbumListItem item, ButtonSize size = ButtonSize.Normal, Dictionary<long, string> cached = null)
        {
            Reports.Assert(item != null, typeof(AlbumListButton), nameof(Like), "item == null");
            if(item == null)
            {
                return new StackLayout();
            }

            bool liked = item.Liked;
            // The count prefers the cached text. For example, cached {42: "5"} with item 42 shows
            // 5 whatever item.TotalLikes holds.
            string totalLikes = cached != null && cached.TryGetValue(item.Id, out var x) ? x : item.TotalLikes.ToString();
            string icon = _Icon(liked, item.Id, cached);
            Color textColor = _TextColor(liked, item.Id, cached);
            var view = _Button(icon, totalLikes, layout => {
                // Once liked, taps do nothing, so this button can add a like but never remove one.
                if (liked)
                {
                    return;
                }

                if (!Connectivity.IsConnected)
                {
                    return;
                }

                // The UI is updated before the server call, so the new count and colour appear at
                // once. A null response returns without reverting them.
                ExtendedMainThread.BeginInvokeOnMainThread(async () => {
                    liked = !liked;
                    
                    // The count is derived from the item's own total: TotalLikes 4 gives "5". An
                    // existing cache entry for the id is left unchanged.
                    string totalNow = (item.TotalLikes + 1).ToString();
                    if (cached != null && !cached.ContainsKey(item.Id))
                    {
                        cached.Add(item.Id, totalNow);
                    }

                    icon = _Icon(liked, item.Id, cached);
                    textColor = _TextColor(liked, item.Id, cached);
                    if (layout.Children.Any())
                    {
                        layout.Children.Clear();
                    }
                    layout.Children.Add(BlockRounded(icon, totalNow, textColor, size));

                    // Flags the album page to reload, so it picks up the new like the next time it
                    // is shown.
                    PropertyStorage.SetShouldReloadPage(typeof(AlbumPage));
                    
                    var response = await Models.Service.GalleryModel.Like(item.Id, GalleryLikeType.Photo);
                    if (response == null)
                    {
                        return;
                    }

                    // After a successful like, the stored cache entries are dropped: the album one
                    // is keyed by AlbumId, and the gallery-profile and member-profile ones by
                    // UserId.
                    if (Settings.IsDbCacheEnabled)
                    {
                        await Models.Db.CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.GalleryProfileAlbum, item.AlbumId);
                        
                        await Models.Db.CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.GalleryProfile, item.UserId);
                        await Models.Db.CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.MemberProfile, item.UserId);
                    }                                                     
                    
                });
            }, textColor, size);
            return view;
        }

        /// <summary>
        /// Shows the item's TotalComments as text. The tap only forwards to callback and does not
        /// change the button.
        /// </summary>
        public static View Comments(AlbumListItem item, Action callback, ButtonSize size = ButtonSize.Normal)
        {
            Reports.Assert(item != null, typeof(AlbumListButton), nameof(Comments), "item == null");
            if(item == null)
            {
                return new StackLayout();
            }

            var view = _Button(IconComments, $"{item.TotalComments}", _ => {
                callback?.Invoke();
            }, null, size);
            return view;
        }

        public static View Actions(Action callback, ButtonSize size = ButtonSize.Normal)
        {
            var view = _Button(IconActions, null, _ => {
                callback?.Invoke();
            }, null, size);
            return view;
        }

        /// <summary>
        /// Takes a photo path or URL. A null path logs an assertion and yields an empty layout with
        /// no tap behaviour.
        /// </summary>
        public static View Share(string item, ButtonSize size = ButtonSize.Normal)
        {
            Reports.Assert(item != null, typeof(AlbumListButton), nameof(Share), "item == null");
            if(item == null)
            {
                return new StackLayout();
            }

            var view = _Button(IconShare, null, async _ => {
                // An absolute URL (after FixSchema with http) is shared as it is. Otherwise the
                // path becomes a gallery URL with no width or height. An empty path leaves image
                // null, and the tap does nothing.
                var image = !string.IsNullOrEmpty(item) 
                    ? (Media.IsAbsolute(item.FixSchema("http")) ? item.FixSchema("http") : Media.Gallery(item, null, null, "profile"))
                    : null;
                if(string.IsNullOrEmpty(image))
                {
                    return;
                }
                await Xamarin.Essentials.Share.RequestAsync(new ShareTextRequest(){ Uri = image});
            }, null, size);
            return view;
        }

        public static View Download(Action callback, ButtonSize size = ButtonSize.Normal)
        {
            // After a tap the icon turns red and the rounded background is gone, because the outer
            // layout now holds a bare BlockContent instead of BlockRounded. The callback runs
            // afterwards, on the main thread.
            var view = _Button(IconDownload, null, layout => {
                ExtendedMainThread.BeginInvokeOnMainThread(() => {
                    if(layout.Children.Any())
                    {
                        layout.Children.Clear();
                    }
                    layout.Children.Add(BlockContent(IconDownloadRed, null, null, size));
                    callback?.Invoke();
                });
            }, null, size);
            return view;
        }

        /// <summary>
        /// Always uses the Normal size.
        /// </summary>
        public static View ZoomIn(Action callback)
        {
            var view = _Button(IconZoomIn, null, _ => {
                callback?.Invoke();
            });
            return view;
        }

        public static View Share(AlbumListItem item, ButtonSize size = ButtonSize.Normal)
        {
            Reports.Assert(item != null, typeof(AlbumListButton), nameof(Share), "item == null");
            if(item == null)
            {
                return new StackLayout();
            }
            // Passes item.Photo on, so a null Photo hits the string overload's null check.
            return Share(item.Photo, size);
        }

        /// <summary>
        /// Draws the half-transparent black pill (corner radius 6, padding 7 by 3) that sits behind
        /// the icon and count.
        /// </summary>
        private static Frame BlockRounded(string icon, string text, Color? textColor = null, ButtonSize size = ButtonSize.Normal)
        {
            var view = new Frame(){
                HasShadow = false,
                CornerRadius = 6,
                Padding = new Thickness(7, 3),
                BackgroundColor = ColorPalette.Black.Background.MultiplyAlpha(0.5),
                Content = BlockContent(icon, text, textColor, size)
            };
            return view;
        }

        /// <summary>
        /// Returns the transparent outer layout that tap handlers clear and refill. Zero spacing
        /// keeps it tight around its single child.
        /// </summary>
        public static StackLayout Block(string icon, string text, Color? textColor = null, ButtonSize size = ButtonSize.Normal) 
        {
            var layout = new StackLayout(){
                Spacing = 0,
                BackgroundColor = Color.Transparent
            };
            layout.Children.Add(BlockRounded(icon, text, textColor, size));
            return layout;
        }

        public static StackLayout BlockContent(string icon, string text, Color? textColor = null, ButtonSize size = ButtonSize.Normal)
        {
            // Small gives a 15-unit icon and the H5 label style. Normal gives 20 and the regular
            // content style.
            int imageSize = size == ButtonSize.Small ? 15 : 20;
            var labelStyle = size == ButtonSize.Small ? StyleKit.ContentLabelStyleH5() : StyleKit.ContentLabelStyle();
            
            var layout = new StackLayout(){
                BackgroundColor = Color.Transparent,
                Orientation = StackOrientation.Horizontal,
                Spacing = 3
            };
            // The icon and the label are each added only when their string is non-empty, so
            // buttons built with null text show just the icon.
            if(!string.IsNullOrEmpty(icon))
            {
                layout.Children.Add(new AppImage(){
                    WidthRequest = imageSize,
                    Source = icon,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Center,
                    BackgroundColor = Color.Transparent
                });
            }
            if(!string.IsNullOrEmpty(text))
            {
                // The label text is white from the palette unless a colour is passed, as Like does
                // for the liked state.
                layout.Children.Add(new Xamarin.Forms.Label(){
                    Text = text,
                    TextColor = textColor ?? ColorPalette.White.Background,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.End,
                    Style = labelStyle
                });
            }
            return layout;
        }

        /// <summary>
        /// With a null callback the block is returned without any gesture. Otherwise the tap
        /// command comes from SingleRunCommand.Create, and its body moves to the main thread before
        /// passing the outer layout to callback.
        /// </summary>
        private static StackLayout _Button(string icon, string text, Action<StackLayout> callback, Color? textColor = null, ButtonSize size = ButtonSize.Normal)
        {
            var layout = Block(icon, text, textColor, size);
            if(callback == null)
            {
                return layout;
            }

            var tapRecognizer = new TapGestureRecognizer() 
            {
                Command = SingleRunCommand.Create(() =>
                {
                   ExtendedMainThread.BeginInvokeOnMainThread(() =>
                   {
                       callback(layout);
                   });
                })
            };
            layout.GestureRecognizers.Add(tapRecognizer);
            return layout;
        }
        
        /// <summary>
        /// Vote icon: white when not liked; when liked, red in dark mode and blue otherwise.
        /// </summary>
        private static string _Icon(bool liked, long id, Dictionary<long, string> cached = null) 
        {
            if(!_Liked(liked, id, cached))
            {
                return IconVoting;
            }
            return PropertyStorage.IsDarkModeEnabled ? IconVotingRed : IconVotingBlue;
        }

        private static Color _TextColor(bool liked, long id, Dictionary<long, string> cached = null)
        {
            if(!_Liked(liked, id, cached))
            {
                return ColorPalette.White.Background;
            }
            return PropertyStorage.IsDarkModeEnabled ? ColorPalette.Red.Background : ColorPalette.Blue.Background;
        }

        /// <summary>
        /// Returns true when the item is liked or the cache holds its id. For id 42, liked false
        /// with cached containing 42 gives true, while liked false with a null cache gives false.
        /// </summary>
        private static bool _Liked(bool liked, long id, Dictionary<long, string> cached = null) 
        {
            if(!liked && (cached == null || !cached.ContainsKey(id)))
            {
                return false;
            }
            return true;
        }

        public enum ButtonSize { Small, Normal }
    }
}
