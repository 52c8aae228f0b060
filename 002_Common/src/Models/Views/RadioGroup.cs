/*
 * Vertical list of RadioButtons with single selection driven by clicks: a click clears every
 * button, selects the clicked one and raises ItemSelected. Add creates and wires each button, and
 * Clear unwires and removes them all. The two properties read the current selection from the
 * children.
 */
using System;
using System.Linq;
using Xamarin.Forms;

namespace Common.Models.Views
{
    public class RadioGroup : ContentView
    {
        public event EventHandler? ItemSelected;

        private readonly StackLayout _radioLayout;

        #region public properties

        public bool HasSelectedValue
        {
            get
            {
                // Cast assumes every child is a RadioButton, which holds as long as children are
                // added only through Add.
                return _radioLayout.Children.ToList().Cast<RadioButton>().Where(x => x != null ? x.Selected : false).Any();
            }
        }

        public int SelectedValue
        {
            get
            {
                // Returns the Value of the first selected button, or 0 when nothing is selected,
                // which is the same as a selected key of 0; check HasSelectedValue to tell the two
                // apart.
                return _radioLayout.Children.ToList().Cast<RadioButton>().Where(x => x != null ? x.Selected : false).Select(x => x.Value).FirstOrDefault();
            }
        }

        #endregion

        #region clear and reset

        public void Clear()
        {
            foreach (RadioButton? button in _radioLayout.Children)
            {
                if (button != null)
                {
                    // Handlers are removed before the children are cleared, so removed buttons no
                    // longer call Clicked.
                    button.Clicked -= Clicked;
                }
            }

            if (_radioLayout.Children.Any())
            {
                _radioLayout.Children.Clear();
            }
        }

        /// <summary>
        /// Reset does not raise ItemSelected.
        /// </summary>
        public void Reset()
        {
            foreach (RadioButton? button in _radioLayout.Children)
            {
                if (button != null)
                {
                    button.Selected = false;
                }
            }
        }

        #endregion

        #region clicked and add

        private void Clicked(object sender, EventArgs e)
        {
            Reset();
            if (sender is RadioButton button)
            {
                button.Selected = true;
                // ItemSelected is raised even when the button that was already selected is clicked
                // again.
                ItemSelected?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// isSelected does not clear the other buttons, so adding several buttons with true leaves
        /// several selected.
        /// </summary>
        public void Add(int key, string value, bool isSelected = false)
        {
            var button = new RadioButton
            {
                Value = key,
                Text = value,
                Selected = isSelected
            };
            button.Clicked += Clicked;

            _radioLayout.Children.Add(button);
        }

        #endregion

        #region constructor

        public RadioGroup()
        {
            Content = _radioLayout = new StackLayout();
        }

        #endregion
    }
}
