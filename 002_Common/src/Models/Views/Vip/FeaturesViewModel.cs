/*
 * Builds a four-column comparison table: a text column, two check-mark columns and a thin gap
 * column between them. Row 0 holds two rounded header badges. Each later row holds one feature,
 * with its text and a check cell under each badge. Features come from a per-instance tuple list,
 * with one entry dropped when the locale is "eng". The constructor lays out the columns, adds the
 * headers, then walks the list, moving a shared row counter down one row per feature. The last row
 * rounds its bottom corners so each check column reads as one card.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;

using Common.Models.Locale;

namespace Common.Models.Views.Vip {
  public class FeaturesViewModel : Grid {
    /// <summary>
    /// Used for the header badges' top corners and the last row's bottom corners, so both ends of
    /// each check column match.
    /// </summary>
    protected const double RadiusValue = 6;
    
    /// <summary>
    /// Picked once per instance. In dark mode it is a fixed grey; otherwise it is the primary
    /// background lightened by 0.3 luminosity.
    /// </summary>
    private readonly Color _separatorBorderColor = PropertyStorage.IsDarkModeEnabled ? ColorPalette.Grey600.Background : StyleKit.PrimaryBackgroundColor.AddLuminosity(0.3);

    /// <summary>
    /// Tuple fields: Item1 is the row text, Item2 and Item3 are the top and bottom gradient colours
    /// of the column-3 cell, Item4 shows the check in column 1 and Item5 shows it in column 3. The
    /// conditional entry becomes null for the "eng" locale and the Where drops it, so the list has
    /// 14 features, or 13 in "eng".
    /// </summary>
    private readonly List<Tuple<string, Color, Color, bool, bool>> _features = new List<Tuple<string, Color, Color, bool, bool>> {
        new Tuple<string, Color, Color, bool, bool>("Aukščiausios pozicijos sąrašuose".T(), StyleKit.DangerBackgroundColor, Color.FromHex("ef3774"), false, true),
        new Tuple<string, Color, Color, bool, bool>("6x didesnis populiarumas".T(), Color.FromHex("ef3774"), Color.FromHex("f14e68"), false, true),
        new Tuple<string, Color, Color, bool, bool>("Tavo žinutės rodomos aukščiausiai".T(), Color.FromHex("f14e68"), Color.FromHex("f14e68"), false, true),
        PropertyStorage.Locale != "eng" ? new Tuple<string, Color, Color, bool, bool>("Dažniau rodoma \"Ar nori susitikti?\"".T(), Color.FromHex("f14e68"), Color.FromHex("f14e68"), false, true) : null,
        new Tuple<string, Color, Color, bool, bool>("Nematomas naršymas".T(), Color.FromHex("f14e68"), Color.FromHex("f46959"), false, true),
        new Tuple<string, Color, Color, bool, bool>("Prisijungimo būklės slėpimas".T(), Color.FromHex("f46959"), Color.FromHex("f68649"), false, true),
        new Tuple<string, Color, Color, bool, bool>("Peržiūrų, balsavimų statistika".T(), Color.FromHex("f68649"), Color.FromHex("f8a539"), true, true),
        new Tuple<string, Color, Color, bool, bool>("Aukštesnės pozicijos sąrašuose".T(), Color.FromHex("f8a539"), Color.FromHex("fbc02b"), true, true),
        new Tuple<string, Color, Color, bool, bool>("3x didesnis populiarumas".T(), Color.FromHex("fbc02b"), Color.FromHex("fcd51f"), true, true),
        new Tuple<string, Color, Color, bool, bool>("Tavo žinutės rodomos aukščiau".T(), Color.FromHex("fbc02b"), Color.FromHex("fcd51f"), true, true),
        new Tuple<string, Color, Color, bool, bool>("Naršymas be reklamos".T(), Color.FromHex("fcd51f"), Color.FromHex("fcd91d"), true, true),
        new Tuple<string, Color, Color, bool, bool>("Anketos statistikos slėpimas".T(), Color.FromHex("fcd51f"), Color.FromHex("fcd91d"), true, true),
        new Tuple<string, Color, Color, bool, bool>("Gaunamų žinučių filtras".T(), Color.FromHex("fcd51f"), Color.FromHex("fcd91d"), true, true),
        new Tuple<string, Color, Color, bool, bool>("Pamatai, ar tavo žinutė perskaityta".T(), Color.FromHex("fcd91d"), StyleKit.VipGoldBackgroundColor, true, true)
      }.Where(x => x != null).ToList();

    /// <summary>
    /// bgColor fills the first header badge and every column-1 cell, so that column takes the
    /// caller's colour.
    /// </summary>
    public FeaturesViewModel(Color bgColor) {
      ColumnSpacing = 0;
      RowSpacing = 0;
      HorizontalOptions = LayoutOptions.FillAndExpand;

      // Star weights .7/.148/.004/.148 add up to 1. The text takes 70%, each check column 14.8%,
      // and column 2 leaves a 0.4% gap. No child is placed in column 2, so the separators break
      // there.
      ColumnDefinitions.Add(new ColumnDefinition {Width = new GridLength(.7, GridUnitType.Star)});
      ColumnDefinitions.Add(new ColumnDefinition {Width = new GridLength(.148, GridUnitType.Star)});
      ColumnDefinitions.Add(new ColumnDefinition {Width = new GridLength(.004, GridUnitType.Star)});
      ColumnDefinitions.Add(new ColumnDefinition {Width = new GridLength(.148, GridUnitType.Star)});
      RowDefinitions.Add(new RowDefinition {Height = GridLength.Auto});

      // Current row index, shared by the header and the feature loop; row 0 is the header.
      int iterator = 0;

      Children.Add(new PancakeView {
        Padding = new Thickness(0, 5),
        BackgroundColor = bgColor,
        CornerRadius = new CornerRadius(RadiusValue, RadiusValue, 0, 0),
        Content = new Label {
          Text = "Silver",
          TextColor = ColorPalette.White.Background,
          HorizontalTextAlignment = TextAlignment.Center,
          FontAttributes = FontAttributes.Bold,
          Style = StyleKit.ContentLabelStyleH6()
        }
      }, 1, iterator);
        
      Children.Add(new PancakeView {
        Padding = new Thickness(0, 5),
        BackgroundColor = StyleKit.DangerBackgroundColor,
        CornerRadius = new CornerRadius(RadiusValue, RadiusValue, 0, 0),
        Content = new Label {
          Text = "Gold",
          TextColor = StyleKit.VipGoldBackgroundColor,
          HorizontalTextAlignment = TextAlignment.Center,
          FontAttributes = FontAttributes.Bold,
          Style = StyleKit.ContentLabelStyleH6()
        }
      }, 3, iterator);
      
      // Features start at row 1, under the headers.
      ++iterator;

      // index is incremented inside the corner test, so it runs 1-based. With 14 features only the
      // 14th makes index == coll and gets rounded bottom corners. An empty list adds no rows.
      int index = 0;
      int coll = _features.Count;
      
      foreach(var feature in _features) {
        var cornerRadius = (++index == coll) ? new CornerRadius(0, 0, RadiusValue, RadiusValue) : new CornerRadius(0, 0, 0, 0);
        
        // TEXT
        Children.Add(new StackLayout {
          Spacing = 0,
          Children = {
            new BoxView {
              // Each of the three cells in a row starts with the same 1-pixel line, so together
              // they draw one separator across the row.
              BackgroundColor = _separatorBorderColor,
              HeightRequest = 1
            },
            
            new Label {
              Text = feature.Item1,
              TextColor = ColorPalette.White.Background,
              Margin = new Thickness(0, 5, 0, 0),
              Style = StyleKit.ContentLabelStyleH5()
            }
          }
        }, 0, iterator);

        // Column 1 cell: a solid bgColor block whose check icon shows only when Item4 is true. It
        // reuses the row's cornerRadius, so only the last row is rounded.
        Children.Add(new StackLayout {
          Spacing = 0,
          Children = {
            new BoxView {
              BackgroundColor = _separatorBorderColor,
              HeightRequest = 1
            },
            
            new PancakeView {
              CornerRadius = cornerRadius,
              BackgroundColor = bgColor,
              Content = new AppImage {
                IsVisible = feature.Item4,
                Margin = 5,
                Source = "ico_check_white.png",
                WidthRequest = 15,
                HeightRequest = 15
              }
            }
          }
        }, 1, iterator);

        // Column 3 cell: a vertical gradient from Item2 at the top (0,0) to Item3 at the bottom
        // (0,1). Its check icon follows Item5.
        Children.Add(new StackLayout {
          Spacing = 0,
          Children = {
            new BoxView {
              BackgroundColor = _separatorBorderColor,
              HeightRequest = 1
            },
            
            new PancakeView {
              CornerRadius = cornerRadius,
              BackgroundGradientStartPoint = new Point(0, 0),
              BackgroundGradientEndPoint = new Point(0, 1),
              BackgroundGradientStops = new Xamarin.Forms.PancakeView.GradientStopCollection {
                new Xamarin.Forms.PancakeView.GradientStop {Color = feature.Item2, Offset = 0},
                new Xamarin.Forms.PancakeView.GradientStop {Color = feature.Item3, Offset = 1}
              },
              Content = new AppImage {
                IsVisible = feature.Item5,
                Margin = 5,
                Source = "ico_check_white.png",
                WidthRequest = 15,
                HeightRequest = 15
              }
            }
          }
        }, 3, iterator);
        
        // Moves to the next row so the next feature does not overlap this one.
        ++iterator;
      }
    }
  }
}
