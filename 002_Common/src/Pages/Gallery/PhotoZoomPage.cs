/*
 * Full-screen modal showing one photo with a close button that pops the modal. Its content is
 * built once in the constructor. On Android the raw item string goes straight to PhotoView; on
 * other platforms the page resolves a URL itself and passes its own AppImage.
 */
using System;
using Common.Helpers;
using Common.Models;
using Common.Models.Views;
using Xamarin.Forms;

namespace Common.Pages.Gallery
{
    internal class PhotoZoomPage : BaseContentPage
    {
        /// <summary>
        /// Starts at the screen height. OnSizeAllocated then raises it on Android and sets it
        /// exactly on other platforms.
        /// </summary>
        private readonly AppImage _photo = new AppImage { HeightRequest = App.ScreenSize.Height, Aspect = Aspect.AspectFit, IsOpaque = true };

        public PhotoZoomPage(string title, string item)
        {
            Reports.Page(GetType(), TitleReports = "Nuotraukos didinimas");
            Title = title;
            _Content(item);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if (_photo == null)
                return;
            if (Device.RuntimePlatform == Device.Android)
            {
                if (_photo.HeightRequest < height)
                    _photo.HeightRequest = height;
            }
            else
                _photo.HeightRequest = height;
        }

        private void _Content(string item)
        {
            BackgroundColor = ColorPalette.Black.Background;
            if (Device.RuntimePlatform == Device.Android)
            {
                // On Android _photo is never given a source here, though OnSizeAllocated still
                // adjusts its height.
                PhotoView layout = new PhotoView(item, _Line(), 0.9, 0.1, true);
                if (Settings.IsDebugLogEnabled)
                    Content = new DebugLogLayoutView(layout, GetType());
                else
                    Content = layout;
                
            }
            else
            {
                PhotoView layout = new PhotoView(_Photo(item), null, _Line(), 0.9, 0.1, true);
                if (Settings.IsDebugLogEnabled)
                    Content = new DebugLogLayoutView(layout, GetType());
                else
                    Content = layout;
            }
        }

        private StackLayout _Line()
        {
            StackLayout layout = new StackLayout
            {
                Padding = Device.RuntimePlatform == Device.iOS ? new Thickness(0, 45, 15, 0) : new Thickness(0, 15, 15, 0),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Children =
                {
                    AppButton.Image("ico_cancel.png", async (sender, e) => await NavigationPopModalAsync(), 30, 30, "ImageButton", GetType(), "Uždaryti")
                }
            };
            return layout;
        }

        private AppImage _Photo(string item)
        {
            // An empty item gives a null source, so no image is shown. An absolute schema-fixed
            // string is used as is; otherwise the item goes to Media.Gallery, not the GalleryLarge
            // used by the carousel pages.
            ImageSource source = !string.IsNullOrEmpty(item) ? ImageSource.FromUri(new Uri(Media.IsAbsolute(StringHelpers.FixSchema(item, "http")) ? StringHelpers.FixSchema(item, "http") : Media.Gallery(item))) : null;
            _photo.Source = source;
            return _photo;
        }
    }
}
