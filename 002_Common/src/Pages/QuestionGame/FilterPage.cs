/*
 * Builds an age-range filter screen with two pickers and a search button. Both pickers list every
 * age in the available range as strings and start at the current range's bounds. Pressing search
 * closes the page first and then passes the chosen ages to the supplied callback, with the lower
 * value always first.
 */
using System;
using System.Linq;
using Common.DataModels;
using Common.Models;
using Common.Models.Locale;
using Common.Models.Views;
using Xamarin.Forms;
using static Common.Models.Locale.Translation;

namespace Common.Pages.QuestionGame
{
    public class FilterPage : BaseContentPage
    {
        private static readonly string PageTitle = "Filtras";

        public FilterPage(FromTo currentAgeRange, FromTo availableAgeRange, Action<int, int> ageSelected)
        {
            Title = PageTitle;

            BackgroundColor = StyleKit.ContentBackgroundColor;

            var searchBox = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };

            // Range count is To - From + 1 so both ends are included; for an available range
            // 18..30 this gives 13 items, "18" through "30".
            var ageFrom = AppForm.Picker(searchBox, T("Amžius nuo"), Enumerable.Range(availableAgeRange.From, availableAgeRange.To - availableAgeRange.From + 1).Select(x => x.ToString()).ToList(), currentAgeRange.From.ToString());
            var ageTo = AppForm.Picker(searchBox, T("Amžius iki"), Enumerable.Range(availableAgeRange.From, availableAgeRange.To - availableAgeRange.From + 1).Select(x => x.ToString()).ToList(), currentAgeRange.To.ToString());

            var searchButton = AppButton.Primary(T("Ieškoti"), delegate {
                _OnClicked(ageFrom, ageTo, ageSelected);
            }, null, FontAttributes.None, "ButtonPrimary", GetType(), "Ieškoti");

            var layout = new StackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Padding = 30,
                Spacing = 20,

                Children =
                {
                    searchBox,

                    new StackLayout
                    {
                        Spacing = 5,

                        Children =
                        {
                            searchButton
                        }
                    },
                },
            };
        
            Content = new ScrollView
            {
                Content = layout,
            };
        }

        /// <summary>
        /// Pops the page before reading the pickers; a reversed choice is swapped, so from 40 and
        /// to 25 reaches the callback as (25, 40).
        /// </summary>
        private async void _OnClicked(Picker ageFrom, Picker ageTo, Action<int, int> ageSelected)
        {
            await NavigationPopAsync();

            var fromValue = int.Parse(ageFrom.SelectedItem.ToString());
            var toValue = int.Parse(ageTo.SelectedItem.ToString());

            if (fromValue > toValue) // Reaction on incorrect user selection
            {
                var tmpValue = fromValue;
                fromValue = toValue;
                toValue = tmpValue;
            }

            ageSelected.Invoke(fromValue, toValue);
        }
    }
}
