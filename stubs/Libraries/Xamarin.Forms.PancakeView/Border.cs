// Stand-in for the Xamarin.Forms.PancakeView package: the border of a PancakeView.
namespace Xamarin.Forms.PancakeView
{
    public class Border
    {
        public Color Color { get; set; }

        public int Thickness { get; set; }
    }
}
