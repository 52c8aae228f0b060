/*
 * Places three game buttons side by side in one grid row, built from either a full member item or
 * a list item. Both constructors assert the item and then pass its id and sex, plus a voted flag,
 * to _Content. The full item supplies its own IsQuestionGameVoted, while the list-item caller
 * supplies voted. _Content builds the buttons and puts them in columns 0 to 2 of row 0. The voted
 * flag reaches only the third button, negated.
 */
using System;
using Common.DataModels;
using Common.Helpers;
using Common.Models.Locale;
using Common.Models.Views;
using Common.Models.Views.Profile;
using Xamarin.Forms;

namespace Common.Models.Views.Profile
{
    /// <summary>
    /// ButtonGameView: BeMine WouldLike WantToMeet
    /// </summary>
    public class ButtonGameView : Grid
    {
        #region Construct

        /// <summary>
        /// Profilio mygtukai
        /// </summary>
        public ButtonGameView(MemberItem item, Action<bool> beMineCallback, Action<bool> wouldLikeCallback, Action wantToMeetCallback)
        {
            Reports.Assert(item != null, typeof(ButtonGameView), nameof(ButtonGameView), "item == null");
            // On a null item nothing is built, so the grid stays empty.
            if (item == null) return;

            _Content(item.Id, item.Sex, item.IsQuestionGameVoted, beMineCallback, wouldLikeCallback, wantToMeetCallback);
        }

        public ButtonGameView(MemberListItem item, bool voted, Action<bool> beMineCallback, Action<bool> wouldLikeCallback, Action wantToMeetCallback)
        {
            Reports.Assert(item != null, typeof(ButtonGameView), nameof(ButtonGameView), "item == null");
            if (item == null) return;

            // List items carry no vote state here, so the caller's voted value is used.
            _Content(item.Id, item.Sex, voted, beMineCallback, wouldLikeCallback, wantToMeetCallback);
        }

        private void _Content(long id, int sex, bool voted, Action<bool> beMineCallback, Action<bool> wouldLikeCallback, Action wantToMeetCallback)
        {
            // Each callback is wrapped in a lambda using ?., so any of the three callbacks may be
            // null without failing on tap.
            var beMine = new BeMineGameImageButtonView(id, sex, (active) => { beMineCallback?.Invoke(active); }, ImageButtonViewContentOrientation.Vertical);
            var wouldLike = new WouldLikeGameButtonView(id, (active) => { wouldLikeCallback?.Invoke(active); }, ImageButtonViewContentOrientation.Vertical);
            var wantMeet = new ImageButtonView(Translation.T("Noriu susitikti"), "ico_profile_meet_white.png", !voted, () => { wantToMeetCallback?.Invoke(); }, ImageButtonViewContentOrientation.Vertical);

            VerticalOptions = LayoutOptions.StartAndExpand;
            HorizontalOptions = LayoutOptions.FillAndExpand;

            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            // Fixed order: the first game in column 0, the second in column 1, the meeting button
            // in column 2.
            Children.Add(beMine, 0, 0);
            Children.Add(wouldLike, 1, 0);
            Children.Add(wantMeet, 2, 0);
        }

        #endregion Construct
    }
}
