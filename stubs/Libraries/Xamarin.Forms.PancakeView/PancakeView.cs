// Stand-in for the Xamarin.Forms.PancakeView package: a ContentView with rounded corners, a
// border and a linear-gradient background. Nothing draws here, so it holds what the app sets.
namespace Xamarin.Forms.PancakeView
{
    public class PancakeView : ContentView
    {
        public CornerRadius CornerRadius { get; set; }

        public Border Border { get; set; }

        public Point BackgroundGradientStartPoint { get; set; }

        public Point BackgroundGradientEndPoint { get; set; }

        public GradientStopCollection BackgroundGradientStops { get; set; }
    }
}
