/*
 * Shows an animated image from a URL inside a data template, using the item's URL when the binding
 * context is a UrlItem or a GiphyItem.
 */
using Common.DataModels;
using Common.Models;
using Common.Models.Views;
using Xamarin.Forms;

namespace Common.Models.DataTemplates
{
    public class UrlItemDataTemplateViewModel : BaseDataTemplateViewModel
    {
        private readonly GifView _view;

        public UrlItemDataTemplateViewModel(double height) : base(StyleKit.ContentBackgroundColor)
        {
            _view = new GifView {HeightRequest = height};

            var layout = new AbsoluteLayout();
            var overlay = new StackLayout();

            AbsoluteLayout.SetLayoutFlags(_view, AbsoluteLayoutFlags.All);
            // Proportional bounds of 0,0,1,1 make the GIF view and the overlay each fill the whole
            // layout. The overlay is added second, so it sits above the image.
            AbsoluteLayout.SetLayoutBounds(_view, Rectangle.FromLTRB(0, 0, 1, 1));
            
            AbsoluteLayout.SetLayoutFlags(overlay, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(overlay, Rectangle.FromLTRB(0, 0, 1, 1));
            
            layout.Children.Add(_view);
            layout.Children.Add(overlay);

            this.Children.Add(layout);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Any other binding context, including null, leaves the previously set URL in place.
            if (BindingContext is UrlItem urlItem)
            {
                _view.SetUrl(urlItem.Url);
            } 
            else if (BindingContext is GiphyItem giphyItem)
            {
                _view.SetUrl(giphyItem.Url);
            }
        }
    }
}
