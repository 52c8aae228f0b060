/*
 * Assembles the thread's message form. The optional buttons and reply views come first, then a
 * padded stack holding the editor wrapper, the action menu and the output view. Enable, Disable
 * and Callback pass through to the FormEditorView and ActionMenuView built here, so Callback must
 * come after construction. The action menu is visible only while the editor is in Create mode, and
 * it is updated whenever the editor reports a mode change.
 */
using Common.Helpers;
using Xamarin.Forms;

namespace Common.Models.Views.Thread
{
    public class FormView : StackLayout
    {
        /// <summary>
        /// Created in the constructor. Both stay null if the editor is null, because the
        /// constructor returns early.
        /// </summary>
        public readonly FormEditorView FormEditor;
        public readonly ActionMenuView ActionMenu;

        public FormView(CustomEditor editor, View output, View buttons, View reply, bool attachmentsEnabled, bool stickersEnabled, bool micEnabled, bool translateEnabled)
        {
            Reports.Assert(editor != null, typeof(FormView), nameof(FormView), "editor == null");
            if (editor == null) return;

            Spacing = 0;

            HorizontalOptions = LayoutOptions.FillAndExpand;
            FormEditor = new FormEditorView(editor);
            ActionMenu = new ActionMenuView(attachmentsEnabled, stickersEnabled, micEnabled, translateEnabled);
            // The visibility change goes through ExtendedMainThread so that the UI property is set
            // on the main thread.
            editor.EditorModeChanged += () => ExtendedMainThread.BeginInvokeOnMainThread(() => ActionMenu.IsVisible = editor.EditorMode == EditorMode.Create);

            var formContainer = new StackLayout
            {
                Spacing = 0,
                Padding = 5,
                BackgroundColor = StyleKit.ThreadFormBackgroundColor,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // Buttons and reply are optional; when present they appear above the editor in that
            // order.
            if (buttons != null) formContainer.Children.Add(buttons);
            if (reply != null) formContainer.Children.Add(reply);

            // The output view is added even when it is null, below the editor and the action menu.
            formContainer.Children.Add(new StackLayout
            {
                Padding = new Thickness(5, 0),
                Children = { FormEditor, ActionMenu, output }
            });

            Children.Add(formContainer);
        }

        public void Enable()
        {
            FormEditor.Enable();
            ActionMenu.Enable();
        }

        public void Disable()
        {
            FormEditor.Disable();
            ActionMenu.Disable();
        }

        /// <summary>
        /// The translate flag goes only to the action menu. The first four callbacks go to the
        /// editor wrapper and the rest to the action menu.
        /// </summary>
        public void Callback(bool translate, System.Action<string> editorSendCallback, System.Action editorCancelCallback, 
            System.Action<StackLayout> editorTextChangedCallback, System.Action editorTextFocusedCallback, System.Action takePhotoEventCallback, 
            System.Action pickPhotoEventCallback, System.Action giftEventCallback, System.Action translateCallback, System.Action agentEventCallback,
            System.Action micEventCallback, System.Action giphyEventCallback, System.Action smileEventCallback, System.Action firstMessageSuggestionCallback)
        {
            FormEditor.Callback(editorSendCallback, editorCancelCallback, editorTextChangedCallback, editorTextFocusedCallback);
            ActionMenu.Callback(translate, takePhotoEventCallback, pickPhotoEventCallback, giftEventCallback, translateCallback, agentEventCallback, micEventCallback, giphyEventCallback, smileEventCallback, firstMessageSuggestionCallback);
        }
    }
}
