/*
 * Shows a popup that fetches a suggested first message for the member with the given id and hands
 * the text to the caller. If the stored temporary flag named by Key exists, the popup goes
 * straight to a preloader, requests the suggestion, passes it to callback and closes. Otherwise it
 * shows an intro whose button makes the same request. After that request, VIP users get the text
 * through callback, the flag is set, and the popup closes; other users see the text next to a
 * button that runs vipCallback. Each stage clears and refills the one content StackLayout under
 * the fixed heading.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Common.DataModels;
using Common.Extensions;
using Common.Models.Locale;
using Common.Models.Service;
using Common.Pages.Account;
using Xamarin.Forms;
using static Common.Models.PropertyStorage;
using static Common.Models.ExtendedMainThread;
using static Common.Models.StyleKit;

namespace Common.Models.Views.Popup
{
    public class FirstMessagePopup : BasePopup
    {
        /// <summary>
        /// Name of the temporary stored flag. It is set only after a VIP user has received a
        /// suggestion, and while it exists later instances skip the intro.
        /// </summary>
        private const string Key = "FirstMessagePopup";

        public FirstMessagePopup(INavigation navigation, long id, Action<string> callback,
            Action vipCallback)
            : base(navigation)
        {
            // Assigned inside the initializer below, so that later stages can replace what sits
            // under the heading without rebuilding the whole layout.
            StackLayout      content;
            var layout = new StackLayout
                         {
                             BackgroundColor     = ContentBackgroundColor,
                             HorizontalOptions   = LayoutOptions.Center,
                             VerticalOptions     = LayoutOptions.Center,
                             Children =
                             {
                                 new Label
                                 {
                                     Text      = Translation.T("Greitai gauk žinutės idėją!"),
                                     TextColor = ContentTextColor,
                                     Style     = ContentLabelStyleH3(),
                                     FontAttributes = FontAttributes.Bold,
                                     Margin = new Thickness(0, 0, 0, 10)
                                 },
                                 (content = new StackLayout())
                             }
                         };

            AddContent(layout, true);

            // The work is posted to the main thread, so the constructor returns with only the
            // heading shown and the content area is filled afterwards.
            BeginInvokeOnMainThread(async () =>
            {
                if (TmpExists(Key))
                {
                    AppendPreloader(content);

                    // Keeps the preloader on screen for at least 500 ms before the request starts.
                    await Task.Delay(500);

                    GenericContainer<string> data = await MessageModel.FirstMessageSuggestion(id);

                    // When the suggestion is null or empty, the preloader stays, the callback is
                    // not called and the popup stays open.
                    if (data == null || string.IsNullOrEmpty(data.Data))
                    {
                        return;
                    }

                    // This branch does not check IsVip. The flag it relies on is set only in the
                    // VIP path of AppendIntro.
                    callback?.Invoke(data.Data);

                    await navigation.ClosePopupAsync();
                }
                else
                {
                    AppendIntro(navigation, content, id, callback, vipCallback);
                }
            });
        }

        /// <summary>
        /// Replaces whatever the area holds with a single PreloaderLayoutView. Both the flagged
        /// path and the intro button use it.
        /// </summary>
        private static void AppendPreloader(StackLayout layout)
        {
            if (layout.Children.Any())
            {
                layout.Children.Clear();
            }

            layout.Children.Add(new PreloaderLayoutView());
        }

        /// <summary>
        /// Builds the intro: two explanatory labels, a grey note whose underlined span opens
        /// MainPage, and a primary button that performs the request. id, callback and vipCallback
        /// are captured by that button's handler.
        /// </summary>
        private void AppendIntro(INavigation navigation, StackLayout layout, long id, Action<string> callback,
            Action vipCallback)
        {
            if (layout.Children.Any())
            {
                layout.Children.Clear();
            }

            layout.Children.Add(new Label
            {
                Text  = Translation.T("Dirbtinis intelektas išanalizavęs jūsų anketas ir įvertinęs pomėgius pateiks tikrai įdomų pirmosios žinutės variantą."),
                Style = ContentLabelStyle()
            });

            layout.Children.Add(new Label
            {
                Text   = Translation.T("Dauguma merginų į tokias žinutes iš karto atkreipia dėmėsį ir greitai atrašo."),
                Style  = ContentLabelStyle(),
                Margin = new Thickness(0, 0, 0, 10)
            });

            var span = new Span
                       {
                           Text = Translation.T("pilnai užpildyta"),
                           TextColor = PrimaryBackgroundColor,
                           TextDecorations = TextDecorations.Underline,
                           GestureRecognizers =
                           {
                               new TapGestureRecognizer
                               {
                                   Command = SingleRunCommand.Create(async () =>
                                   {
                                       // Closes the popup first and only then pushes MainPage, so
                                       // the two awaits run in sequence.
                                       await navigation.ClosePopupAsync();
                                       await navigation.PushAsync(new MainPage());
                                   })
                               }
                           }
                       };

            layout.Children.Add(new Label
                                {
                                    FormattedText = new FormattedString
                                                    {
                                                        Spans =
                                                        {
                                                            new Span
                                                            {
                                                                Text = Translation.T("Pastaba: funkcija geriausiai veiks, jei tavo anketa bus")
                                                            },
                                                            new Span {Text = " "},
                                                            span,
                                                            new Span {Text = "."}
                                                        }
                                                    },
                                    Style     = ContentLabelStyle(),
                                    TextColor = ColorPalette.Grey.Background,
                                    Margin    = new Thickness(0, 0, 0, 10)
                                });

            // Swapping in the preloader also removes this button, so it cannot be pressed again
            // while the request runs. A null or empty result leaves the preloader showing, as in
            // the constructor path.
            layout.Children.Add(AppButton.Primary(Translation.T("Gauti žinutės idėją"), async (sender, args) =>
            {
                AppendPreloader(layout);
                var data = await MessageModel.FirstMessageSuggestion(id);

                if (data == null || string.IsNullOrEmpty(data.Data))
                {
                    return;
                }

                if (IsVip)
                {
                    callback?.Invoke(data.Data);

                    // Makes the next FirstMessagePopup skip the intro and request immediately.
                    SetTmp(Key, true);

                    await CloseAsync(navigation);
                }
                else
                {
                    AppendNotVip(navigation, layout, data.Data, vipCallback);
                }
            }));
        }

        /// <summary>
        /// Shows the generated text in grey, an explanatory label and a danger button. The text
        /// callback is never invoked on this path, so the caller does not receive the suggestion.
        /// </summary>
        private static void AppendNotVip(INavigation navigation, StackLayout layout, string text, Action vipCallback)
        {
            if (layout.Children.Any())
            {
                layout.Children.Clear();
            }

            layout.Children.Add(new Label
                                {
                                    Text      = text,
                                    Style     = ContentLabelStyle(),
                                    TextColor = ColorPalette.Grey.Background,
                                    Margin    = new Thickness(0, 0, 0, 10)
                                });

            layout.Children.Add(new Label
            {
                Text   = Translation.T("Jei nori sugeneruotas žinutes kopijuoti, redaguoti bei išsiųsti, tapk VIP nariu."),
                Style  = ContentLabelStyle(),
                Margin = new Thickness(0, 0, 0, 10)
            });

            layout.Children.Add(AppButton.Danger(Translation.T("Tapk VIP nariu!"), async (s, e) =>
            {
                // vipCallback runs before the popup closes. A null vipCallback only skips that
                // step.
                vipCallback?.Invoke();

                await navigation.ClosePopupAsync();
            }));
        }
    }
}
