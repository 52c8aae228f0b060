/*
 * Builds a filter summary bar. It is a grid whose wide first column holds a wrapping row that
 * always starts with the translated "Filtras:" label, and whose auto-sized second column holds an
 * optional view passed in by a subclass. Subclasses call Clear to reset the row and Add to append
 * chips. They build each chip with Item from an icon array and a caption shortened by Title. Icon
 * file names switch to their white variants when dark mode is on.
 */
using System;
using System.Linq;
using Common.Helpers;
using Common.Models.Locale;
using Common.Models.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Common.Models
{
    public class BaseFilterViewModel : Grid
    {
        private readonly Label _filterLabel;
        private readonly FlexLayout _layout;

        /// <summary>
        /// Returns the icons for a sex code: 1 gives only the menu_67 icon, 2 gives only menu_66,
        /// and any other value gives both, which Item then draws overlapped. Dark mode is read on
        /// every call.
        /// </summary>
        protected static string[] IconGender(int sex)
        {
            if (sex == 1)
            {
                return new[] {PropertyStorage.IsDarkModeEnabled ? "menu_67_white.png" : "menu_67.png"};
            }

            if (sex == 2)
            {
                return new[] {PropertyStorage.IsDarkModeEnabled ? "menu_66_white.png" : "menu_66.png"};
            }

            return PropertyStorage.IsDarkModeEnabled ? new[] {"menu_67_white.png", "menu_66_white.png"} : new[] {"menu_67.png", "menu_66.png"};
        }

        /// <summary>
        /// Unlike IconGender, these three arrays pick their dark or light file once, when the type
        /// is initialized, not each time a chip is built.
        /// </summary>
        protected readonly static string[] IconPerson = {PropertyStorage.IsDarkModeEnabled ? "menu_7_white.png" : "menu_7.png"};
        protected readonly static string[] IconMessage = {PropertyStorage.IsDarkModeEnabled ? "menu_3_white.png" : "menu_3.png"};
        protected readonly static string[] IconLocation = {PropertyStorage.IsDarkModeEnabled ? "menu_29_white.png" : "menu_29.png"};

        protected BaseFilterViewModel(View view = null)
        {
            _filterLabel = new Label
            {
                Style = StyleKit.ContentLabelStyle(),
                Text = $"{Translation.T("Filtras")}:",
                Margin = new Thickness(0, 0, 5, 0)
            };

            _layout = new FlexLayout
            {
                Margin = new Thickness(10, 10, 0, 10),
                Direction = FlexDirection.Row,
                Wrap = FlexWrap.Wrap
            };

            // One star row and two columns: the filter row takes the remaining width and the
            // optional view takes only what it needs.
            RowDefinitions.Add(new RowDefinition {Height = new GridLength(1, GridUnitType.Star)});
            ColumnDefinitions.Add(new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)});
            ColumnDefinitions.Add(new ColumnDefinition {Width = GridLength.Auto});

            Children.Add(_layout, 0, 0);
            if (view != null) Children.Add(view, 1, 0);

            // Runs last so the label becomes the first child of the newly created row.
            Clear();
        }

        /// <summary>
        /// Leaves only the label in the row, so chips added afterwards always follow it.
        /// </summary>
        protected void Clear()
        {
            _layout.Children.Clear();
            _layout.Children.Add(_filterLabel);
        }

        protected void Add(View view)
        {
            _layout.Children.Add(view);
        }

        /// <summary>
        /// Shortens a filter caption using the first rule that matches, in this order; null or
        /// empty input comes back unchanged. For example, "A, B" gives "A", "x+y" gives "y",
        /// "within 150 km" gives "+150 km", and "Name (abc)" gives "abc". Checking 150 before 100
        /// and 50 matters because "150 km" also contains "50 km".
        /// </summary>
        protected static string Title(string title)
        {
            if (string.IsNullOrEmpty(title))
            {
                return title;
            }

            if (title.Contains(","))
            {
                return title.Split(',')[0];
            }

            if (title.Contains("+"))
            {
                return title.Substring(title.IndexOf("+", StringComparison.Ordinal) + 1);
            }

            if (title.Contains("150 km"))
            {
                return "+150 km";
            }

            if (title.Contains("100 km"))
            {
                return "+100 km";
            }

            if (title.Contains("50 km"))
            {
                return "+50 km";
            }

            if (title.Contains("("))
            {
                var start = title.IndexOf("(", StringComparison.Ordinal);
                var end = title.IndexOf(")", StringComparison.Ordinal);

                return title.Substring(start + 1, end - start - 1);
            }

            return title;
        }

        protected static Grid Item(string[] files, string title)
        {
            var imageSize = new Size(15, 15);

            var grid = new Grid
            {
                HeightRequest = ScaleHelper.Scaled(20),
                Margin = new Thickness(0, 0, 0, 0),
                ColumnDefinitions =
                {
                    new ColumnDefinition {Width = GridLength.Auto},
                    new ColumnDefinition {Width = GridLength.Star}
                },
                RowDefinitions =
                {
                    new RowDefinition {Height = GridLength.Star}
                }
            };

            var stackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = 0,
                Margin = 0,
                Spacing = 0
            };

            // Every icon after the first gets a -7 left margin so the icons overlap into one
            // compact group; on Android each icon also gets a -2 bottom margin.
            for (var i = 0; i < files.Length; i++)
            {
                stackLayout.Children.Add(new AppImage
                {
                    HeightRequest = imageSize.Height,
                    Source = files[i],
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(
                        i == 0 ? 0 : -7, 
                        0, 
                        0, 
                        Device.RuntimePlatform == Device.Android ? -2 : 0
                    ),
                    BackgroundColor = Color.Transparent
                });
            }

            grid.Children.Add(stackLayout, 0, 0);

            // The right margin equals the 15-unit icon width, balancing the icon column on the
            // left so the bold title sits centred in the chip.
            grid.Children.Add(new Label
            {
                Style = StyleKit.ContentLabelStyle(),
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(0, 0, imageSize.Width, 0),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = title,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            }, 1, 0);

            return grid;
        }
    }
}
