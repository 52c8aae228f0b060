/*
 * Builds read-only views for two kinds of newsfeed attachment, each created from a JSON string.
 * Each constructor deserializes its string into a typed attachment object and lays out controls
 * from that object's fields. For a null string, or JSON that deserializes to null, the constructor
 * returns early and leaves an empty StackLayout. The link view shows an optional thumbnail beside
 * a column of title, link and description, and opens the link in a WebPage when tapped. The photo
 * view shows one image scaled to fit on a black background.
 */
namespace Common.Models.Views
{
    using Common.DataModels;
    using Common.Helpers;
    using Common.Pages;
    using Newtonsoft.Json;
    using Xamarin.Forms;

    internal class NewsfeedDataTypeLink : StackLayout
    {
        public NewsfeedDataTypeLink(string item)
        {
            Reports.Assert(item != null, typeof(NewsfeedDataTypeLink), nameof(NewsfeedDataTypeLink), "item == null");
            // The assert only reports the problem, so this return is what stops the constructor;
            // the control stays an empty StackLayout with default layout settings.
            if (item == null)
            {
                return;
            }

            // A JSON null literal deserializes to null, which the next guard handles the same way
            // as a null string.
            NewsfeedAttachmentTypeLink obj = JsonConvert.DeserializeObject<NewsfeedAttachmentTypeLink>(item);

            Reports.Assert(obj != null, typeof(NewsfeedDataTypeLink), nameof(NewsfeedDataTypeLink), "obj == null");
            if (obj == null)
            {
                return;
            }

            // The layout options are set only after both guards pass, so an instance that failed
            // to load keeps the defaults.
            this.Spacing = 10;
            this.HorizontalOptions = LayoutOptions.FillAndExpand;
            this.Orientation = StackOrientation.Horizontal;

            // The thumbnail is added before the text column, so in this horizontal stack it sits
            // on the left with a fixed width of 70.
            if (!string.IsNullOrEmpty(obj.Image))
            {
                this.Children.Add(new AppImage()
                {
                    WidthRequest = 70,
                    Aspect = Aspect.AspectFit,
                    IsOpaque = true,
                    Source = new UriImageSource()
                    {
                        Uri = new System.Uri(Helpers.Media.Gallery(obj.Image, null, null, "profile", string.Empty))
                    }
                });
            }

            // The inner stack keeps its default vertical orientation and zero spacing, so title,
            // link and description sit directly on top of one another to the right of the
            // thumbnail.
            StackLayout ss = new StackLayout()
            {
                Spacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            ss.Children.Add(new Label()
            {
                Style = StyleKit.ContentLabelStyle(),
                FontAttributes = FontAttributes.Bold,
                TextColor = StyleKit.PrimaryBackgroundColor,
                LineBreakMode = LineBreakMode.WordWrap,
                Text = obj.Title
            });

            ss.Children.Add(new Label()
            {
                Style = StyleKit.ContentLabelStyleH5(),
                TextColor = ColorPalette.Grey.Background,
                LineBreakMode = LineBreakMode.WordWrap,
                Text = obj.Link
            });

            ss.Children.Add(new Label()
            {
                Style = StyleKit.ContentLabelStyleH5(),
                TextColor = ColorPalette.Grey.Background,
                LineBreakMode = LineBreakMode.WordWrap,
                Text = obj.Description
            });

            this.Children.Add(ss);

            // The tap target is the whole row, so tapping the image or any label opens the link,
            // using the title as the page title.
            this.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = SingleRunCommand.Create(async () =>
                {
                    await this.Navigation.PushAsync(new WebPage(obj.Link, obj.Title));
                }, 1000)
            });
        }
    }

    internal class NewsfeedDataTypePhoto : StackLayout
    {
        public NewsfeedDataTypePhoto(string item)
        {
            Reports.Assert(item != null, typeof(NewsfeedDataTypePhoto), nameof(NewsfeedDataTypePhoto), "item == null");
            if (item == null)
            {
                return;
            }

            NewsfeedAttachmentTypePhoto obj = JsonConvert.DeserializeObject<NewsfeedAttachmentTypePhoto>(item);

            Reports.Assert(obj != null, typeof(NewsfeedDataTypePhoto), nameof(NewsfeedDataTypePhoto), "obj == null");
            if (obj == null)
            {
                return;
            }

            // The black background fills the space that AspectFit leaves empty when the image's
            // proportions do not match the row.
            this.BackgroundColor = ColorPalette.Black.Background;
            this.HorizontalOptions = LayoutOptions.FillAndExpand;

            this.Children.Add(new AppImage()
            {
                Aspect = Aspect.AspectFit,
                IsOpaque = true,
                Source = new UriImageSource()
                {
                    Uri = new System.Uri(
                        StringHelpers.FixSchema(obj.Src.Replace("/s_", "/"), "http"))
                }
            });
        }
    }
}
