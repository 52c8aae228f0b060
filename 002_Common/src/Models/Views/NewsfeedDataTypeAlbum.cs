/*
 * Builds a newsfeed entry for album activity from a JSON attachment string. It shows a heading row
 * with an optional "new album" caption and the album name, then a row of thumbnails with one image
 * per photo. Null input, or JSON that deserializes to null, is reported through
 * Helpers.Reports.Assert and leaves the layout empty. Tapping the entry pushes an AlbumPage for
 * the attachment's AlbumId.
 */
using System;
using Common.DataModels;
using Common.Models;
using Common.Models.Locale;
using Common.Models.Route;
using Common.Pages.Gallery;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Common.Models.Views
{
    internal class NewsfeedDataTypeAlbum : StackLayout
    {
        public NewsfeedDataTypeAlbum(string item)
        {
            Helpers.Reports.Assert(item != null, typeof(NewsfeedDataTypeAlbum), nameof(NewsfeedDataTypeAlbum), $"{nameof(item)} == null");
            if (item == null) return;

            var attachment = JsonConvert.DeserializeObject<NewsfeedAttachmentTypeAlbum>(item);

            Helpers.Reports.Assert(attachment != null, typeof(NewsfeedDataTypeAlbum), nameof(NewsfeedDataTypeAlbum), "obj == null");
            if (attachment == null) return;

            Spacing = 10;
            HorizontalOptions = LayoutOptions.FillAndExpand;
            Orientation = StackOrientation.Vertical;

            var topLayout = new StackLayout {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Children = {
                    new Label { Style = StyleKit.ContentLabelStyle(), FontAttributes = FontAttributes.Bold, TextColor = StyleKit.SecondaryTextColor, LineBreakMode = LineBreakMode.NoWrap, Text = attachment.NewAlbum ? Translation.T("Sukūrė naują albumą") : string.Empty },
                    new Label { Style = StyleKit.ContentLabelStyle(), FontAttributes = FontAttributes.Bold, TextColor = StyleKit.PrimaryBackgroundColor, LineBreakMode = LineBreakMode.NoWrap, Text = attachment.AlbumName },
                }
            };

            Children.Add(topLayout);

            var bottomLayout = new StackLayout {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 10,
            };

            // Each photo's Value is turned into a gallery URL by Helpers.Media.Gallery, and the
            // Uri constructor throws if that string is not a valid absolute URI.
            foreach (var p in attachment.Photos) bottomLayout.Children.Add(new AppImage { Source = new UriImageSource { Uri = new Uri(Helpers.Media.Gallery(p.Value)) }, WidthRequest = 70, Aspect = Aspect.AspectFit, IsOpaque = true });
            // The recognizer is attached to the whole layout, so a tap on either the heading or a
            // thumbnail navigates.
            var recognizer = new TapGestureRecognizer { Command = SingleRunCommand.Create(async () => await Navigation.PushAsync(new AlbumPage(new AlbumListItem { Id = attachment.AlbumId }))) };
            GestureRecognizers.Add(recognizer);

            Children.Add(bottomLayout);
        }
    }
}
