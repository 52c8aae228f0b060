/*
 * Button that acts as one choice in a RadioGroup: Selected switches its background between two
 * greys, and Value holds the choice's integer key.
 */
using Xamarin.Forms;

namespace Common.Models.Views
{
    public class RadioButton: Button
    {
        #region private properties

        private bool _selected = false;

        #endregion

        #region public properties

        public bool Selected
        {
            get
            {
                return _selected;
            }

            set
            {
                // The background is set on every assignment, even when the value is unchanged, so
                // a BackgroundColor set directly is replaced on the next Selected change.
                BackgroundColor = value ?  ColorPalette.Grey400.Background : ColorPalette.Grey100.Background;
                _selected = value;
            }
        }

        public int Value { get; set; }

        #endregion

        #region constructor

        public RadioButton()
        {
            Selected = false;
            
            CornerRadius = 6;
            BackgroundColor = ColorPalette.Grey100.Background;
            TextColor = ColorPalette.Grey100.Text;
            FontSize = 15;
        }

        #endregion
    }
}
