/*
 * Renders one chat message's text as a bubble body. The constructors validate input and call
 * _Insert, which sets platform padding and routes sticker markup to a GIF view and any other text
 * to the text _Content. The text _Content builds a label with tappable italic link spans when
 * links are found, falls back to plain text on any error, enlarges emoji-only unquoted text, and
 * subscribes the long-press and double-tap callbacks. Update later rewrites an existing label's
 * text using the same emoji test, _Increase.
 */
using System;
using Common.DataModels;
using Common.Helpers;
using Common.Models.Locale;
using Common.Models.Views;
using Common.Models.Views.Thread;
using MR.Gestures;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.Text.RegularExpressions;

namespace Common.Models.Views.Thread
{
    internal class ThreadListTextBoxView : BaseThreadListView
    {
        #region Properties

        /// <summary>
        /// Width and height of a sticker GIF.
        /// </summary>
        private const int ImageSize = 150;

        // Attributes
        private static readonly Regex RegexEmoji = new Regex(@"\uD83C[\uDF00-\uDFFF]|\uD83C[\uDD00-\uDDFF]|\uD83C[\uDC00-\uDCFF]|\uD83C[\uDE00-\uDEFF]|\uD83D[\uDC00-\uDEFF]|\uD83E[\uDC00-\uDEFF]|[\u2000-\u37FF]");

        #endregion Properties

        #region Construct

        public ThreadListTextBoxView(ThreadListItem item, bool isMe, bool quoted, Action longPressedCallback = null, Action doubleClickCallback = null, bool system = false, int padding = 12) : base(isMe, quoted, system)
        {
            
            Reports.Assert(item != null, typeof(ThreadListTextBoxView), nameof(ThreadListTextBoxView), "item == null");
            if (item == null) return;
            
            // An empty message renders nothing, leaving the base view with no content.
            if (string.IsNullOrEmpty(item.Message)) return;
            FontAttributes fontAttributes = FontAttributes.None; 
            if (item.Status == MessageStatus.Deleted)
            {
                fontAttributes = FontAttributes.Bold;
                // The shared item object is overwritten with the translated placeholder, so the
                // item's Message holds the placeholder from now on.
                item.Message = Translation.T("Žinutė ištrinta");
            }
            _Insert(item.Message, isMe, quoted, longPressedCallback, doubleClickCallback, padding, fontAttributes);
        }

        /// <summary>
        /// Variant for raw text: it has no deleted-message handling and always uses the normal
        /// font.
        /// </summary>
        public ThreadListTextBoxView(string text, bool isMe, bool quoted, Action longPressedCallback = null, Action doubleClickCallback = null, bool system = false, int padding = 12) : base(isMe, quoted, system)
        {
            
            if (string.IsNullOrEmpty(text)) return;
            _Insert(text, isMe, quoted, longPressedCallback, doubleClickCallback, padding);
        }

        private void _Insert(string text, bool isMe, bool quoted, Action longPressedCallback, Action doubleClickCallback, int padding, FontAttributes fontAttributes = FontAttributes.None)
        {
            Padding = new Thickness(12, 8, 12, 10);

            if (Device.RuntimePlatform == Device.iOS)
            {
                Padding = new Thickness(10, 6, 10, 8);
                if (Regex.IsMatch(text, @"\\u[A-Z0-9]{4}$"))
                {
                    Padding = new Thickness(10, 6, 8, 8);
                }
            }

            if (string.IsNullOrEmpty(text)) return;

            // Trimming lets sticker markup surrounded by spaces still pass the bracket test.
            text = text.Trim();

            // The cheap bracket check runs before the sticker regex. long.Parse relies on the pack
            // and name groups capturing only digits.
            if (text.StartsWith("[", StringComparison.Ordinal) && text.EndsWith("]", StringComparison.Ordinal))
            {
                var regex = new Regex(Settings.RegexSticker);
                if (regex.IsMatch(text))
                {
                    var match = regex.Match(text);
                    var pack = long.Parse(match.Groups["pack"].Value);
                    var name = long.Parse(match.Groups["name"].Value);
                    _Content(pack, name);
                    return;
                }
            }

            _Content(text, isMe, quoted, longPressedCallback, doubleClickCallback, fontAttributes);
        }

        private void _Content(string text, bool isMe, bool quoted, Action longPressedCallback, Action doubleClickCallback, FontAttributes fontAttributes = FontAttributes.None)
        {
            

            // The label comes from the base class with this side's text colour; the steps below
            // fill it and then set it as Content.
            var content = TextLabel(text, CellTextColor(isMe), quoted);
            
            // Any exception while extracting links or building spans falls back to plain text
            // through Media.Message.
            try
            {
                if (StringHelpers.AnyUrls(text))
                {
                    var formattedText = new FormattedString();
                    
                    // Each pair is a piece type and its text. Text pieces get a trailing space,
                    // new-line pieces are added unchanged, and URL pieces become italic tappable
                    // spans followed by a space.
                    foreach (var pair in StringHelpers.ExtractUrls(text))
                    {
                        var url = pair.Item2;
                        switch (pair.Item1)
                        {
                            case StringHelpers.ExtractUrlType.Text:
                                formattedText.Spans.Add(new Span { Text = url + " " });
                                break;

                            case StringHelpers.ExtractUrlType.NewLine:
                                formattedText.Spans.Add(new Span { Text = url });
                                break;
                            case StringHelpers.ExtractUrlType.Url:

                                TapGestureRecognizer gestureRecognizer = new TapGestureRecognizer
                                {
                                    Command = SingleRunCommand.Create(async () =>
                                    {
                                        try
                                        {
                                            var clickedUrl = url;
                                            
                                            if (!clickedUrl.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !clickedUrl.StartsWith("https://", StringComparison.InvariantCultureIgnoreCase))
                                            {
                                                clickedUrl = "https://" + clickedUrl;
                                                // Text that does not parse as an absolute URI does
                                                // nothing when tapped.
                                                if (Uri.TryCreate(clickedUrl, UriKind.Absolute, out var uri))
                                                {
                                                    try
                                                    {
                                                        // Opens the link through Xamarin.Essentials in the
                                                        // system-preferred browser mode; any failure is
                                                        // swallowed so a tap never surfaces an error.
                                                        await Browser.OpenAsync(uri, BrowserLaunchMode.SystemPreferred);
                                                    }
                                                    catch (Exception)
                                                    {
                                                        // An unexpected error occured. No browser may be installed on the device.
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                if (Uri.TryCreate(clickedUrl, UriKind.Absolute, out var uri))
                                                {
                                                    try
                                                    {
                                                        await Browser.OpenAsync(uri, BrowserLaunchMode.SystemPreferred);
                                                    }
                                                    catch (Exception)
                                                    {
                                                        // An unexpected error occured. No browser may be installed on the device.
                                                    }
                                                }
                                            }

                                        }
                                        catch (Exception)
                                        {
                                            // ignored
                                        }
                                    }, 1000)
                                };

                                var span = new Span { Text = url + " ", FontAttributes = FontAttributes.Italic };
                                span.GestureRecognizers.Add(gestureRecognizer);
                                formattedText.Spans.Add(span);
                                break;
                        }
                    }

                    // The link path sets FormattedText and does not pass the text through
                    // Media.Message, unlike the plain path.
                    content.FormattedText = formattedText;
                }
                else
                {
                    content.Text = Media.Message(text);    
                }
                
            }
            catch
            {
                content.Text = Media.Message(text);
            }

            // Applied after both text paths. Link spans keep their own italic attribute.
            content.FontAttributes = fontAttributes;
    
            // Emoji-only text that is not quoted is shown at triple the label's font size, with
            // the bubble background, padding and margins removed.
            if (_Increase(text) && !quoted)
            {
                
                content.FontSize *= 3;
                BackgroundColor = Color.Transparent;
                Padding = 0;
                Margin = 0;
                content.Margin = 0;
                content.Padding = 0;
                content.LineHeight = 1;
            }
            
            content.AutomationId = "ThreadListItemTextContent";
            Content = content;

            // Handlers are subscribed only when callbacks are given; no handler is attached for
            // sticker content.
            if (longPressedCallback != null)
            {
                LongPressing += (sender, args) => longPressedCallback();    
            }

            if (doubleClickCallback != null)
            {
                DoubleTapped += (sender, args) => doubleClickCallback();
            }
        }

        private void _Content(long pack, long name)
        {
            // The sticker is shown as a square GIF that reuses the bubble's current background
            // colour.
            Content = new GifView(pack, name, ImageSize, ImageSize, BackgroundColor);
        }

        public override void Update(string text, FontAttributes fontAttributes = FontAttributes.None)
        {
            // Does nothing unless the content is a Label, so sticker GIF bubbles are never
            // updated.
            if (Content is not Label box) return;
            
            var increase = _Increase(text);
            
            box.FontAttributes = fontAttributes;
            // The text always goes through Media.Message, so an updated message shows plain text
            // even if it first had link spans.
            box.Text = Media.Message(text);
            // Fixed sizes are used here instead of tripling the style size: 48 for emoji-only
            // text, 16 otherwise; quoting is not consulted.
            box.FontSize = increase ? 48 : 16;
            
            if (increase)
            {
                BackgroundColor = Color.Transparent;
                Padding = 0;
                Margin = 0;
                box.LineHeight = 1;
                box.Padding = 0;
                box.Margin = 0;
            }
        }

        private static bool _Increase(string text)
        {
            try
            {
                text = text.Replace(@"\uFE0F", string.Empty);
                return !string.IsNullOrEmpty(text) && RegexEmoji.Replace(Regex.Unescape(text), string.Empty) == string.Empty;
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion
    }
}
