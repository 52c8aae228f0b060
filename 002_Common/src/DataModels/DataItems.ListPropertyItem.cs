/*
 * Option set for a picker: integer keys map to display values, with optional help texts and
 * descriptions and an array of selected keys. The methods translate between a Xamarin.Forms
 * Picker's text selection and these keys.
 */
using System.Collections.Generic;
using System.Linq;
using MessagePack;
using Xamarin.Forms;

namespace Common.DataModels
{
    [MessagePackObject(keyAsPropertyName: true)]
    public class ListPropertyItem
    {
        public int[] Selected { get; set; }

        public Dictionary<int, string> Values { get; set; }

        public Dictionary<int, string> Help { get; set; }

        public Dictionary<int, string> Descriptions { get; set; }

        /// <summary>
        /// Finds the key whose value equals the picker's selected text. With Values {1:"Yes",
        /// 2:"No"} and "No" selected, it returns 2. It returns 0 when Values is null, nothing is
        /// selected, the index is out of range or the item is null, and also when no value matches.
        /// When two keys share the text, the first in dictionary enumeration wins.
        /// </summary>
        public int PickerSelected(Picker picker)
        {
            if (Values is null) return 0;
            if (picker.SelectedIndex >= picker.Items.Count || picker.SelectedIndex == -1) return 0;
            if (!picker.Items.Any()) return 0;
            if (picker.Items.ElementAtOrDefault(picker.SelectedIndex) == null) return 0;
            return Values.FirstOrDefault(x => x.Value == picker.Items[picker.SelectedIndex]).Key;
        }

        /// <summary>
        /// Throws if Values is null, and the order follows dictionary enumeration.
        /// </summary>
        public List<string> ToList()
        {
            return Values.Select(x => x.Value).ToList();
        }

        /// <summary>
        /// Returns a new list copy of Selected, or null when Selected is null.
        /// </summary>
        public List<int> ListKeySelected()
        {
            if (Selected is null) return null;
            return Selected.ToList();
        }

        /// <summary>
        /// Returns the value of the first entry whose key is in Selected, so only one label comes
        /// back even when several keys are selected. It returns null when nothing matches.
        /// </summary>
        public string ListSelected()
        {
            if (Selected is null || Values is null) return null;
            return Values.FirstOrDefault(x => Selected.Contains(x.Key)).Value;
        }

        public bool HelpAvailable(int key)
        {
            if (Help is null) return false;
            return Help.ContainsKey(key);
        }

        /// <summary>
        /// Indexes Help directly, so a missing key throws KeyNotFoundException. Check HelpAvailable
        /// first.
        /// </summary>
        public string HelpValue(int key)
        {
            if (Help is null) return null;
            return Help[key];
        }
    }
}
