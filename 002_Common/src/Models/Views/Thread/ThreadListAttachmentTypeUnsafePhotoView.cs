using Common.DataModels;
using Common.Models.Locale;
using Common.Pages.Gallery;
using Xamarin.Forms;
using Common.Helpers;

namespace Common.Models.Views.Thread
{
    /// <summary>
    /// Covers a possibly explicit photo with a warning panel until the user taps to reveal it.
    /// </summary>
    class ThreadListAttachmentTypeUnsafePhotoView : BaseThreadListView
    {
        private const int PhotoSize = 200;
        private const int PhotoSizeSmall = 50;

        private View _Overlay(View content)
        {
            var overlay = new StackLayout
            {
                BackgroundColor = ColorPalette.Grey200.Background,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Padding = 20,
                Children =
                {
                    new Label
                    {
                        TextColor = ColorPalette.Grey200.Text,
                        Style = StyleKit.ContentLabelStyleH5(),
                        FontAttributes = FontAttributes.Italic,
                        Text = Translation.T("Dėmesio! Šioje nuotraukoje gali būti atvaizduotas seksualinio pobūdžio turinys. Norėdama peržiūrėti, spausk čia.")
                    }
                }
            };

            var layout = new StackLayout
            {
                Children =
                {
                    overlay
                }
            };

            // One tap swaps the warning for the real content; SingleRunCommand with 1000 guards
            // against a double tap adding content twice.
            overlay.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = SingleRunCommand.Create(() =>
                {
                    // The swap is marshalled to the main thread since it mutates the visual tree.
                    ExtendedMainThread.BeginInvokeOnMainThread(() =>
                    {
                        layout.Children.Clear();
                        layout.Children.Add(content);
                    });
                }, 1000)
            });

            return layout;
        }
    }
}
