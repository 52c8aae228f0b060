/*
 * Fixed-size photo cell that shows one AlbumListItem's photo inside a Frame with a corner radius
 * of 10 and a margin of 2, which clips the image. On each rebinding it loads Photo as an absolute
 * URI or clears the image when Photo is empty.
 */
using System;
using Common.DataModels;
using Common.Models.Views;
using Common.Helpers;
using Xamarin.Forms;

namespace Common.Models.DataTemplates
{
    public class AlbumPhotoDataTemplateViewModel : BaseDataTemplateViewModel
    {
        /// <summary>
        /// The dark-mode setting is read once, when the tile is created, so changing it later does
        /// not change the placeholder of existing tiles.
        /// </summary>
        private readonly AppImage _photo = new AppImage
        {
            LoadingPlaceholder = PropertyStorage.IsDarkModeEnabled ? "ico_bg_grey_darker.png" : "ico_bg_grey.png",
            IsOpaque = true
        };

        public AlbumPhotoDataTemplateViewModel(Size size) : base(StyleKit.ContentBackgroundColor)
        {
            WidthRequest = size.Width;
            HeightRequest = size.Height;

            _photo.WidthRequest = size.Width;
            _photo.HeightRequest = size.Height;

            Padding = 0;
            Margin = 0;
            BackgroundColor = StyleKit.ContentBackgroundColor;

            Children.Add(new Frame()
            {
                Padding = 0,
                Margin = 2,
                CornerRadius = 10,
                HasShadow = false,
                IsClippedToBounds = true,
                WidthRequest = size.Width,
                HeightRequest = size.Height,
                Content = _photo,
            });
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (!(BindingContext is AlbumListItem item))
                return;

            // An empty photo clears the previous source, so a recycled tile does not keep the old
            // image.
            if (string.IsNullOrEmpty(item.Photo))
            {
                _photo.Source = null;
                return;
            }

            // Photo must be an absolute URI for new Uri; unlike the list tile, no relative-path
            // expansion is done here.
            _photo.Source = ImageSource.FromUri(new Uri(item.Photo));
        }
    }
}
