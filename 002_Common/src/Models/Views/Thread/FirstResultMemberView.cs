/*
 * Builds a centered block for a thread member: a round profile photo with an optional verification
 * badge, and beneath it one result box for the thread item. The constructor checks the item and
 * then calls _Content, which clears existing children first, so a rebuild replaces the content
 * instead of adding to it. Tapping the photo runs the profile callback. The long-press and
 * double-click callbacks go to the text box. The item's message is shortened in place before it is
 * shown.
 */
using Common.DataModels;
using Common.Extensions;
using Common.Helpers;
using Common.Pages.QuestionGame;
using System;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Common.Models.Views.Thread
{
    internal class FirstResultMemberView : StackLayout
    {
        /// <summary>
        /// Half the screen width, capped at 250: a width of 400 gives 200, and a width of 600 gives
        /// min(300, 250) = 250.
        /// </summary>
        readonly private double _size = Math.Min(App.DisplayScreenWidth / 2, 250);
        /// <summary>
        /// Maximum length passed to TruncateAtWord for the shown message.
        /// </summary>
        private const int TextLimit = 200;

        public FirstResultMemberView(ThreadListItem item, Action profileCallback, Action longPressedCallback = null, Action doubleClickCallback = null)
        {
            Reports.Assert(item != null, typeof(FirstResultMemberView), nameof(FirstResultMemberView), "item == null");
            // With a null item the layout is left with no children.
            if (item == null) return;

            _Content(item, profileCallback, longPressedCallback, doubleClickCallback);
        }

        private void _Content(ThreadListItem item, Action profileCallback, Action longPressedCallback = null, Action doubleClickCallback = null)
        {
            if (Children.Any()) Children.Clear();
            // An absolute photo URL is used directly after FixSchema. Otherwise a deleted user
            // gets the inactive default image, and anyone else gets a profile image URL built from
            // photo, sex and _size.
            var thumbUri = Media.IsAbsolute(item.User.Photo.FixSchema()) ? new Uri(item.User.Photo.FixSchema()) : new Uri(item.User.IsDeleted ? Media.DefaultImgInactive(item.User.Sex, _size, _size, "profile") : Media.Profile(item.User.Photo, item.User.Sex, _size, _size, "profile", true));
            HorizontalOptions = LayoutOptions.CenterAndExpand;
            VerticalOptions = LayoutOptions.FillAndExpand;
            Padding = 30;
            Spacing = 15;

            var rootLayout = new Grid
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = _size,
                HeightRequest = _size,
                RowDefinitions = { new RowDefinition { Height = GridLength.Star } },
                ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Star } }
            };

            var image = new CircleImage
            {
                WidthRequest = _size,
                HeightRequest = _size,
                Aspect = Aspect.AspectFill,
                IsOpaque = true,
                HorizontalOptions = LayoutOptions.Center,
                Source = new UriImageSource { Uri = thumbUri }
            };

            // The badge sits in the same grid cell as the photo, at its bottom-right corner, with
            // a margin that scales with the size: a size of 200 gives 10 on the right and 20 at
            // the bottom.
            var imgVerified = new AppImage
            {
                Aspect = Aspect.AspectFill,
                IsOpaque = true,
                WidthRequest = 30,
                HeightRequest = 30,
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(0, 0, _size * 0.05, _size * 0.1),
                Source = "ico_verify.png",
                IsVisible = item.User.IsPhotoVerified
            };

            rootLayout.Children.Add(image);
            rootLayout.Children.Add(imgVerified);
            Grid.SetRow(imgVerified, 0);
            Grid.SetColumn(imgVerified, 0);

            // The tap is attached to the whole grid, so tapping either the photo or the badge runs
            // the profile callback.
            var tapGestureRecognizer = new TapGestureRecognizer
            {
                Command = SingleRunCommand.Create(() =>
                {
                    profileCallback?.Invoke();
                }, 1000)
            };
            rootLayout.GestureRecognizers.Add(tapGestureRecognizer);

            Children.Add(rootLayout);

            // This overwrites item.Message, so anything else that holds the same item also sees
            // the truncated text.
            item.Message = StringHelpers.TruncateAtWord(item.Message, TextLimit);
            View resultBoxView = new ThreadListTextBoxView(item, false, false, longPressedCallback, doubleClickCallback, item.IsSystemMessage, 12) { HorizontalOptions = LayoutOptions.CenterAndExpand, Margin = 0 };

            // These two attachment types replace the default text box. The mutual-vote box opens a
            // new question-game MainPage.
            if (item.AttachmentType == (int) MessageAttachmentType.QuestionGameMutualVote) resultBoxView = MessageBoxView.AttachmentTypeQuestionGameMutualVote(false, false, async () => await Navigation.OpenPage(new MainPage()));
            else if (item.AttachmentType == (int) MessageAttachmentType.Test) resultBoxView = MessageBoxView.AttachmentTypeTest(item,false, false);

            // The chosen box is wrapped in a centered horizontal stack, 10 units below the photo.
            Children.Add(new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, Children = { resultBoxView }, Margin = new Thickness (0,10,0,0)});
        }
    }
}
