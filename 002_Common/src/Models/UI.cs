using Common.Models.Locale;
using Common.Models.Views;
using Xamarin.Forms;

namespace Common.Models
{
    /// <summary>
    /// Small view factories, imported with `using static Common.Models.UI;`.
    /// </summary>
    public static class UI
    {
        /// <summary>
        /// A spinner row, as PreloaderLayoutView.
        /// </summary>
        public static StackLayout PreloaderStackLayout()
        {
            return new PreloaderLayoutView();
        }

        /// <summary>
        /// A centred label in the content text style with the translated text.
        /// </summary>
        public static Label PrimaryLabel(string text)
        {
            return new Label
            {
                Text = Translation.T(text),
                Style = StyleKit.ContentLabelStyleH5(),
                HorizontalTextAlignment = TextAlignment.Center
            };
        }
    }
}
