/*
 * Builds a single-row strip of equally wide text tabs from a dictionary that maps each
 * EmotionsMenuType to its label, with the dictionary's enumeration order setting the left-to-right
 * order. The tab whose key matches active is drawn in the primary colour and the rest in the
 * content text colour. Tapping any tab passes its key to the callback. Nothing is rebuilt on a
 * tap, so moving the highlight needs a new view.
 */
using Xamarin.Forms;

namespace Common.Models.Views
{
    internal class HorizontalTabView : Grid
    {
        /// <summary>
        /// Leaves the grid with no rows, columns or tabs.
        /// </summary>
        public HorizontalTabView()
        {
        }

        public HorizontalTabView(System.Collections.Generic.IReadOnlyDictionary<EmotionsMenuType, string> list,
            System.Action<EmotionsMenuType> callback, EmotionsMenuType active = EmotionsMenuType.Smiles)
        {
            _Update(list, callback, active);
        }

        private void _Update(System.Collections.Generic.IReadOnlyDictionary<EmotionsMenuType, string> list,
            System.Action<EmotionsMenuType> callback, EmotionsMenuType active = EmotionsMenuType.Smiles)
        {
            if (list == null)
            {
                return;
            }

            // With zero or one entry there is nothing to switch between, so the grid stays empty
            // and unstyled.
            if (list.Count <= 1)
            {
                return;
            }

            Padding = 1;
            ColumnSpacing = 1;
            BackgroundColor = StyleKit.ContentBackgroundColor;
            RowDefinitions.Add(new RowDefinition
            {
                Height = GridLength.Auto
            });

            var i = 0;
            foreach (var item in list)
            {
                // Entries with a null label are skipped without advancing i, so the columns stay
                // contiguous; for example, labels A, null and C fill columns 0 and 1.
                if (list[item.Key] == null)
                {
                    continue;
                }

                var key = item.Key;
                var value = item.Value;

                // key is held in a loop-local so each lambda captures the key of its own tab.
                var tab = key.Equals(active)
                    ? _TabActive(value, (sender, args) => callback?.Invoke(key))
                    : _Tab(value, (sender, args) => callback?.Invoke(key));

                ColumnDefinitions.Add(new ColumnDefinition
                {
                    Width = new GridLength(1, GridUnitType.Star)
                });

                Children.Add(tab, i++, 0);
            }
        }

        private static View _Tab(string text, System.EventHandler handler = null)
        {
            return _Layout(text, StyleKit.ContentTextColor, handler);
        }

        private static View _TabActive(string text, System.EventHandler handler = null)
        {
            return _Layout(text, StyleKit.PrimaryBackgroundColor, handler);
        }

        private static View _Layout(string text, Color color, System.EventHandler handler = null)
        {
            var button = AppButton.Text(text, handler, color, TextDecorations.None, 13);

            button.Padding = 5;
            button.BackgroundColor = StyleKit.NavigationTabBackgroundColor;

            button.HorizontalOptions = LayoutOptions.FillAndExpand;
            button.VerticalOptions = LayoutOptions.FillAndExpand;

            button.VerticalTextAlignment = TextAlignment.Center;
            button.HorizontalTextAlignment = TextAlignment.Center;

            return button;
        }
    }
}
