/*
 * Builds a horizontally scrolling strip of fixed-size photo thumbnails from either bare photo
 * strings or member items. Both constructors share _Photo for URL resolution, the loading
 * placeholder and tap handling. A null list leaves the ScrollView without content.
 */
using System;
using System.Collections.Generic;
using Common.DataModels;
using Common.Helpers;
using Xamarin.Forms;

namespace Common.Models.Views
{
    public class HorizontalPhotoListMiniView : ScrollView
    {
        /// <summary>
        /// Strings carry no sex value, so 0 is passed to the profile URL builder.
        /// </summary>
        public HorizontalPhotoListMiniView(IReadOnlyCollection<string> list, int width, int height, Action callback = null,
            bool blur = false)
        {
            if (list == null)
            {
                return;
            }

            var stackLayout = new StackLayout
            { Orientation = StackOrientation.Horizontal, HeightRequest = height, Padding = new Thickness(0, 20), Spacing = 10};
            
            foreach (var item in list)
            {
                var v = _Photo(item, 0, width, height, callback, blur);
                stackLayout.Children.Add(v);
            }

            Orientation = ScrollOrientation.Horizontal;
            Content = stackLayout;
        }
        
        public HorizontalPhotoListMiniView(IReadOnlyCollection<MemberListMiniItem> list, int width, int height, Action callback = null,
            bool blur = false)
        {
            if (list == null)
            {
                return;
            }

            var stackLayout = new StackLayout
            { Orientation = StackOrientation.Horizontal, HeightRequest = height, Padding = new Thickness(0, 20), Spacing = 10};
            
            foreach (var item in list)
            {
                var v = _Photo(item.Photo, item.Sex, width, height, callback, blur);
                stackLayout.Children.Add(v);
            }

            Orientation = ScrollOrientation.Horizontal;
            Content = stackLayout;
        }

        private static View _Photo(string url, int sex, int width, int height, Action callback, bool blur = false)
        {
            // A URL that is absolute after FixSchema is used directly. Otherwise a 100x100 profile
            // URL is requested whatever the width and height are, with blur parameters added when
            // blur is set.
            var img = Media.IsAbsolute(url?.FixSchema()) ? url.FixSchema() : blur
                ? Media.Profile(url, sex, width:100, height:100, action: Media.ActionBlur, scale: true,
                    blurRadius: 10, blurSigma: 20)
                : Media.Profile(url, sex, width:100, height:100, action: Media.ActionProfile, scale: true);

            // The placeholder is sized to the displayed thumbnail, not to the 100x100 image
            // request.
            var i = new AppImage
            {
                Aspect = Aspect.AspectFill, IsOpaque = true,
                WidthRequest = width, HeightRequest = height,
                BackgroundColor = StyleKit.NavigationBackgroundColor,
                LoadingPlaceholder = Media.PlaceholderImg(width,height, Media.ActionProfile),
                Source = img,
            };

            if (callback != null)
            {
                // Every thumbnail invokes the same callback with no argument, so the callback
                // cannot tell which photo was tapped.
                var p = new TapGestureRecognizer { Command = SingleRunCommand.Create(callback.Invoke) };
                i.GestureRecognizers.Add(p);
            }

            return i;
        }
    }
}
