/*
 * Explains what a "not interested" choice does and offers a button that runs the caller's callback
 * and then closes the popup. The second paragraph is picked from the viewed profile's sex value
 * and the current user's sex value, so its wording matches both people.
 */
using Common.Models.Locale;
using Xamarin.Forms;

namespace Common.Models.Views.Popup
{
    public class DontWantToCommunicateInfoPopup : BasePopup
    {
        /// <summary>
        /// profileSex and currentSex are compared only against 1 and 2; callback may be null.
        /// </summary>
        public DontWantToCommunicateInfoPopup(INavigation navigation, int profileSex, int currentSex, System.Action callback)
            : base(navigation)
        {
            var content = new StackLayout
            {
                BackgroundColor = StyleKit.ContentBackgroundColor,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Children =
                {
                    new Label
                    {
                        Text = Translation.T("Jei nenori tęsti bendravimo, spausk \"Nesudomino\". Pokalbis bus ištrintas, o šis narys ateityje tau nebegalės rašyti."),
                        Style = StyleKit.ContentLabelStyleH3(),
                        Margin = new Thickness(0, 0, 0, 10)
                    }
                }
            };

            // Stays empty unless both values are 1 or 2, in which case the second label is added
            // with no text.
            var info = "";
            // Each of the four combinations sets its own text; the checks don't overlap, so at
            // most one assignment runs. For example, profileSex 1 and currentSex 2 picks the last
            // one.
            if (profileSex == 2 && currentSex == 1)
            {
                info = Translation.T("Jis matys pranešimą, kad bendravimas tavęs nedomina. Jei persigalvosi, visada galėsi parašyti pati!");
            }
            if (profileSex == 2 && currentSex == 2)
            {
                info = Translation.T("Jis matys pranešimą, kad bendravimas tavęs nedomina. Jei persigalvosi, visada galėsi parašyti pats!");
            }
            if (profileSex == 1 && currentSex == 1)
            {
                info = Translation.T("Ji matys pranešimą, kad bendravimas tavęs nedomina. Jei persigalvosi, visada galėsi parašyti pati!");
            }
            if (profileSex == 1 && currentSex == 2)
            {
                info = Translation.T("Ji matys pranešimą, kad bendravimas tavęs nedomina. Jei persigalvosi, visada galėsi parašyti pats!");
            }

            content.Children.Add(new Label
            {
                Text = info,
                Style = StyleKit.ContentLabelStyleH3(),
                Margin = new Thickness(0, 0, 0, 10)
            });

            content.Children.Add(AppButton.Default(Translation.T("Nesudomino"), async (sender, args) =>
            {
                // The callback runs before the close starts, so it sees the popup still open.
                callback?.Invoke();
                await CloseAsync(navigation);
            }));

            AddContent(content, true);
        }
    }
}
