/*
 * Page shown for a mutual match: the other user's photo, two centred captions and two buttons.
 * Back pops this page. Write opens the messaging profile of userId and then takes this page out of
 * the navigation stack, so going back from the profile skips it.
 */
using Common.Models;
using Common.Models.Locale;
using Common.Models.Service;
using Common.Models.Views;
using Xamarin.Forms;

namespace Common.Pages.QuestionGame
{
  public class MatchedPage : BaseContentPage
  {
    public MatchedPage(long userId, string photo, string backButtonTitle)
    {
      BackgroundColor = StyleKit.ContentBackgroundColor;

      var stackLayout = new StackLayout
      {
        Spacing = 10,
        Padding = new Thickness(20),
        Orientation = StackOrientation.Vertical,
        VerticalOptions = LayoutOptions.FillAndExpand,
        HorizontalOptions = LayoutOptions.FillAndExpand,
      };

      // The frame clips the image to its rounded corners, and AspectFill crops the photo to fill
      // 500×750.
      stackLayout.Children.Add(new Frame
      {
        WidthRequest = 500,
        HeightRequest = 750,
        HasShadow = false,
        IsClippedToBounds = true,
        CornerRadius = 10,
        Margin = 0,
        Padding = 0,
        Content = new AppImage
        {
          Source = photo,
          WidthRequest = 500,
          HeightRequest = 750,
          HorizontalOptions = LayoutOptions.FillAndExpand,
          VerticalOptions = LayoutOptions.FillAndExpand,
          Aspect = Aspect.AspectFill
        }
      });

      stackLayout.Children.Add(new Label
      {
        Text = Translation.T("Abipusė simpatija"),
        TextColor = StyleKit.ContentTextColor,
        FontAttributes = FontAttributes.Bold,
        HorizontalTextAlignment = TextAlignment.Center,
        FontSize = 23,
        Margin = new Thickness(0, 20, 0, 0),
      });

      stackLayout.Children.Add(new Label
      {
        Text = Translation.T("Nieko nelauk ir pasisveikink!"),
        TextColor = StyleKit.ContentTextColor,
        HorizontalTextAlignment = TextAlignment.Center,
        FontSize = 19,
        Margin = new Thickness(0, 0, 0, 20),
      });

      // The caller supplies the back button text.
      var backButton = AppButton.Default(backButtonTitle, async (s, a) =>
      {
        await NavigationPopAsync();
      });
      backButton.HorizontalOptions = LayoutOptions.FillAndExpand;

      var writeButton = AppButton.Primary(Translation.T("Rašyti žinutę"), async (s, a) =>
      {
        await Navigation.PushAsync(new Pages.Messages.ProfilePage(userId));
        // Removed only after the profile page is pushed, so the stack is never left without a
        // visible page.
        Navigation.RemovePage(this);
      });
      writeButton.HorizontalOptions = LayoutOptions.FillAndExpand;

      // Both buttons fill and expand, so they share the row's width.
      stackLayout.Children.Add(new StackLayout
      {
        Orientation = StackOrientation.Horizontal,
        HorizontalOptions = LayoutOptions.FillAndExpand,
        Spacing = 10,
        Children = { backButton, writeButton }
      });

      Content = stackLayout;
    }
  }
}
