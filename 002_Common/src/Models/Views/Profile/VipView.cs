/*
 * Draws a rounded badge naming a member's rank. Its text and colours come from three flags through
 * the static helpers, which other code can also call directly. Every helper checks admin first,
 * then diamond, then gold, and falls back to silver when no flag is set. All constructors end in
 * _Constructor, which applies the frame styling.
 */
using Common.DataModels;
using Common.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Button = Xamarin.Forms.Button;
using Color = Xamarin.Forms.Color;

namespace Common.Models.Views.Profile
{
    public class VipView : Frame
    {
        /// <summary>
        /// Factor applied to the alpha of the badge background, 0.9.
        /// </summary>
        const double BackgroundOpacity = 0.9f;

        /// <summary>
        /// A null item is reported and leaves an empty frame with none of the badge styling.
        /// </summary>
        public VipView(MemberListItem item)
        {
            Reports.Assert(item != null, typeof(VipView), nameof(VipView), "item == null");

            if (item == null)
            {
                return;
            }

            _Constructor(item.IsVipDiamond, item.IsVipGold, item.IsAdmin);
        }

        public VipView(MemberItem item)
        {
            Reports.Assert(item != null, typeof(VipView), nameof(VipView), "item == null");

            if (item == null)
            {
                return;
            }

            _Constructor(item.IsVipDiamond, item.IsVipGold, item.IsAdmin);
        }

        /// <summary>
        /// bold defaults to true; MyPhotosView passes false for a lighter badge.
        /// </summary>
        public VipView(bool isVipDiamond, bool isVipGold, bool isAdmin, bool bold = true)
        {
            _Constructor(isVipDiamond, isVipGold, isAdmin, bold);
        }

        /// <summary>
        /// Example: isAdmin true together with isVipDiamond true returns "ADMIN" because admin is
        /// checked first; all three false returns "VIP Silver".
        /// </summary>
        public static string ElementText(bool isVipDiamond, bool isVipGold, bool isAdmin)
        {
            if (isAdmin)
            {
                return "ADMIN";
            }

            if (isVipDiamond)
            {
                return "VIP Diamond";
            }

            if (isVipGold)
            {
                return "VIP Gold";
            }

            return "VIP Silver";
        }

        /// <summary>
        /// A null alpha returns the StyleKit colour unchanged; any non-null alpha returns that
        /// colour with its alpha multiplied by BackgroundOpacity.
        /// </summary>
        public static Color ElementBackgroundColor(bool isVipDiamond, bool isVipGold, bool isAdmin, double? alpha = null)
        {
            if (isAdmin)
            {
                return alpha == null ? StyleKit.AdminBackgroundColor : StyleKit.AdminBackgroundColor.MultiplyAlpha(BackgroundOpacity);
            }

            if (isVipDiamond)
            {
                return alpha == null ? StyleKit.VipDiamondBackgroundColor : StyleKit.VipDiamondBackgroundColor.MultiplyAlpha(BackgroundOpacity);
            }

            if (isVipGold)
            {
                return alpha == null ? StyleKit.VipGoldBackgroundColor : StyleKit.VipGoldBackgroundColor.MultiplyAlpha(BackgroundOpacity);
            }

            return alpha == null ? StyleKit.VipSilverBackgroundColor : StyleKit.VipSilverBackgroundColor.MultiplyAlpha(BackgroundOpacity);
        }

        public static Color ElementTextColor(bool isVipDiamond, bool isVipGold, bool isAdmin)
        {
            if (isAdmin)
            {
                return StyleKit.AdminTextColor;
            }

            if (isVipDiamond)
            {
                return StyleKit.VipDiamondTextColor;
            }

            if (isVipGold)
            {
                return StyleKit.VipGoldTextColor;
            }

            return StyleKit.VipSilverTextColor;
        }

        /// <summary>
        /// Shared body of the three constructors; the two item constructors omit bold, so their
        /// text is bold.
        /// </summary>
        void _Constructor(bool isVipDiamond, bool isVipGold, bool isAdmin, bool bold = true)
        {
            HasShadow = false;
            CornerRadius = 10;
            VerticalOptions = LayoutOptions.Start;
            Padding = new Thickness(10, 3);
            // Passing BackgroundOpacity as alpha selects the 0.9-alpha variant of the rank colour.
            BackgroundColor = ElementBackgroundColor(isVipDiamond, isVipGold, isAdmin, BackgroundOpacity);
            Content = new Label
            {
                TextColor = ElementTextColor(isVipDiamond, isVipGold, isAdmin),
                Text = ElementText(isVipDiamond, isVipGold, isAdmin), FontAttributes = bold ? FontAttributes.Bold : FontAttributes.None
            };
        }
    }
}
