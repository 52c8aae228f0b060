/*
 * Shows one label line made of an optional grey "label: " prefix and an optional value; a callback
 * turns the value into a tappable link in the primary colour.
 */
using System;
using Xamarin.Forms;

namespace Common.Models.Views.Profile
{
    public class RowView : Label
    {
        public const double LabelFontSize = 17;

        public RowView(
            string label,
            string text,
            Action callback = null)
        {
            FormattedString formatted = new FormattedString();

            // Each part is skipped when null or empty; with both empty the label shows nothing.
            if (!String.IsNullOrEmpty(label))
            {
                formatted.Spans.Add(new Span
                {
                    Text = label + ": ",
                    ForegroundColor = ColorPalette.Grey.Background,
                    FontSize = LabelFontSize,
                    TextColor = ColorPalette.Grey.Background
                });
            }

            if (!String.IsNullOrEmpty(text))
            {
                Span span = new Span
                {
                    Text = text,
                    FontSize = LabelFontSize,
                    TextColor = StyleKit.ContentTextColor,
                };

                // Only the value span is tappable, not the prefix, and the tap runs through
                // SingleRunCommand.Create with 1000.
                if (callback != null)
                {
                    span.TextColor = StyleKit.PrimaryBackgroundColor;
                    TapGestureRecognizer gestureRecognizer = new TapGestureRecognizer
                    {
                        Command = SingleRunCommand.Create(callback, 1000)
                    };
                    span.GestureRecognizers.Add(gestureRecognizer);
                }

                formatted.Spans.Add(span);
            }

            FormattedText = formatted;
        }
    }
}
