/*
 * Builds one row of a profile section as a grid: a 2-unit-wide grey vertical bar in a fixed
 * 20-wide first column, and the content in an auto-width second column. The three constructors
 * differ only in the content they supply. The first turns a dictionary into label/value rows, the
 * second is an empty 22-high spacer, and the third wraps a view the caller passes in. Each
 * constructor creates the bar and then hands the content to _Constructor, which lays both out in a
 * single auto-height row.
 */
using System;
using System.Collections.Generic;
using Common.Models.Views.Popup;
using Common.Pages.Payments;
using Common.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Common.Models.Views.Profile {
    public class InfoPropertiesView : Grid {
        private readonly StackLayout _line;

        /// <summary>
        /// Entries in data are shown in dictionary order. String values become plain rows, and
        /// NotVipLinkViewModel values become rows whose tap opens the VIP prompt. Values of any
        /// other type are skipped without a row.
        /// </summary>
        public InfoPropertiesView(Dictionary<string, object> data, int padding, Dictionary<string, object> more = null) {
            _line = new StackLayout {
                WidthRequest = 2,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Center,
                BackgroundColor = ColorPalette.Grey.Background,
            };
            var sel = new StackLayout {
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            foreach (var item in data) {
                switch (item.Value) {
                    case string valueAsString:
                        // Empty strings are skipped, and so are null values, because a null value
                        // matches neither type pattern in the switch.
                        if (string.IsNullOrEmpty(valueAsString)) {
                            continue;
                        }
                        sel.Children.Add(new RowView(item.Key, valueAsString));
                        break;
                    case NotVipLinkViewModel payLinkViewModel:
                        // The row shows payLinkViewModel.Hidden in place of the value. A tap opens
                        // NotVipPopup, and the popup's callback then pushes the VIP page; each
                        // step is queued onto the main thread.
                        sel.Children.Add(new RowView(item.Key, payLinkViewModel.Hidden, () => {
                            ExtendedMainThread.BeginInvokeOnMainThread(async () => {
                                await Navigation.OpenPopup(new NotVipPopup(Navigation, () => {
                                    ExtendedMainThread.BeginInvokeOnMainThread(async () => {
                                        await Navigation.PushAsync(BasePage.CreateVipPage());
                                    });
                                }));
                            });
                        }));
                        break;
                }
            }
            // When more is null, more?.Count is null and the comparison is false, so the extra
            // rows appear only for a non-empty dictionary while no RestrictedArea.All restriction
            // applies. Only string values are shown from it, and they are appended after the rows
            // from data.
            if (more?.Count > 0 && PropertyStorage.Restrictions.IsNotRestricted(RestrictedArea.All)) {
                foreach (var item in more) {
                    var itemValueAsString = item.Value as string;
                    if (itemValueAsString != null && !string.IsNullOrEmpty(itemValueAsString)) {
                        sel.Children.Add(new RowView(item.Key, itemValueAsString));
                    }
                }
            }
            _Constructor(sel, padding);
        }

        /// <summary>
        /// Spacer row: the bar keeps running through a 22-high gap with nothing in the content
        /// column, which separates one section from the next.
        /// </summary>
        public InfoPropertiesView(int padding) {
            _line = new StackLayout {
                WidthRequest = 2,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Center,
                BackgroundColor = ColorPalette.Grey.Background,
            };
            var sel = new StackLayout {
                HeightRequest = 22,
            };
            _Constructor(sel, padding);
        }

        public InfoPropertiesView(View layout, int padding) {
            _line = new StackLayout {
                WidthRequest = 2,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Center,
                BackgroundColor = ColorPalette.Grey.Background,
            };
            _Constructor(layout, padding);
        }

        /// <summary>
        /// Must run after _line is assigned, because _line is placed in cell (0,0); the content
        /// goes to cell (0,1). horizontalPadding is applied to the left and right only.
        /// </summary>
        private void _Constructor(View layout, int horizontalPadding) {
            Padding = new Thickness(horizontalPadding, 0);
            HorizontalOptions = LayoutOptions.FillAndExpand;
            ColumnDefinitions.Add(new ColumnDefinition {
                Width = 20,
            });
            ColumnDefinitions.Add(new ColumnDefinition {
                Width = GridLength.Auto
            });
            RowDefinitions.Add(new RowDefinition {
                Height = new GridLength(1, GridUnitType.Auto),
            });
            Children.Add(_line, 0, 0);
            Children.Add(layout, 1, 0);
        }
    }
}
