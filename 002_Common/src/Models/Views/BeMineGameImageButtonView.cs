/*
 * A button that first shows a loading placeholder, then asks `BeMineGameModel` for the status of
 * the given id. It replaces the placeholder with a title and an icon chosen by status type and
 * sex. Only status type 0 counts as active, and the tap callback receives that flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Helpers;
using Common.Models.Locale;
using Common.Models.Service;
using Xamarin.Forms;

namespace Common.Models.Views
{
    internal class BeMineGameImageButtonView : ImageButtonView
    {
        private const int DefaultIterator = 0;

        /// <summary>
        /// Icons keyed by status type 0 to 6; key 0 is the shared default icon.
        /// </summary>
        private readonly Dictionary<int, string> _maleIcons = new()
        {
            {DefaultIterator, "ico_profile_bemine_white.png"},
            {1, "ico_profile_bemine_he_1_white.png"},
            {2, "ico_profile_bemine_he_2_white.png"},
            {3, "ico_profile_bemine_he_3_white.png"},
            {4, "ico_profile_bemine_he_4_white.png"},
            {5, "ico_profile_bemine_he_5_white.png"},
            {6, "ico_profile_bemine_he_6_white.png"},
        };
       
        private readonly Dictionary<int, string> _femaleIcons = new()
        {
            {DefaultIterator, "ico_profile_bemine_white.png"},
            {1, "ico_profile_bemine_she_1_white.png"},
            {2, "ico_profile_bemine_she_2_white.png"},
            {3, "ico_profile_bemine_she_3_white.png"},
            {4, "ico_profile_bemine_she_4_white.png"},
            {5, "ico_profile_bemine_she_5_white.png"},
            {6, "ico_profile_bemine_she_6_white.png"},
        };

        public BeMineGameImageButtonView(long id, int sex,
            Action<bool> callback = null,
            ImageButtonViewContentOrientation contentOrientation = ImageButtonViewContentOrientation.Vertical)
        {
            // The placeholder's tap handler does nothing until the status arrives.
            Children.Add(Content(Translation.T("KRAUNASI..."), _Icon(DefaultIterator, sex), true, (sender, args) => {}, contentOrientation));
            
            ExtendedMainThread.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    // When offline, the loading placeholder stays in place.
                    if (!Connectivity.IsConnected)
                    {
                        return;
                    }
                    
                    var result = await BeMineGameModel.Status(id);

                    if (Children.Any())
                    {
                        Children.Clear();
                    }

                    // A null result leaves the button empty, because its children were already
                    // cleared.
                    if (result == null)
                    {
                        return;
                    }

                    var active = result.Type.Equals(0);

                    Children.Add(Content(_Title(result.Text), _Icon(result.Type, sex), active, (sender, args) =>
                    {
                        callback?.Invoke(active);
                    }, contentOrientation));
                }
                catch (TaskCanceledException){}
                catch (OperationCanceledException){}
            }, nameof(BeMineGameImageButtonView));
        }

        private static string _Title(string text)
        {
            return !string.IsNullOrEmpty(text) ? Translation.T(text) : Translation.T("Būk mano...");
        }

        /// <summary>
        /// Sex 1 uses the female set and sex 2 the male set; an unknown type falls back to the
        /// default icon, e.g. type 9 with sex 2 gives "ico_profile_bemine_white.png". Any other sex
        /// gives null.
        /// </summary>
        private string _Icon(int type, int sex)
        {
            if (sex == 1)
            {
                return _femaleIcons.TryGetValue(type, out var female) ? female : _femaleIcons[DefaultIterator];
            }

            if (sex == 2)
            {
                return _maleIcons.TryGetValue(type, out var male) ? male : _maleIcons[DefaultIterator];
            }

            return null;
        }
    }
}
