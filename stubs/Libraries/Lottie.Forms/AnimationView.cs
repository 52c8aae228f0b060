// Stand-in for the Lottie.Forms package: a view that plays a Lottie (JSON) animation. Nothing
// plays here, so it holds what the app sets.
using Xamarin.Forms;

namespace Lottie.Forms
{
    public class AnimationView : View
    {
        /// <summary>
        /// The animation's file name.
        /// </summary>
        public string Animation { get; set; }

        public bool AutoPlay { get; set; }

        /// <summary>
        /// How many times the animation repeats; -1 repeats it for ever.
        /// </summary>
        public int RepeatCount { get; set; }
    }
}
