/*
 * Builds a fixed contact page: a padded vertical stack of labels, where the email and phone rows
 * carry a bold, coloured span that opens a mailto: or tel: URI through the Xamarin.Essentials
 * Launcher when tapped. The constructor assembles the whole layout once. Each helper returns a new
 * Label, so _Email is called twice to produce two separate rows, each with its own tap handler.
 */
using Common.Helpers;
using Common.Models;
using Common.Models.Locale;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Common.Pages.Texts
{
    class ContactsPage : BaseContentPage
    {
        public ContactsPage()
        {
            Title = Translation.T("Kontaktai");

            // The assignment expression stores the string in TitleReports and also passes that
            // same value as the second argument to Reports.Page.
            Reports.Page(GetType(), TitleReports = "Kontaktai");

            // Spacing 0 keeps the rows tight, so the two explicit Margins of 20 (top of the code
            // row, bottom of the registry row) set the only gaps that separate the three groups.
            StackLayout content = new StackLayout
            {
                Padding = 20,
                Spacing = 0,
                Children =
                {
                    new Label() { Text = "UAB \"Example Company\"", Style = StyleKit.ContentLabelStyle() },
                    new Label() { Text = "Pavyzdžio g. 1, LT-00000 Vilnius", Style = StyleKit.ContentLabelStyle() },
                    _Email(Translation.T("El. paštas") + ": "),
                    _Phone(),
                    new Label() { Text = Translation.T("Įmonės kodas") + ": 000000000", Style = StyleKit.ContentLabelStyle(), Margin = new Thickness(0, 20, 0, 0) },
                    new Label() { Text = Translation.T("PVM mokėtojo kodas") + ": LT000000000000", Style = StyleKit.ContentLabelStyle() },
                    new Label() { Text = Translation.T("Įregistravusi įstaiga: Valstybės įmonės Registrų centro Vilniaus filialas"), Style = StyleKit.ContentLabelStyle() },
                    new Label() { Text = Translation.T("Rejestro Nr.") + " 000000", Style = StyleKit.ContentLabelStyle(), Margin = new Thickness(0, 0, 0, 20) },
                    _Email(Translation.T("Jei neprisijungiate prie paskyros ar kilo kitų problemų – kreipkitės pagalbos el. paštu") + " ", true),
                }
            };

            BackgroundColor = StyleKit.ContentBackgroundColor;
            Content = content;
        }

        #region UI
        /// <summary>
        /// Produces a label with a plain prefix span followed by the tappable address span. The
        /// bold flag sets FontAttributes on the label, and the prefix span sets no attributes of
        /// its own, so it takes that value; the address span is always bold.
        /// </summary>
        Label _Email(string text, bool bold = false)
        {
            Label label = new Label();
            label.Style = StyleKit.ContentLabelStyle();
            label.FontAttributes = bold ? FontAttributes.Bold : FontAttributes.None;

            FormattedString formattedString = new FormattedString();
            formattedString.Spans.Add(new Span() { Text = text });

            Span span = new Span() { Text = "support@company.example", TextColor = StyleKit.PrimaryBackgroundColor, FontAttributes = FontAttributes.Bold };
            // The recognizer is attached to the address span only, so tapping the prefix text does
            // nothing.
            TapGestureRecognizer tapGesture = new TapGestureRecognizer();
            tapGesture.Tapped += async (s, e) =>
            {
                Uri uri = new Uri("mailto:support@company.example");
                try
                {
                    // CanOpenAsync is checked first so that nothing happens when no handler is
                    // available. The empty catch swallows any failure from either call, so it
                    // never leaves this async event handler.
                    if (await Launcher.CanOpenAsync(uri))
                        await Launcher.OpenAsync(uri);
                }
                catch { }
            };
            span.GestureRecognizers.Add(tapGesture);
            formattedString.Spans.Add(span);

            label.FormattedText = formattedString;

            return label;
        }

        /// <summary>
        /// Builds the phone row from three spans: a prefix, the tappable number, and a trailing
        /// note that cannot be tapped.
        /// </summary>
        Label _Phone()
        {
            Label label = new Label();
            label.Style = StyleKit.ContentLabelStyle();

            FormattedString formattedString = new FormattedString();
            formattedString.Spans.Add(new Span() { Text = Translation.T("Tel.") + ": " });

            Span span = new Span() { Text = "+37060000000", TextColor = StyleKit.PrimaryBackgroundColor, FontAttributes = FontAttributes.Bold };
            TapGestureRecognizer tapGesture = new TapGestureRecognizer();
            tapGesture.Tapped += async (s, e) =>
            {
                Uri uri = new Uri("tel:+37060000000");
                try
                {
                    if (await Launcher.CanOpenAsync(uri))
                        await Launcher.OpenAsync(uri);
                }
                catch { }
            };
            span.GestureRecognizers.Add(tapGesture);
            formattedString.Spans.Add(span);

            formattedString.Spans.Add(new Span() { Text = ", " + Translation.T("(Pirmadienis-Penktadienis 8-17 val.)") });

            label.FormattedText = formattedString;

            return label;
        }
        #endregion
    }
}
