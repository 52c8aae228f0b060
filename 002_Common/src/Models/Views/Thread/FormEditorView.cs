/*
 * Places a CustomEditor below a red alert strip that starts hidden, and passes enable, disable and
 * event wiring through to the editor. This view never shows the alert itself: on each text change,
 * Callback hands the strip to the text-changed callback, which decides whether it is visible.
 * Callback can be called more than once. It removes the earlier TextChanged handler, and it
 * replaces the focus, send and cancel actions by assignment.
 */
using Common.Helpers;
using Common.Models.Locale;
using Xamarin.Forms;

namespace Common.Models.Views.Thread
{
    public class FormEditorView : StackLayout
    {
        readonly CustomEditor _editor;
        readonly StackLayout _alert;
        /// <summary>
        /// Kept so that a later Callback call can unsubscribe the handler it replaces.
        /// </summary>
        System.EventHandler<TextChangedEventArgs> _textChangedHandler;

        public FormEditorView(CustomEditor editor)
        {
            Reports.Assert(editor != null, typeof(FormEditorView), nameof(FormEditorView), "editor == null");
            // A null editor leaves the view empty and its fields unset.
            if (editor == null) return;

            _editor = editor;
            _alert = new StackLayout
            {
                IsVisible = false,
                Padding = new Thickness(20, 10),
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = ColorPalette.Red.Background,
                Children =
                {
                    new Label
                    {
                        Style = StyleKit.ContentLabelStyle(),
                        HorizontalTextAlignment = TextAlignment.Center,
                        TextColor = ColorPalette.Red.Text,
                        Text = "Pasiektas maksimalus žinutės ilgis".T()
                    }
                }
            };

            // The alert is added before the editor so that it appears above it.
            Spacing = 0;
            Children.Add(_alert);
            Children.Add(_editor);
        }

        public void Enable()
        {
            _editor.IsEnabled = true;
        }

        public void Disable()
        {
            _editor.IsEnabled = false;
        }

        public void Callback(System.Action<string> sendCallback, System.Action cancelCallback, System.Action<StackLayout> textChangedCallback, System.Action textFocusedCallback)
        {
            // Without this removal, every Callback call would add another handler and the callback
            // would fire several times per change.
            if (_textChangedHandler != null) _editor.TextChanged -= _textChangedHandler;
            _textChangedHandler = (s, args) => textChangedCallback?.Invoke(_alert);
            _editor.TextChanged += _textChangedHandler;
            _editor.TextFocused = () => textFocusedCallback?.Invoke();
            _editor.Send = sendCallback;
            _editor.Cancel = cancelCallback;
        }
    }
}
