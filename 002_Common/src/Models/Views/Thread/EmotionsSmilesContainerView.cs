/*
 * Builds an emoji picker. Each emotion that has a Unicode value becomes a large tappable label in
 * a wrapping flex layout inside a scroll view.
 */
using Common.DataModels;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xamarin.Forms;
namespace Common.Models.Views.Thread
{
    public class EmotionsSmilesContainerView : EmotionsContainerView
    {
        public EmotionsSmilesContainerView(SmileItem data, Action<SmileEmotionItem> tappedCallback) : base(_Content(data, tappedCallback))
        {
        }
        private static ScrollView _Content(SmileItem data, Action<SmileEmotionItem> tappedCallback)
        {
            // Column direction with wrap fills each column from top to bottom, then starts a new
            // column.
            var line = new FlexLayout
            {
                Direction = FlexDirection.Column,
                Wrap = FlexWrap.Wrap
            };
            // Emotions without a Unicode value are skipped. data and data.Emotions must be
            // non-null.
            foreach (var item in data.Emotions.Where(x => x.Unicode != null))
            {
                // Regex.Unescape turns escape sequences in the stored Unicode string into the
                // actual characters.
                var label = new Label {Style = StyleKit.ContentLabelStyleH2(), FontSize = 35, Text = Regex.Unescape(item.Unicode), VerticalTextAlignment = TextAlignment.Center};
                var tapGesture = new TapGestureRecognizer
                {
                    Command = SingleRunCommand.Create(() =>
                    {
                        // Each tap recognizer captures its own item, so a tap reports the emotion
                        // of the label that was tapped.
                        tappedCallback?.Invoke(item);
                    })
                };
                label.GestureRecognizers.Add(tapGesture);
                line.Children.Add(label);
            }
            return new ScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = line
            };
        }
    }
}
