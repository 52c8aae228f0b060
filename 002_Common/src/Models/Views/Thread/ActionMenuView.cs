/*
 * Builds a horizontal row of tappable icons for the input area of a message thread. The
 * constructor stores which icon groups are enabled and lays out placeholder icons that have no
 * actions. Callback later rebuilds the row with the real actions, using the same stored flags.
 * Dark mode picks the white or light variant of each icon. The row stays empty unless attachments
 * are enabled, because every icon is added inside that check. Enable and Disable switch IsEnabled
 * for the whole row.
 */
using System;
using System.Linq;
using Xamarin.Forms;
namespace Common.Models.Views.Thread
{
    public class ActionMenuView : StackLayout
    {
        /// <summary>
        /// These flags are fixed at construction, and Callback reads them so its rebuild shows the
        /// same icon groups as the constructor.
        /// </summary>
        private readonly bool _attachmentsEnabled;
        private readonly bool _stickersEnabled;
        private readonly bool _micEnabled;
        private readonly bool _translateEnabled;
        public ActionMenuView(bool attachmentsEnabled, bool stickersEnabled, bool micEnabled, bool translateEnabled)
        {
            _attachmentsEnabled = attachmentsEnabled;
            _stickersEnabled = stickersEnabled;
            _micEnabled = micEnabled;
            _translateEnabled = translateEnabled;
            if (attachmentsEnabled)
            {
                // Placeholder icons get a null action, so tapping them does nothing until Callback
                // replaces them.
                Children.Add(new ActionView(PropertyStorage.IsDarkModeEnabled ? "ico_camera_white.png" : "ico_camera.png", null));
                Children.Add(new ActionView(PropertyStorage.IsDarkModeEnabled ? "ico_photo_white.png" : "ico_photo.png", null));

                if (micEnabled)
                    Children.Add(new ActionView(PropertyStorage.IsDarkModeEnabled ? "ico_mic_white.png" : "ico_mic.png", null));

                if (stickersEnabled)
                    Children.Add(new ActionView(PropertyStorage.IsDarkModeEnabled ? "ico_smile_white.png" : "ico_smile.png", null));

                Children.Add(new ActionView(PropertyStorage.IsDarkModeEnabled ? "ico_gift_white.png" : "ico_gift.png", null));

                if (translateEnabled)
                    Children.Add(new ActionView(PropertyStorage.IsDarkModeEnabled ? "ico_translate_white.png" : "ico_translate.png", null));
            }

            Spacing = 20;
            Padding = new Thickness(0, 5);
            HorizontalOptions = LayoutOptions.FillAndExpand;
            Orientation = StackOrientation.Horizontal;
        }
        /// <summary>
        /// Clears the row and rebuilds it in a fixed order: camera, photo, mic, smile, gift,
        /// translate, notebook, chat star. For example, with mic off, stickers and translate on,
        /// and a null agent callback, the row holds camera, photo, smile, gift and translate.
        /// </summary>
        public void Callback(bool translate, Action takePhotoEventCallback, Action pickPhotoEventCallback, Action giftEventCallback, Action translateCallback, Action agentEventCallback, Action micEventCallback, Action giphyEventCallback, Action smileEventCallback, Action firstMessageSuggestionCallback)
        {
            // Clearing first means Callback can be called more than once without duplicating
            // icons.
            if (Children.Any())
                Children.Clear();

            if (_attachmentsEnabled)
            {
                Children.Add(new ActionView(PropertyStorage.IsDarkModeEnabled ? "ico_camera_white.png" : "ico_camera.png", takePhotoEventCallback));
                Children.Add(new ActionView(PropertyStorage.IsDarkModeEnabled ? "ico_photo_white.png" : "ico_photo.png", pickPhotoEventCallback));

                if (_micEnabled)
                    Children.Add(new ActionView(PropertyStorage.IsDarkModeEnabled ? "ico_mic_white.png" : "ico_mic.png", micEventCallback));

                if (_stickersEnabled)
                    Children.Add(new ActionView(PropertyStorage.IsDarkModeEnabled ? "ico_smile_white.png" : "ico_smile.png", smileEventCallback));

                Children.Add(new ActionView(PropertyStorage.IsDarkModeEnabled ? "ico_gift_white.png" : "ico_gift.png", giftEventCallback));
                if (_translateEnabled)
                    Children.Add(new ActionView(translate ? "ico_translate_blue.png" : PropertyStorage.IsDarkModeEnabled ? "ico_translate_white.png" : "ico_translate.png", translateCallback));
                // The notebook and chat star icons appear only when their callbacks are non-null.
                // The constructor never adds them.
                if (agentEventCallback != null)
                    Children.Add(new ActionView(PropertyStorage.IsDarkModeEnabled ? "ico_notebook_light.png" : "ico_notebook.png", agentEventCallback));
                if (firstMessageSuggestionCallback != null)
                    Children.Add(new ActionView(PropertyStorage.IsDarkModeEnabled ? "ico_chat_star_light.png" : "ico_chat_star.png", firstMessageSuggestionCallback));
            }
        }
        public void Enable()
        {
            IsEnabled = true;
        }
        public void Disable()
        {
            IsEnabled = false;
        }
    }
}
