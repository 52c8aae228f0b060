/*
 * Shows a single styled label telling the user how many more votes remain before a free reward.
 * The label is built from three spans, with the count in the middle span in bold and a larger
 * font. The label is placed inside a content stack within a scroll view, and its formatted text is
 * assigned after it has been added to the popup.
 */
using System;
using Common.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Common.Models.Views.Popup
{
    public class VotesLeftUntilFreePointPopup : BasePopup
    {
        /// <summary>
        /// Kept as a field so the formatted text can be assigned after the layout tree is built.
        /// </summary>
        private readonly Label _content;
        
        /// <summary>
        /// The vote count arrives as a string and is inserted as given, without parsing or range
        /// checks.
        /// </summary>
        public VotesLeftUntilFreePointPopup(INavigation navigation, string votesLeft) : base(navigation)
        {
            _content = new Label
            {
                Style = StyleKit.ContentLabelStyleH3(),
                Margin = new Thickness(0, 0, 0, 10),
                TextColor = StyleKit.ContentTextColor
            };

            var content = new StackLayout
            {
                BackgroundColor = StyleKit.ContentBackgroundColor,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            
            content.Children.Add(_content);
            
            var scrollView = new ScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = content
            };
            
            AddContent(scrollView);
            
            // Three spans are added in reading order: the lead text, the count and the closing
            // text.
            var fomattedString = new FormattedString();
            fomattedString.Spans.Add(new Span
                {
                    Text = Locale.Translation.T("Pasakyk TAIP dar ")
                }
            );
            // The count goes through a localized format. For example, votesLeft "5" fills the {0}
            // slot, giving the number followed by the short suffix in the translated text, shown
            // bold at size 19.
            fomattedString.Spans.Add(new Span
                {
                    Text = string.Format(Locale.Translation.T("{0} k."), votesLeft),
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 19
                }
            );
            fomattedString.Spans.Add(new Span
                {
                    Text = Locale.Translation.T(" ir gauk nemokamą kortelės atvertimą.")
                }
            );
                
            _content.FormattedText = fomattedString;
        }
    }
}
