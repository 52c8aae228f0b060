/*
 * Builds an info dialog about automatic message translation, with wording chosen by whether
 * translation is already enabled for the conversation. VIP users get a single button that closes
 * the popup and then runs the caller's callback. Other users get an enable button that rewrites
 * the same two layouts in place into an offer to become VIP. That offer's button closes the popup
 * and switches the main page to the VIP page. The text stack and the button stack are kept
 * separate so the offer can replace each one independently.
 */
using System;
using System.Linq;
using Common.Pages.Payments;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Common.Models.Views.Popup
{
    public class TranslateMessagePopup : BasePopup
    {
        public TranslateMessagePopup(INavigation navigation, bool enabled, Action callback = null) : base(navigation)
        {
            // Closing is awaited before the callback runs, so the callback acts after the popup is
            // gone. This shared handler is used by both VIP button variants.
            EventHandler onClose = async (sender, args) =>
            {
                await CloseAsync(navigation);
                callback?.Invoke();
            };
            
            StackLayout content = new StackLayout
            {
                BackgroundColor = StyleKit.ContentBackgroundColor,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            // The enabled flag only changes the explanatory labels here and the button style
            // below; nothing in this file changes the setting itself.
            if (enabled)
            {
                content.Children.Add(new Label
                {
                    Text = Locale.Translation.T("Šiame susirašinėjime įjungtas AutoTranslate."),
                    Style = StyleKit.ContentLabelStyle(),
                    FontAttributes = FontAttributes.Bold
                });
                content.Children.Add(new Label
                {
                    Text = Locale.Translation.T("Tavo žinutės bus automatiškai išverstos į lietuvių kalbą iš bet kurios kalbos, o atsakymai – į anglų kalbą."),
                    Style = StyleKit.ContentLabelStyle()
                });
                content.Children.Add(new Label
                {
                    Text = Locale.Translation.T("Tai užtikrina sklandų bendravimą, net jei nesupranti lietuviškai."),
                    Style = StyleKit.ContentLabelStyle()
                });
            }
            else
            {
                content.Children.Add(new Label
                {
                    Text = Locale.Translation.T("80% mūsų vartotojų kalba ir rašo lietuvių kalba."),
                    Style = StyleKit.ContentLabelStyle()
                });
                content.Children.Add(new Label
                {
                    Text = Locale.Translation.T("AutoTranslate išvers tavo žinutes į lietuvių kalbą."),
                    Style = StyleKit.ContentLabelStyle()
                });
                content.Children.Add(new Label
                {
                    Text = Locale.Translation.T("Taip pat gausi išverstus pranešimus anglų kalba."),
                    Style = StyleKit.ContentLabelStyle()
                });
            }

            var buttons = new StackLayout
            {
                Margin = new Thickness(0, 20, 0, 0)
            };
            
            // The same label appears in both the VIP and non-VIP branches. Only a VIP user's press
            // reaches the caller's callback.
            if (PropertyStorage.IsVip)
            {
                // When enabled, the button shows the turn-off text in default style; otherwise it
                // shows the turn-on text in primary style. Both variants use the same close
                // handler.
                var enabledBtn = enabled
                    ? AppButton.Default(Locale.Translation.T("Išjungti automatinį vertimą"), onClose,
                        cornerRadius: CommonSettings.MaxCornerRadius)
                    : AppButton.Primary(Locale.Translation.T("Įjungti automatinį vertimą"), onClose,
                        cornerRadius: CommonSettings.MaxCornerRadius);
                buttons.Children.Add(enabledBtn);
            }
            else
            {
                // For non-VIP users, the enable press does not close the popup. It swaps the
                // popup's contents for a VIP offer, and the callback is never called on this path.
                EventHandler onEnabled = (sender, args) =>
                {
                    // The rebuild is posted to the main thread because it edits live view
                    // children.
                    ExtendedMainThread.BeginInvokeOnMainThread(() =>
                    {
                        // Both stacks are emptied before refilling, so the offer replaces the
                        // three explanatory labels and the enable button rather than being
                        // appended after them.
                        if (content.Children.Any())
                        {
                            content.Children.Clear();
                        }

                        if (buttons.Children.Any())
                        {
                            buttons.Children.Clear();
                        }

                        content.Children.Add(new Label
                        {
                            Text = Locale.Translation.T("Tapk VIP ir automatiškai versk savo pranešimus iš bet kurios kalbos. Atsakymus gausi anglų kalba."),
                            Style = StyleKit.ContentLabelStyle()
                        });
                        
                        // Closing first and then opening the VIP page as the main page means the
                        // popup is not left on the stack above it.
                        buttons.Children.Add(AppButton.Danger(Locale.Translation.T("Tapk VIP nariu!"), async (sender, args) =>
                        {
                            await CloseAsync(navigation);
                            await App.Instance.DisplayMainPage(typeof(VipPage));
                        }, cornerRadius: CommonSettings.MaxCornerRadius));
                    });
                };
                
                buttons.Children.Add(AppButton.Primary(Locale.Translation.T("Įjungti automatinį vertimą"), onEnabled,
                    cornerRadius: CommonSettings.MaxCornerRadius));
            }

            var layout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            
            layout.Children.Add(content);
            layout.Children.Add(buttons);

            AddContent(layout);
        }
    }
}
