/*
 * Base dialog for asking the user to add a photo. Subclasses supply only the message lines and
 * whether to offer VIP. Each line becomes its own label, followed by an optional VIP button and
 * then the add-photo button, all inside a scroll view. The add-photo button only runs the caller's
 * callback, while the VIP button closes the popup and pushes the VIP page.
 */
using System;
using Common.Pages.Payments;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Common.Models.Views.Popup
{
    public abstract class UploadPhotoPopup : BasePopup
    {
        /// <summary>
        /// The text array sets how many labels appear, one per entry in order. An empty array
        /// leaves only the buttons.
        /// </summary>
        public UploadPhotoPopup(INavigation navigation, string[] text, Action callback, bool showBuyVip = false) : base(navigation)
        {
            var content = new StackLayout
            {
                BackgroundColor = StyleKit.ContentBackgroundColor,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            foreach (var line in text)
            {
                content.Children.Add(new Label
                {
                    Text = line,
                    Style = StyleKit.ContentLabelStyleH3(),
                    Margin = new Thickness(0, 0, 0, 10)
                });
            }

            // This handler does not close the popup, so closing it, if needed, is up to the
            // callback.
            var uploadPhotoButton = AppButton.Primary(Locale.Translation.T("Pridėti nuotrauką"), (sender, args) =>
            {
                callback?.Invoke();
            }, cornerRadius: CommonSettings.MaxCornerRadius);
            
            // Added before the upload button, so when shown, the VIP button sits above the
            // add-photo button.
            if (showBuyVip)
            {
                content.Children.Add(AppButton.Danger(Locale.Translation.T("Tapk VIP nariu!"), async (sender, args) =>
                {
                    await CloseAsync(navigation);
                    // The VIP page is pushed onto the same navigation only after the popup has
                    // closed.
                    await navigation.PushAsync(BasePage.CreateVipPage());
                }, cornerRadius: CommonSettings.MaxCornerRadius));
            }
            
            content.Children.Add(uploadPhotoButton);
            
            var scrollView = new ScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = content
            };
            
            AddContent(scrollView);
        }
    }

    public class QuestionGameUploadPhotoPopup : UploadPhotoPopup
    {
        /// <summary>
        /// Passes one message line and leaves showBuyVip at its default of false, so only the
        /// add-photo button appears.
        /// </summary>
        public QuestionGameUploadPhotoPopup(INavigation navigation, Action callback) : base(navigation, new []
        {
            Locale.Translation.T("Kad kiti galėtų balsuoti už tave ir matytų tavo balsavimus, įkelk nuotrauką, kurioje gerai matosi tavo veidas.")
        }, callback)
        {
        }
    }
    
    public class MessagesUploadPhotoPopup : UploadPhotoPopup
    {
        /// <summary>
        /// Passes two lines and sets showBuyVip to true, so this variant shows the VIP button above
        /// the add-photo button.
        /// </summary>
        public MessagesUploadPhotoPopup(INavigation navigation, Action callback) : base(navigation, new []
        {
            Locale.Translation.T("Jei nori parašyti šiai narei turi įkelti savo profilio nuotrauką."),
            Locale.Translation.T("Arba tapk VIP nariu ir galėsi parašyti iš karto!")
        }, callback, true)
        {
        }
    }
}
