/*
 * Shows a preloader, then fetches a member list from the "members/latestvip" route on the main
 * thread. It swaps the preloader for a rounded, white-bordered grid of up to eight photos, four
 * per row in two rows. Tapping a photo pushes that member's profile page.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;

using Common.DataModels;
using Common.Helpers;
using Common.Models.Route;
using Common.Models.Service;
using Common.Pages.Members;

namespace Common.Models.Views.Vip {
  internal class MemberVipGridView : StackLayout {
    public const string RouterRequestPath = "members/latestvip";

    public MemberVipGridView(double bottom) {
      Children.Add(new PreloaderLayoutView(Color.White));

      // Offline, this returns before clearing, so the preloader stays shown. Cancellation
      // exceptions are swallowed; any other exception is not caught here.
      ExtendedMainThread.BeginInvokeOnMainThread(async () => {
        try {
          if(!Connectivity.IsConnected) {
            return;
          }

          var response = await MemberModel.List(new RouteRequest(RouterRequestPath, null, null, null, false));

          // The preloader is cleared before the data check, so a null response or null data leaves
          // the view empty.
          if(Children.Any()) {
            Children.Clear();
          }

          if(response?.Data == null) {
            return;
          }

          Children.Add(_Layout(response.Data, bottom));
        } catch(TaskCanceledException) {
        } catch(OperationCanceledException) {
        }
      });
    }

    private View _Layout(IGenericPaginator<MemberListItem> data, double bottom) {
      var grid = new Grid {
        BackgroundColor =  Color.White,
        ColumnSpacing = 3,
        RowSpacing = 3,
        HorizontalOptions = LayoutOptions.Center,
        ColumnDefinitions = {
          new ColumnDefinition {Width = new GridLength(1.0, GridUnitType.Star)},
          new ColumnDefinition {Width = new GridLength(1.0, GridUnitType.Star)},
          new ColumnDefinition {Width = new GridLength(1.0, GridUnitType.Star)},
          new ColumnDefinition {Width = new GridLength(1.0, GridUnitType.Star)}
        },
        RowDefinitions = {
          new RowDefinition {Height = GridLength.Auto},
          new RowDefinition {Height = GridLength.Auto}
        }
      };

      // The four columns set how many items go in each row.
      var columns = grid.ColumnDefinitions.Count;
      int x = 0, y = 0;

      // Page width is capped at 500, less 50, split four ways and rounded to even. A 375 width
      // gives 81.25, so 81, and a height of 121.5. A 600 width gives 112.5, which rounds to 112.
      var width = Math.Round((Math.Min(Application.Current.MainPage.Width, 500) - 50) / 4);
      
      // Row 0
      foreach(var item in data.List.Take(columns)) {
        grid.Children.Add(_Photo(item, width), x++, y);
      }

      // Reset to column 0 of row 1. Items past the eighth are ignored, and a short list leaves
      // trailing cells empty.
      x = 0;
      ++y;
      
      // Row 1
      foreach(var item in data.List.Skip(columns).Take(columns)) {
        grid.Children.Add(_Photo(item, width), x++, y);
      }
      
      return new PancakeView {
        Content = grid,
        HorizontalOptions = LayoutOptions.Center,
        CornerRadius = 10,
        Margin = new Thickness(0, 0, 0, bottom),
        Border = new Border {
          Color = Color.White,
          Thickness = 3
        }
      };
    }

    private AppImage _Photo(MemberListItem item, double width) {
      // An absolute photo address is used after FixSchema("http"). Otherwise a 500x750 profile URL
      // is built from the photo and sex, which matches the 1:1.5 image size below.
      var photo = (Media.IsAbsolute(item.Photo.FixSchema("http")))
        ? new Uri(item.Photo.FixSchema("http"))
        : new Uri(Media.Profile(item.Photo, item.Sex, 500, 750));
      
      return new AppImage {
        Aspect = Aspect.AspectFill,
        LoadingPlaceholder = Media.PlaceholderImg(500, 750, "crop", false, false),
        Source = ImageSource.FromUri(photo),
        WidthRequest = width,
        HeightRequest = width * 1.5,
        GestureRecognizers = {
          new TapGestureRecognizer {
            Command = SingleRunCommand.Create(async () => {
              await Navigation.PushAsync(new ProfilePage(item));
            })
          }
        }
      };
    }
  }
}
