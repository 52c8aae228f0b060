/*
 * An image that is cropped to a circle, optionally with a border whose colour is passed as an ARGB
 * hex string.
 */
using FFImageLoading.Transformations;
using Xamarin.Forms;

namespace Common.Models.Views
{
    public class CircleImage : AppImage
    {
        public CircleImage()
        {
            Transformations.Add(new CircleTransformation());
        }
        
        public CircleImage(double borderSize, Color borderColor)
        {
            Transformations.Add(new CircleTransformation(borderSize, _ToHex(borderColor)));
        }

        /// <summary>
        /// Each channel is scaled by 255 and truncated, in alpha-red-green-blue order; opaque white
        /// gives "#FFFFFFFF", and a channel of 0.5 gives 127, i.e. "7F".
        /// </summary>
        private static string _ToHex(Color color)
        {
            var red = (uint) (color.R * 255);
            var green = (uint) (color.G * 255);
            var blue = (uint) (color.B * 255);
            var alpha = (uint) (color.A * 255);
            
            return $"#{alpha:X2}{red:X2}{green:X2}{blue:X2}";
        }
    }
}
