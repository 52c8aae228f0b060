/*
 * Card view for quickly answering message threads, built on TinderView. Each Load overload maps
 * thread items to TinderViewData cards and stores the first item's thread id and user id in
 * CurrentThreadId and CurrentMemberId. An empty list, or a first item without a User, ends the
 * game instead. EndGame resets both ids to 0 before the base class ends the game. The game-ended
 * layout starts hidden and holds a notice whose icon is chosen by dark mode.
 */
using Common.Helpers;
using Common.Models.DataTemplates;
using Common.Models.Locale;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Common.DataModels;

namespace Common.Models.Views
{
    public class QuickieTinderView : TinderView
    {
        #region public properties

        /// <summary>
        /// Id of the first thread in the latest Load that had data; 0 after EndGame.
        /// </summary>
        public long CurrentThreadId { get; private set; }

        /// <summary>
        /// User id of that first thread's member; 0 after EndGame.
        /// </summary>
        public long CurrentMemberId { get; private set; }

        #endregion

        #region init

        public QuickieTinderView(System.Action<TinderViewData> swipeLeftCallback, System.Action<TinderViewData> swipeRightCallback, System.Action photoClickCallback) : base(swipeLeftCallback, swipeRightCallback, photoClickCallback)
        {
        }

        #endregion

        #region end game

        public override void EndGame()
        {
            CurrentThreadId = 0;
            CurrentMemberId = 0;
            base.EndGame();
        }

        #endregion

        #region load

        /// <summary>
        /// Only the first item's User is checked. A later item with a null User is left out of
        /// the cards.
        /// </summary>
        public void Load(List<MessageGameItem> data)
        {
            // data itself must not be null; the game ends only when the list is empty or its first
            // User is null.
            if (data.Count == 0 || data.First()?.User == null)
            {
                EndGame();
                return;
            }

            var first = data.First();
            CurrentThreadId = first.Id;
            CurrentMemberId = first.User.Id;

            // Distance is always 0 for these cards, and the message text goes through
            // Helpers.Media.Message.
            Load(data.Where(x => x?.User != null).Select(x => new TinderViewData
            {
                UserId = x.User.Id,
                Status = x.User.Status,
                Name = x.User.Name,
                Location = x.User.Location,
                Sex = x.User.Sex,
                Age = x.User.Age,
                Distance = 0,
                Photo = Helpers.Media.Profile(x.User.Photo, x.User.Sex, TinderDataTemplateViewModel.DimensionWidth, TinderDataTemplateViewModel.DimensionHeight, "profile"),
                Message = Helpers.Media.Message(x.Message),
                Photos = x.User.Photos,
                PhotoVerified = x.User.IsPhotoVerified
            }).ToList());
        }

        public void Load(List<ThreadListItem> data)
        {
            if (data.Count == 0 || data.First()?.User == null)
            {
                EndGame();
                return;
            }

            var first = data.First();
            CurrentThreadId = first.Id;
            CurrentMemberId = first.User.Id;

            // No item is filtered out here, so every item in this list needs a non-null User.
            Load(data.Select(x => new TinderViewData
            {
                UserId = x.User.Id,
                Status = x.User.Status,
                Name = x.User.Name,
                Location = x.User.Location,
                Sex = x.User.Sex,
                Age = x.User.Age,
                Distance = 0,
                Photo = Helpers.Media.Profile(x.User.Photo, x.User.Sex, TinderDataTemplateViewModel.DimensionWidth, TinderDataTemplateViewModel.DimensionHeight, "profile"),
                Message = Helpers.Media.Message(x.Message),
                Photos = x.User.Photos,
                PhotoVerified = x.User.IsPhotoVerified
            }).ToList());
        }

        #endregion

        #region layout

        /// <summary>
        /// A new layout is built on each call, wrapping a NoticeLayoutView that is centered
        /// vertically on the content background.
        /// </summary>
        protected override StackLayout OnGameEndedLayout()
        {
            var layout = new StackLayout
            {
                BackgroundColor = StyleKit.ContentBackgroundColor,
                VerticalOptions = LayoutOptions.Fill,
                IsVisible = false
            };
            layout.Children.Add(new NoticeLayoutView(PropertyStorage.IsDarkModeEnabled ? "ico_message_large.png" : "ico_message_large_white.png", "Čia galima greitai atsakyti į naujas patikusių narių žinutes arba jas panaikinti.".T(), "Žinučių nėra.".T())
            {
                BackgroundColor = StyleKit.ContentBackgroundColor,
                VerticalOptions = LayoutOptions.CenterAndExpand
            });
            return layout;
        }

        #endregion
    }
}
