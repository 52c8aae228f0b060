/*
 * Builds centered notice blocks made of a title, a text, an optional picture and caller-supplied
 * views placed before and after them. There are three layout paths. The view-based constructor
 * wraps a given view. The photos constructor puts a row of photos above a padded content column.
 * Every other constructor delegates to _Content, which builds one column with an optional circular
 * image. In every path the children go in the same order: prepend first, then the generated
 * content, then append. Null prepend/append views and empty title or text are skipped.
 */
namespace Common.Models.Views
{
    using System.Collections.Generic;
    using Xamarin.Forms;

    public class NoticeLayoutView : StackLayout
    {
        /// <summary>
        /// Passed as both the width and the height of each photo in the photo row, giving 100 by
        /// 100 cells.
        /// </summary>
        private const int ImageSize = 100;

        /// <summary>
        /// The prepend and append views are optional and are null-checked, but the main view is
        /// added as given.
        /// </summary>
        public NoticeLayoutView(View view, View prepend, View append)
        {
            this.VerticalOptions = LayoutOptions.CenterAndExpand;
            // Thickness(20, 40) means 20 on the left and right and 40 on the top and bottom.
            this.Padding = new Thickness(20, 40);
            this.Spacing = 20;

            if (prepend != null)
            {
                this.Children.Add(prepend);
            }

            this.Children.Add(view);

            if (append != null)
            {
                this.Children.Add(append);
            }
        }

        public NoticeLayoutView(string text)
        {
            this._Content(text, null, null, null, null);
        }

        public NoticeLayoutView(string text, string title)
        {
            this._Content(text, title, null, null, null);
        }

        /// <summary>
        /// The photo row is added before the content column, and this layout's spacing is 0. The
        /// only gap between them therefore comes from the column's own padding of 20. The blur flag
        /// is passed to the photo row unchanged.
        /// </summary>
        public NoticeLayoutView(string text, string title, IReadOnlyCollection<string> photos, View prepend = null, View append = null, bool blur = false)
        {
            StackLayout cl = new StackLayout()
            {
                Padding = 20,
                Spacing = 20
            };

            if (prepend != null)
            {
                cl.Children.Add(prepend);
            }

            // The title uses the H3 style here, while _Content uses H1. Both labels are always
            // centered because this path has no image to align against.
            if (!string.IsNullOrEmpty(title))
            {
                cl.Children.Add(new Label()
                {
                    Text = title,
                    Style = StyleKit.ContentLabelStyleH3(),
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center
                });
            }

            if (!string.IsNullOrEmpty(text))
            {
                cl.Children.Add(new Label()
                {
                    Text = text,
                    Style = StyleKit.ContentLabelStyle(),
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center
                });
            }

            if (append != null)
            {
                cl.Children.Add(append);
            }

            // The photos collection goes to the mini view without a null or empty check, so any
            // handling of those cases is up to that view.
            HorizontalPhotoListMiniView photorow = new HorizontalPhotoListMiniView(photos, ImageSize, ImageSize, null, blur);

            this.Spacing = 0;
            this.HorizontalOptions = LayoutOptions.CenterAndExpand;
            this.VerticalOptions = LayoutOptions.CenterAndExpand;
            this.Children.Add(photorow);
            this.Children.Add(cl);
        }

        public NoticeLayoutView(string text, string title, View prepend, View append)
        {
            this._Content(text, title, null, prepend, append);
        }

        public NoticeLayoutView(ImageSource source, string text)
        {
            this._Content(text, null, source, null, null);
        }

        public NoticeLayoutView(ImageSource source, string text, string title)
        {
            this._Content(text, title, source, null, null);
        }

        public NoticeLayoutView(ImageSource source, string text, string title, View prepend, View append)
        {
            this._Content(text, title, source, prepend, append);
        }

        /// <summary>
        /// This method only appends to Children, so it builds one complete layout for each
        /// constructor call. The outer stack fills the space and the inner column centers itself
        /// vertically inside it.
        /// </summary>
        private void _Content(string text, string title, ImageSource source, View prepend, View append)
        {
            StackLayout cl = new StackLayout()
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Spacing = 0
            };

            this.HorizontalOptions = LayoutOptions.FillAndExpand;
            this.VerticalOptions = LayoutOptions.FillAndExpand;
            this.Spacing = 20;
            // On Android the padding is 20 at the sides and 40 at the top and bottom. Elsewhere it
            // is 20 at the sides, 0 at the top and 120 at the bottom, which pushes the centered
            // column upward.
            this.Padding = Device.RuntimePlatform == Device.Android ? new Thickness(20, 40) : new Thickness(20, 0, 20, 120);

            if (prepend != null)
            {
                cl.Children.Add(prepend);
            }

            // The circular image is 100 by 100 with a 20 bottom margin. The column has zero
            // spacing, so these margins provide all the vertical gaps between items.
            if (source != null)
            {
                cl.Children.Add(new CircleImage()
                {
                    Aspect = Aspect.AspectFill,
                    IsOpaque = true,
                    WidthRequest = 100,
                    HeightRequest = 100,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    Source = source,
                    Margin = new Thickness(0, 0, 0, 20)
                });
            }

            // The alignment depends on whether there is an image. With an image, the title and
            // text are centered under it. Without one, they are start-aligned like ordinary
            // paragraph text.
            if (!string.IsNullOrEmpty(title))
            {
                cl.Children.Add(new Label()
                {
                    Text = title,
                    Style = StyleKit.ContentLabelStyleH1(),
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = source == null ? TextAlignment.Start : TextAlignment.Center,
                    Margin = new Thickness(0, 0, 0, 20),
                    Padding = 0
                });
            }

            if (!string.IsNullOrEmpty(text))
            {
                cl.Children.Add(new Label()
                {
                    Text = text,
                    Style = StyleKit.ContentLabelStyle(),
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = source == null ? TextAlignment.Start : TextAlignment.Center,
                    Margin = new Thickness(0, 0, 0, 20),
                    Padding = 0
                });
            }

            if (append != null)
            {
                cl.Children.Add(append);
            }

            this.Children.Add(cl);
        }
    }
}
