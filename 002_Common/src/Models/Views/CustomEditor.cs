/*
 * An editor that holds a mode, which raises an event whenever it is set, along with callbacks and
 * text settings for other code to use. Its measured height never exceeds 165.
 */
using System;
using Xamarin.Forms;

namespace Common.Models.Views
{
    public class CustomEditor : Editor
    {
        public EditorMode EditorMode
        {
            get => _editorMode;
            // Every assignment, even one that repeats the current mode, raises both
            // PropertyChanged and `EditorModeChanged`.
            set
            {
                _editorMode = value;
                OnPropertyChanged(nameof(EditorMode));
                OnEditorModeChanged();
            }
        }

        public event Action EditorModeChanged;
        
        public Action<string> Send { get; set; }
        public Action Cancel { get; set; }
        public Action TextFocused { get; set; }
        
        public int MaxTextLength { get; set; }
        public string DefaultText { get; set; }
        public Color DefaultTextColor { get; set; }
        
        private EditorMode _editorMode;

        public CustomEditor()
        {
            Margin = new Thickness(0, 5);
            AutoSize = EditorAutoSizeOption.TextChanges;
        }
        
        private void OnEditorModeChanged()
        {
            EditorModeChanged?.Invoke();
        }
        
        public void Restore()
        {
            try
            {
                InvalidateMeasure();    
            }
            catch {}
        }
        
        /// <summary>
        /// Keeps the base width but caps the height, e.g. a request of 300 becomes 165; if that
        /// fails, it measures again with the plain base result.
        /// </summary>
        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            try
            {
                var size = base.OnMeasure(widthConstraint, heightConstraint);
                return new SizeRequest(new Size(size.Request.Width, Math.Min(165, size.Request.Height)));                
            }
            catch
            {
                return base.OnMeasure(widthConstraint, heightConstraint);
            }
        }
      
        /// <summary>
        /// Returns to Create mode, which fires the mode event, then clears the text and remeasures
        /// so the editor shrinks back.
        /// </summary>
        internal void Reset()
        {
            try
            {
                EditorMode = EditorMode.Create;
                Text = string.Empty;
                InvalidateMeasure();   
            }
            catch {}
        }
    }
}
