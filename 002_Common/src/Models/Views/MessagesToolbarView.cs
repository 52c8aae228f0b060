/*
 * Provides a hidden selection toolbar for message lists, with hide, delete and cancel buttons
 * above an instruction label. Show reveals it, and suppresses the hide button for page types
 * listed in MessagesToolbar.PagesDeleteOnlyEnabled. UpdateTotal appends the selected count to the
 * hide and delete captions. Hide collapses the toolbar and makes both buttons visible again, ready
 * for the next Show.
 */
using System;
using Common.Models;
using Common.Pages.Messages;
using Xamarin.Forms;
using SkiaSharp;

using StackLayout = Xamarin.Forms.StackLayout;

namespace Common.Models.Views
{
    public class MessagesToolbarView : StackLayout
    {
        private readonly Type _type;
        private readonly Button _hide;
        private readonly Button _delete;
        private readonly Button _cancel;
        private readonly string _textHide = Models.Locale.Translation.T("Slėpti");
        private readonly string _textDelete = Models.Locale.Translation.T("Trinti");

        public MessagesToolbarView(Type type, Action hideCallback = null, Action deleteCallback = null, Action cancelCallback = null)
        {
            _type = type;
            Background = StyleKit.SecondaryBackgroundColor;
            IsVisible = false;
            Padding = 10;

            var menu = new StackLayout {
                Orientation = StackOrientation.Horizontal,
                Children = {
                    (_hide = AppButton.Primary(_textHide, (sender, args) => hideCallback?.Invoke())),
                    (_delete = AppButton.Primary(_textDelete, (sender, args) => deleteCallback?.Invoke())),
                    (_cancel = AppButton.Button(Models.Locale.Translation.T("Atšaukti"), (sender, args) => {
                        // Cancel notifies the caller first, then hides the toolbar and resets both
                        // captions to their form without a count.
                        cancelCallback?.Invoke();
                        Hide();
                        UpdateTotal();
                    }, ColorPalette.Grey400.Background, ColorPalette.Grey400.Text)),
                },
                HeightRequest = 30,
            };

            _hide.Padding = 0;
            _delete.Padding = 0;
            _cancel.Padding = 0;

            Children.Add(menu);

            // The instruction mentions only deletion when the page type allows only deletion.
            Children.Add(new Label { Style = StyleKit.ContentLabelStyle(), Text = MessagesToolbar.PagesDeleteOnlyEnabled.Contains(_type) ? Models.Locale.Translation.T("Paspausk ant žinučių, kurias nori ištrinti.") : Models.Locale.Translation.T("Paspausk ant žinučių, kurias nori paslėpti ar ištrinti."), TextColor = PropertyStorage.IsDarkModeEnabled ? Color.White : Color.Black, VerticalOptions = LayoutOptions.Center, Padding = 0 });
        }

        /// <summary>
        /// The stored captions are reused here: a value of 3 gives "Slėpti (3)", while 0 or a
        /// negative value restores the plain caption.
        /// </summary>
        public void UpdateTotal(int value = 0)
        {
            _hide.Text = value > 0 ? $"{_textHide} ({value})" : _textHide;
            _delete.Text = value > 0 ? $"{_textDelete} ({value})" : _textDelete;
        }

        public void Show(bool hide = true, bool delete = true)
        {
            // The type check overrides the hide argument, so delete-only pages never show the hide
            // button.
            _hide.IsVisible = !MessagesToolbar.PagesDeleteOnlyEnabled.Contains(_type) & hide;
            _delete.IsVisible = delete;
            IsVisible = true;
        }

        public void Hide()
        {
            IsVisible = false;
            _hide.IsVisible = true;
            _delete.IsVisible = true;
        }
    }
}
