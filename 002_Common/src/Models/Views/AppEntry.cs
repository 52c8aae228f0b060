/*
 * Adds an optional character cap to a Xamarin.Forms entry. After every text change, text longer
 * than MaxChars loses its last character.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace Common.Models.Views
{
    public class AppEntry : Entry
    {
        public AppEntry()
        {
            TextChanged += _EnforceMaxLength;
        }

        public int? MaxChars { get; set; }

        private void _EnforceMaxLength(object sender, TextChangedEventArgs args)
        {
            int? max = MaxChars;
            if (!max.HasValue)
            {
                return;
            }

            var entry = sender as Entry;
            if (entry == null)
            {
                return;
            }

            var text = entry.Text;
            var length = text.Length;

            if (length > max)
            {
                // Assigning Text raises TextChanged again, so text that is several characters too
                // long is trimmed once per nested call. With a cap of 5, text of 7 characters
                // takes two passes.
                text = text.Remove(text.Length - 1); // remove last char
                entry.Text = text;
            }
        }
    }
}
