/*
 * Builds a member's profile action buttons as a grid of icon-and-caption tiles, choosing which
 * tiles appear from the member's flags and counts. The constructor fills three lists, one per row,
 * and _Add places each list's tiles left to right into the row whose index it is given. Each tile
 * comes from _Button, which pairs a font-glyph icon with a caption. When a positive count is
 * passed, _IconBadge overlays a small count badge on the icon. A tile's tap goes through a command
 * built by SingleRunCommand.Create, so a tile with no callback is not tappable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.DataModels;
using Common.Helpers;
using Common.Models.Locale;
using Common.Models.Views;
using Xamarin.Forms;

namespace Common.Models.Views.Profile
{
    public class ActionButtonsView : Grid
    {
        #region Properties

        /// <summary>
        /// Width requested for every icon image; the badge's left margin of 57.5 is set in the same
        /// units.
        /// </summary>
        private const double Size = 75;

        #endregion Properties

        #region Construct

        public ActionButtonsView(MemberItem item, Action newsfeedCallback, Action galleryCallback, Action fortunaCallback,
            Action giftsCallback, Action friendCallback, Action friendsCallback, Action favoriteCallback, Action blockCallback,
            Action shareCallback, Action unblockCallback)
        {
            Reports.Assert(item != null, typeof(ActionButtonsView), nameof(ActionButtonsView), "item == null");
            // After the assert reports a null item, the constructor stops before adding rows,
            // columns or children, leaving an empty grid.
            if (item == null) return;

            HorizontalOptions = LayoutOptions.FillAndExpand;

            RowSpacing = 0;
            ColumnSpacing = 0;

            Padding = 0;
            Margin = 0;

            // Three auto-height rows, one per tile group, and three equal star columns, so a tile
            // always takes a third of the width even when its row holds fewer tiles.
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var top = new List<StackLayout>();
            // The astrology tile is shown only for the default locale.
            if (Translation.IsLocaleDefault)
                top.Add(_Button(Translation.T("Astrologija"), "\uE51C", fortunaCallback));
            // Gallery and newsfeed tiles appear only when their count is positive, and the count
            // is passed on so the icon gets a badge.
            if (item.TotalPhotos > 0)
                top.Add(_Button(Translation.T("Fotogalerijos"), "\uE413", item.TotalPhotos, galleryCallback));
            if (item.TotalNewsfeed > 0)
                top.Add(_Button(Translation.T("Srautas"), "\uE163", item.TotalNewsfeed, newsfeedCallback));

            var middle = new List<StackLayout>();
            // The middle row holds one to three tiles: gifts unless blocked, a friend tile, and
            // the favourite tile that is always present.
            if (!item.IsBlocked)
                middle.Add(_Button(Translation.T("Dovanoti"), "\uEF91", giftsCallback));
            // The friend tile needs the member to be unblocked and to have answered at least once.
            // Its caption is cancel when an invite is pending, otherwise end or start friendship
            // by IsFriend, and all three captions share friendCallback.
            if (!item.IsBlocked && item.HasEverAnswered)
            {
                if (item.IsInvited)
                    middle.Add(_Button(Translation.T("Atšaukti"), "\uEF66", friendCallback));
                else
                {
                    string text = item.IsFriend ? Translation.T("Nutraukti") : Translation.T("Draugauti");
                    middle.Add(_Button(text, "\uE7FE", friendCallback));
                }
            }
            // The caption toggles on IsFollowed while the same favoriteCallback is wired in both
            // states.
            string textFavorite = item.IsFollowed ? Translation.T("Atžymėti") : Translation.T("Pažymėti");
            middle.Add(_Button(textFavorite, "\uE87D", favoriteCallback));

            var bottom = new List<StackLayout>();
            // A blocked member gets share and unblock. Otherwise the row shows friends (when the
            // count is positive and the member has answered), share, and a report tile wired to
            // blockCallback.
            if (item.IsBlocked)
            {
                bottom.Add(_Button(Translation.T("Dalintis"), "\uE80D", shareCallback));
                bottom.Add(_Button(Translation.T("Atblokuoti"), "\uE033", unblockCallback));
            }
            else
            {
                if (item.TotalFriends > 0 && item.HasEverAnswered)
                    bottom.Add(_Button(Translation.T("Draugai"), "\uE7FD", item.TotalFriends, friendsCallback));
                bottom.Add(_Button(Translation.T("Dalintis"), "\uE80D", shareCallback));
                bottom.Add(_Button(Translation.T("Pranešti"), "\uF40F", blockCallback));
            }

            // The second argument is the row index: 0 top, 1 middle, 2 bottom.
            _Add(top, 0);
            _Add(middle, 1);
            _Add(bottom, 2);
        }

        /// <summary>
        /// Overload for tiles without a count; passing a null total makes _Button use the plain
        /// icon.
        /// </summary>
        private StackLayout _Button(string title, string icon, Action callback)
        {
            return _Button(title, icon, null, callback);
        }

        private static StackLayout _Button(string title, string icon, int? total = null, Action callback = null)
        {
            // A badge is used only for a positive total, so a total of 0 or null gives the plain
            // icon.
            var image = total.HasValue && total > 0 ? _IconBadge(icon, total.Value) : _Icon(icon);
            var label = new Label
            {
                Style = StyleKit.ContentLabelStyleH5(),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = title
            };

            var stackLayout = new StackLayout
            {
                Padding = 10,
                Margin = 0,
                Spacing = 5,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { image, label }
            };

            // Without a callback no gesture recogniser is attached, so the tile is display-only.
            if (callback == null) return stackLayout;
            var tapGestureRecognizer = new TapGestureRecognizer { Command = SingleRunCommand.Create(callback) };
            stackLayout.GestureRecognizers.Add(tapGestureRecognizer);
            return stackLayout;
        }

        private static View _Icon(string name)
        {
            // The glyph string is drawn from the MaterialSymbolsRounded font at size 33.75, in the
            // content text colour.
            var icon = new Image
            {
                Source = new FontImageSource { Color = StyleKit.ContentTextColor, FontFamily = "MaterialSymbolsRounded", Glyph = name, Size = 33.75 },
                WidthRequest = Size,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                BackgroundColor = Color.Transparent
            };

            return icon;
        }

        /// <summary>
        /// Stacks a 20 by 20 rounded count frame on top of the icon inside an AbsoluteLayout.
        /// Counts of 10 or more read "9+", so 12 shows "9+" and 7 shows "7".
        /// </summary>
        private static View _IconBadge(string name, int total)
        {
            var layout = new AbsoluteLayout
            {
                Margin = 0,
                Padding = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var frame = new Frame
            {
                CornerRadius = 15,
                HeightRequest = 20,
                WidthRequest = 20,
                Padding = 2,
                Margin = new Thickness(57.5, 0, 0, 0),
                HasShadow = false,
                BackgroundColor = ColorPalette.Grey200.Background,
                Content = new Label { Text = total >= 10 ? "9+" : total.ToString(), TextColor = ColorPalette.Grey200.Text, FontSize = 13, HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand }
            };

            var image = _Icon(name);
            // The position is proportional, with x 0.5 and y 0 measured against the layout, while
            // the size stays absolute; the 57.5 left margin then shifts the badge.
            AbsoluteLayout.SetLayoutBounds(frame, new Rectangle(0.5, 0, frame.Width, frame.Height));
            AbsoluteLayout.SetLayoutFlags(frame, AbsoluteLayoutFlags.PositionProportional);
            // The icon fills the whole layout, because flags All with bounds 0,0,1,1 make every
            // value proportional.
            AbsoluteLayout.SetLayoutFlags(image, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(image, new Rectangle(0, 0, 1, 1));
            // The icon is added before the frame so that the badge is drawn above it.
            layout.Children.Add(image);
            layout.Children.Add(frame);
            return layout;
        }

        private void _Add(IEnumerable<StackLayout> list, int top)
        {
            // Columns are assigned 0, 1, 2 in list order. Each row list in the constructor holds
            // at most three tiles, matching the three defined columns.
            int c = 0;
            foreach (StackLayout l in list) Children.Add(l, c++, top);
        }

        #endregion Button
    }
}
