/*
 * Shows step-through help. Data holds four entries, and each entry has a title, one or more
 * paragraphs and an optional icon file. _UpdateLayout builds one inner StackLayout per entry, with
 * only the first one visible, and adds a "next" button below them. Each press of the button hides
 * the current entry and shows the following one. When the last entry is reached, the button hides
 * itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Extensions;
using Common.Models.Locale;
using Xamarin.Forms;
using static Common.Models.StyleKit;

namespace Common.Models.Views.Popup
{
    public class QuickieInfoPopup : BasePopup
    {
        /// <summary>
        /// Item1 is the title, Item2 holds the paragraphs, and Item3 is an icon file name or null.
        /// Because the list is static, its texts are translated once, when the type is first
        /// initialised, and every instance reuses them.
        /// </summary>
        private static readonly List<Tuple<string, string[], string>> Data = new List<Tuple<string, string[], string>>
        {
            new Tuple<string, string[], string>(Translation.T("Kas yra \"Greitukas\"?"), new[]
            {
                Translation.T("Čia gali greitai peržiūrėti “Užklausų” žinutes bei į jas atsakyti."),
                Translation.T("Ant nario nuotraukos matysi žinutę, kurią tau parašė.")
            }, null),
            new Tuple<string, string[], string>(Translation.T("Kaip greitai atsakyti į žinutę?"), new[]
            {
                Translation.T("Jei žinutė sudomino, spausk mėlyną ikonėlę, narys gaus automatinį atsakymą \"Labas\" ir jūsų pokalbis atsiras skiltyje \"Susirašinėjimai\".")
            }, "ico_wave_circle_blue.png"),
            new Tuple<string, string[], string>(Translation.T("Kaip galiu atsakyti išsamiau?"), new[]
            {
                Translation.T("Jei nori atsakyti išsamiau nei \"Labas\", spausk bet kurioje vietoje ant nario nuotraukos ir tave perkels į susirašinėjimą.")
            }, null),
            new Tuple<string, string[], string>(Translation.T("Ką daryti, jei žinutė nesudomino?"), new[]
            {
                Translation.T("Jei nario žinutė nesudomino ir bendrauti nenori, spausk \"X\". Nario žinutė bus pašalinta iš tavo \"Užklausų\".")
            }, "ico_times_circle_pink.png")
        };

        public QuickieInfoPopup(INavigation navigation, bool canClosePopup)
            : base(navigation)
        {
            var layout = new StackLayout
                         {
                             BackgroundColor     = ContentBackgroundColor,
                             HorizontalOptions   = LayoutOptions.Center,
                             VerticalOptions     = LayoutOptions.Center
                         };

            // Fills layout before it is wrapped in the ScrollView.
            _UpdateLayout(navigation, layout, canClosePopup);

            AddContent(new ScrollView
                       {
                           HorizontalOptions = LayoutOptions.FillAndExpand,
                           VerticalOptions   = LayoutOptions.FillAndExpand,
                           Content = layout
                       }, true);
        }

        private void _UpdateLayout(INavigation navigation, StackLayout layout, bool canClosePopup)
        {
            // Clearing first means a call on an already filled layout rebuilds it from scratch
            // instead of adding a second set of steps.
            if (layout.Children.Any())
            {
                layout.Children.Clear();
            }

            var content = new StackLayout
                          {
                              BackgroundColor     = ContentBackgroundColor,
                              HorizontalOptions   = LayoutOptions.Center,
                              VerticalOptions     = LayoutOptions.Center
                          };

            // 0.Equals(order++) is true only for the first entry, because order is compared before
            // it is incremented. That makes entry 0 visible and hides all the others.
            var order = 0;

            foreach (var item in Data)
            {
                var inner = new StackLayout
                            {
                                HorizontalOptions = LayoutOptions.Center,
                                VerticalOptions   = LayoutOptions.Center,
                                IsVisible         = 0.Equals(order++)
                            };

                // The title goes into the star column at (0, 0).
                var header = new Grid
                             {
                                 HorizontalOptions = LayoutOptions.FillAndExpand,
                                 ColumnDefinitions =
                                 {
                                     new ColumnDefinition
                                     {
                                         Width = new GridLength(1, GridUnitType.Star)
                                     },
                                     new ColumnDefinition
                                     {
                                         Width = GridLength.Auto
                                     }
                                 },
                                 RowDefinitions =
                                 {
                                     new RowDefinition
                                     {
                                         Height = new GridLength(1, GridUnitType.Star)
                                     }
                                 }
                             };

                header.Children.Add(new Label
                                    {
                                        Text      = item.Item1,
                                        FontSize  = 23,
                                        TextColor = ContentTextColor,
                                        Margin    = new Thickness(0, 0, 10, 10)
                                    }, 0, 0);

                inner.Children.Add(header);

                // Only entries with a non-empty Item3 get a 70 by 70 icon between the title and
                // the text; in Data these are the second and fourth entries.
                if (!string.IsNullOrEmpty(item.Item3))
                {
                    inner.Children.Add(new AppImage
                                       {
                                           WidthRequest      = 70,
                                           HeightRequest     = 70,
                                           Source = item.Item3,
                                           HorizontalOptions = LayoutOptions.CenterAndExpand,
                                           VerticalOptions   = LayoutOptions.CenterAndExpand
                                       });
                }

                // Each paragraph becomes its own label, with 10 units of space below it.
                foreach (var data in item.Item2)
                {
                    inner.Children.Add(new Label
                                       {
                                           Text        = data,
                                           TextColor   = ContentTextColor,
                                           FontSize    = 17,
                                           Margin      = new Thickness(0, 0, 0, 10)
                                       });
                }

                content.Children.Add(inner);
            }

            var button = AppButton.Primary(Translation.T("Toliau"), (sender, args) =>
            {
                // The pressed button is taken from sender, so the handler can hide that button on
                // the last step.
                if (!(sender is Button button))
                {
                    return;
                }

                // The first visible child is treated as the current step.
                var visible = content.Children.FirstOrDefault(x => x.IsVisible);

                if (visible == null)
                {
                    return;
                }

                var index = content.Children.IndexOf(visible);

                // If there is no following step, nothing changes.
                if(content.Children.ElementAtOrDefault(index + 1) == null)
                {
                    return;
                }

                var next = content.Children.ElementAtOrDefault(index + 1);

                if (next == null)
                {
                    return;
                }

                // Hides the button when the step being shown is the last one. With four entries,
                // pressing at index 2 shows index 3, and index 4 does not exist, so the button
                // hides. Pressing at index 0 shows index 1, and index 2 exists, so the button
                // stays.
                button.IsVisible = content.Children.ElementAtOrDefault(index + 2) != null;

                // The next step is shown before the current one is hidden, so at least one step is
                // always visible.
                next.IsVisible    = true;
                visible.IsVisible = false;
            }, milliseconds: 200);

            // The steps go first and the button below them.
            layout.Children.Add(content);
            layout.Children.Add(button);
        }
    }
}
