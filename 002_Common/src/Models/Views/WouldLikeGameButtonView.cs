/*
 * An image button that first shows a loading title with the base icon. It then fetches the game
 * status for id on the main thread and rebuilds itself from the status text and type. Tapping the
 * rebuilt button passes whether the type is 0 to the optional callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

using Common.DataModels;
using Common.Helpers;
using Common.Models.Locale;
using Common.Models.Service;

namespace Common.Models.Views {
  internal class WouldLikeGameButtonView : ImageButtonView {
    private const int DefaultIterator = 0;

    /// <summary>
    /// Icons keyed by status type 0 to 5; _Icon falls back to the type-0 icon for any other type.
    /// </summary>
    private readonly Dictionary<int, string> _icons = new Dictionary<int, string> {
      { 0,    "ico_profile_wouldlike_white.png" },
      { 1,    "ico_profile_wouldlike_1_white.png" },
      { 2,    "ico_profile_wouldlike_2_white.png" },
      { 3,    "ico_profile_wouldlike_3_white.png" },
      { 4,    "ico_profile_wouldlike_4_white.png" },
      { 5,    "ico_profile_wouldlike_5_white.png" }
    };

    public WouldLikeGameButtonView(long id, Action<bool> callback = null, ImageButtonViewContentOrientation contentOrientation = ImageButtonViewContentOrientation.Vertical) {
      // Placeholder content, marked active, with a click handler that does nothing.
      Children.Add(ImageButtonView.Content("KRAUNASI...".T(), _Icon(DefaultIterator), true, delegate(object sender, EventArgs args) {}, contentOrientation));
      
      ExtendedMainThread.BeginInvokeOnMainThread(async () => {
        // Offline, the loading placeholder is left in place.
        if(!Connectivity.IsConnected) {
          return;
        }

        GameStatusItem status;

        try {
          status = await WouldLikeGameModel.Status(id);

          // Cleared before the null check, so a null status leaves the button with no content.
          if(Children.Any()) {
            Children.Clear();
          }
          
          if(status == null) {
            return;
          }

          // Only type 0 counts as active, and this same value is what the callback receives.
          bool active = status.Type.Equals(DefaultIterator);
          
          Children.Add(ImageButtonView.Content(_Title(status.Text), _Icon(status.Type), active, delegate(object sender, EventArgs args) {
            callback?.Invoke(active);
          }, contentOrientation));
        } catch(TaskCanceledException) {
        } catch(OperationCanceledException) {
        }
      });
    }

    private static string _Title(string text) {
      // A null or empty status text falls back to a fixed title; both pass through T().
      return !string.IsNullOrEmpty(text) ? text.T() : "Merginų norai".T();
    }

    private string _Icon(int type) {
      return _icons.TryGetValue(type, out var icon) ? icon : _icons[DefaultIterator];
    }
  }
}
