/*
 * Renders a sticker message as an image, either parsed from a chat item whose text matches the
 * sticker pattern or built directly from a pack and name. Both constructors feed _Content, which
 * on iOS uses a remote AppImage with gesture hooks. On other platforms, or if that setup throws,
 * it falls back to a GifView. Attachment dimensions, when present, replace the 150 unit default
 * size before ratio scaling.
 */
using System.Text.RegularExpressions;

using Xamarin.Forms;

using MR.Gestures;

using Newtonsoft.Json;

using Common.Models.Locale;
using Common.DataModels;
using System;

namespace Common.Models.Views.Thread
{
    internal class ThreadListAttachmentTypeStickerView : BaseThreadListView
    {
        private const double ImageSize = 150;

        public ThreadListAttachmentTypeStickerView(ThreadListItem item, bool isMe, bool quoted, Action longPressedCallback, Action doubleClickCallback, double ratio = 1) : base(isMe, quoted, false, 0)
        {
            Helpers.Reports.Assert(item != null, typeof(ThreadListAttachmentTypeStickerView), nameof(ThreadListAttachmentTypeStickerView), "item == null");
            if (item == null)
                return;

            // Any failed check here leaves Content unset, so the view shows nothing rather than
            // throwing.
            if (string.IsNullOrEmpty(item.Message))
                return;

            var message = item.Message.Trim();

            // The bracket test is a cheap check on the trimmed text before the regex runs.
            if (!message.StartsWith("[") || !message.EndsWith("]"))
                return;

            var regex = new Regex(Settings.RegexSticker);
            if (!regex.IsMatch(message))
                return;

            int width = 0, height = 0;
            // A failed parse is swallowed and leaves width and height at 0, which later means the
            // default ImageSize. A parse that yields null instead stops the view from being built.
            try
            {
                var attachment = JsonConvert.DeserializeObject<ThreadAttachmentTypeSticker>(item.Attachment);
                if (attachment == null)
                    return;
                width = attachment.Width;
                height = attachment.Height;
            }
            catch
            {
                // ignored
            }

            var match = regex.Match(message);
            // The pack and name groups come from the same text that IsMatch accepted above and are
            // parsed as longs.
            var pack = long.Parse(match.Groups["pack"].Value);
            var name = long.Parse(match.Groups["name"].Value);
            _Content(pack, name, longPressedCallback, doubleClickCallback, width, height, ratio);
        }

        public ThreadListAttachmentTypeStickerView(long pack, long name, bool isMe, bool quoted, Action longPressedCallback, Action doubleClickCallback, double ratio = 1) : base(isMe, quoted, false, 12)
        {
            _Content(pack, name, longPressedCallback, doubleClickCallback, 0, 0, ratio);
        }

        /// <summary>
        /// A width or height of 0 means unknown and is replaced by ImageSize. For example, width 0,
        /// height 90 and ratio 0.5 give a 75 by 45 request.
        /// </summary>
        void _Content(long pack, long name, Action longPressedCallback, Action doubleClickCallback, int width = 0, int height = 0, double ratio = 1)
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                // BUG: doesn't work on Android
                try
                {
                    // Gesture hooks are attached only on this iOS path and only for callbacks that
                    // are given; the GifView fallback receives the callbacks as arguments instead.
                    if (longPressedCallback != null)
                        LongPressing += (object sender, MR.Gestures.LongPressEventArgs args) =>
                        {
                            longPressedCallback();
                        };

                    if (doubleClickCallback != null)
                        DoubleTapped += (object sender, TapEventArgs args) =>
                        {
                            doubleClickCallback();
                        };
                    
                    Content = new AppImage
                    {
                        IsOpaque = true,
                        Aspect = Aspect.AspectFit,
                        WidthRequest = (width != 0 ? width : ImageSize) * ratio,
                        HeightRequest = (height != 0 ? height : ImageSize) * ratio,
                        LoadingPlaceholder = Helpers.Media.PlaceholderImg(width * ratio, height * ratio, "crop"),
                        Source = ImageSource.FromUri(new Uri(Helpers.Media.Smile(pack, name)))
                    };
                }
                catch 
                {
                    // Any exception while setting up the iOS image falls back to the same GifView
                    // used on other platforms.
                    _DefaultContent(pack, name, longPressedCallback, doubleClickCallback, width, height, ratio);
                }
            }
            else
            {
                _DefaultContent(pack, name, longPressedCallback, doubleClickCallback, width, height, ratio);
            }
        }

        void _DefaultContent(long pack, long name, Action longPressedCallback, Action doubleClickCallback, int width = 0, int height = 0, double ratio = 1)
        {
            Content = new GifView(
                pack,
                name,
                (width != 0 ? width : ImageSize) * ratio,
                (height != 0 ? height : ImageSize) * ratio,
                BackgroundColor,
                longPressedCallback,
                doubleClickCallback);
        }
    }
}
