/*
 * Displays an image URL as the centred, cover-scaled background of a small HTML page loaded into
 * the web view. It also forwards the base view's long-press and double-tap events to optional
 * actions.
 */
using System;
using Common.Helpers;
using MR.Gestures;
using Xamarin.Forms;

namespace Common.Models.Views
{
    internal class GifView : CustomWebView
    {
        /// <summary>
        /// {0} is replaced by the URL inside url(). The viewport meta keeps the page at initial
        /// scale and lets it reach the screen edges.
        /// </summary>
        private const string HtmlFormat = @"<html><head><meta name=""viewport"" content=""initial-scale=1, viewport-fit=cover""></head><body style=""background:url({0}) no-repeat center center fixed;-webkit-background-size:cover;-moz-background-size:cover;-o-background-size:cover;background-size:cover;""></body></html>";
        
        /// <summary>
        /// Leaves Source unset until SetUrl is called.
        /// </summary>
        public GifView()
        {
        }

        public GifView(string url, double width, double height, Color bgColor, Action longPressedCallback, Action doubleClickCallback)
        {
            WidthRequest = width;
            HeightRequest = height;
            BackgroundColor = bgColor;

            if (longPressedCallback != null)
            {
                LongPressing += (_, args) => { longPressedCallback.Invoke(); };
            }

            if (doubleClickCallback != null)
            {
                DoubleTapped += (_, args) => { doubleClickCallback.Invoke(); };
            }
            
            SetUrl(url);
        }
        
        /// <summary>
        /// Resolves the pack and name through Media.Smile and reuses the URL constructor.
        /// </summary>
        public GifView(long pack, long name, double width, double height, Color bgColor, Action longPressedCallback = null, Action doubleClickCallback = null) : this(Media.Smile(pack, name), width, height, bgColor, longPressedCallback, doubleClickCallback)
        {
        }

        public void SetUrl(string url)
        {
            Source = new HtmlWebViewSource { Html = string.Format(HtmlFormat, url) };
        }
    }
}
