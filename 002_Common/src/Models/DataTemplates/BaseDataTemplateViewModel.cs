/*
 * Builds the shared base for list cell views: a zero-padding StackLayout with a background color
 * and, optionally, a fixed size derived from the screen width split into equal columns. The static
 * helpers and the sizing constructor use the same math, so subclasses and callers that size items
 * separately get matching values. Rounded and RoundedDarker wrap content in 10-radius frames for
 * subclasses to reuse.
 */
using Common.DataModels;
using Common.Helpers;
using Common.Models;
using Common.Models.Locale;
using Common.Models.Views;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using System;
using System.Runtime.CompilerServices;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Common.Models.DataTemplates
{
    public class BaseDataTemplateViewModel : StackLayout
    {
        public const double AlphaValue = 0.5;
        public const double HeaderAlphaValue = 0.9f;

        protected readonly double CalculatedWidth;
        protected readonly double CalculatedHeight;

        /// <summary>
        /// Falls back to a width of 320 when the size is zero, then rounds up; for example 375 wide
        /// with span 2 gives 187.5, rounded to 188. Span must be positive: a zero span divides a
        /// double by zero and gives infinity.
        /// </summary>
        public static double CalculateWidth(Size screenSize, int span)
        {
            var screenWidth = !screenSize.IsZero ? screenSize.Width : 320;

            return Math.Ceiling(screenWidth / span);
        }

        /// <summary>
        /// Height is the column width times ratio, rounded up; 375 wide, span 2, ratio 1.5 gives
        /// 188 × 1.5 = 282.
        /// </summary>
        public static double CalculateHeight(Size screenSize, int span, double ratio = 1)
        {
            var width = CalculateWidth(screenSize, span);

            return Math.Ceiling(width * ratio);
        }

        /// <summary>
        /// Leaves CalculatedWidth and CalculatedHeight at 0 and sets no HeightRequest, so the
        /// layout decides the height.
        /// </summary>
        protected BaseDataTemplateViewModel(
            Color bgColor)
        {
            Padding = 0;
            Margin = 0;

            BackgroundColor = bgColor;
        }

        protected BaseDataTemplateViewModel(
            Color bgColor,
            Size screenSize,
            int span,
            double ratio = 1)
        {
            // Same math as CalculateWidth and CalculateHeight, so these fields equal what the
            // static helpers return for the same arguments.
            var screenWidth = !screenSize.IsZero ? screenSize.Width : 320;

            CalculatedWidth = Math.Ceiling(screenWidth / span);
            CalculatedHeight = Math.Ceiling(CalculatedWidth * ratio);

            Padding = 0;
            Margin = 0;

            BackgroundColor = bgColor;
            HeightRequest = CalculatedHeight;
        }

        /// <summary>
        /// Clips content to the rounded corners with no padding and a 2-unit margin around the
        /// frame.
        /// </summary>
        protected static Frame Rounded(View content)
        {
            return new Frame
            {
                HasShadow = false,
                IsClippedToBounds = true,
                CornerRadius = 10,
                Margin = 2,
                Padding = 0,
                Content = content
            };
        }

        /// <summary>
        /// Puts content on black at half opacity (AlphaValue), padded 10 horizontally and 3
        /// vertically.
        /// </summary>
        protected static Frame RoundedDarker(View content)
        {
            return new Frame
            {
                HasShadow = false,
                CornerRadius = 10,
                Padding = new Thickness(10, 3),
                BackgroundColor = ColorPalette.Black.Background.MultiplyAlpha(AlphaValue),
                Content = content
            };
        }
    }
}
