/*
 * Renders an ad-type thread message from bracket markup in item.Message. A regex finds each
 * [tag=attr]input[/endtag] segment, and its tag becomes a text label, a button, an image or a
 * tappable image. Buttons and image links go through _Open: Android Play Store links are handed to
 * the store app, relative paths get Settings.Host, ad-host links are authorized, and then the link
 * opens in the external browser or is routed inside the app. Images set their height from the
 * loaded picture's aspect ratio.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Common.DataModels;
using Common.Extensions;
using Common.Helpers;
using Common.Models.Route;
using Common.Pages;
using FFImageLoading.Forms;
using MR.Gestures;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;
using Button = Xamarin.Forms.Button;

namespace Common.Models.Views.Thread
{
    internal class ThreadListAttachmentTypeAdView : BaseThreadListView
    {
        private const string KeyStartTag = "starttag";
        private const string KeyEndTag = "endtag";
        private const string KeyInput = "input";
        private const string KeyAttribute = "attr";

        private const string TypeText = "text";
        private const string TypeBtn = "btn";
        private const string TypeBrowser = "browser";
        private const string TypeImg = "img";
        private const string TypeImgLink = "imglink";


        /// <summary>
        /// The base constructor receives isMe and quoted, and false and 12 are passed through
        /// unchanged. A null item is reported and leaves Content unset.
        /// </summary>
        public ThreadListAttachmentTypeAdView(ThreadListItem item, bool isMe, bool quoted, Action longPressedCallback = null, Action doubleClickCallback = null) : base(isMe, quoted, false, 12)
        {
            Reports.Assert(item != null, typeof(ThreadListAttachmentTypeAdView), nameof(ThreadListAttachmentTypeAdView), "item == null");
            if (item == null)
            {
                return;
            }
            Content = _Content(item.Message, CellTextColor(isMe), longPressedCallback, doubleClickCallback);
        }

        private Xamarin.Forms.StackLayout _Content(string input, Color colorText, Action longPressedCallback = null, Action doubleClickCallback = null)
        {
            // The lazy groups match the nearest brackets, and text outside a bracketed segment is
            // ignored. The end tag name is captured but never compared with the start tag. For
            // example, "[text]Hi[/text][btn=/offer]Go[/btn]" yields a label "Hi" and a button "Go"
            // whose attribute is "/offer".
            var regex = new Regex(Regex.Escape("[") + "(?<starttag>.*?)(=(?<attr>.*?))?" +
                              Regex.Escape("]") + "(?<input>.*?)" + Regex.Escape("[") + "/(?<endtag>.*?)" + Regex.Escape("]"));
            var groups = regex.Matches(input);

            var content = new MR.Gestures.StackLayout();

            foreach (Match m1 in groups)
            {
                if (m1.Groups[KeyInput] == null)
                {
                    continue;
                }
                var type = m1.Groups[KeyStartTag].Value;

                // Tags that match no case, or fail their when-condition, add nothing.
                switch (type)
                {
                    case TypeText:
                        content.Children.Add(TextLabel(Media.Message(m1.Groups[KeyInput].Value), colorText, false));
                        break;
                    case TypeBtn when m1.Groups[KeyAttribute] != null:
                    case TypeBrowser when m1.Groups[KeyAttribute] != null:
                        var title = m1.Groups[KeyInput].Value;
                        // In dark mode the button uses white palette colors. Otherwise the primary
                        // button style is used. Only a "browser" tag opens the link externally.
                        content.Children.Add(!PropertyStorage.IsDarkModeEnabled
                            ? AppButton.Primary(title, async (sender, args) => await _Open(m1.Groups[KeyAttribute].Value, m1.Groups[KeyInput].Value, type == TypeBrowser))
                            : AppButton.Button(title, async (sender, args) =>
                                await _Open(m1.Groups[KeyAttribute].Value,
                                    m1.Groups[KeyInput].Value, type == TypeBrowser), ColorPalette.White.Background,
                                ColorPalette.White.Text));

                        break;
                    // An image is added only when FixSchema returns a non-empty URL.
                    case TypeImg when !string.IsNullOrEmpty(StringHelpers.FixSchema(m1.Groups[KeyInput].Value, "http")):
                        content.Children.Add(_Photo(new AppImage
                        {
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            IsOpaque = true,
                            Source = ImageSource.FromUri(new Uri(
                                StringHelpers.FixSchema(m1.Groups[KeyInput].Value, "http")))
                        }));
                        break;
                    case TypeImgLink when m1.Groups[KeyAttribute] != null:
                        {
                            var url = StringHelpers.FixSchema(m1.Groups[KeyInput].Value, "http");
                            if (!string.IsNullOrEmpty(url))
                            {
                                var photo = _Photo(new AppImage { HorizontalOptions = LayoutOptions.FillAndExpand, Aspect = Aspect.AspectFill, IsOpaque = true, Source = ImageSource.FromUri(new Uri(url)) });
                                var link = m1.Groups[KeyAttribute].Value;
                                if (!string.IsNullOrEmpty(link))
                                {
                                    // Here the external choice comes from the link text containing
                                    // "openexternal", not from the tag. The image's input is the
                                    // image URL, and its attribute is the link target.
                                    var external = link.Contains("openexternal");
                                    var command = SingleRunCommand.Create(async () => await _Open(link, null, external));
                                    var tapGestureRecognizer = new TapGestureRecognizer { Command = command };
                                    photo.GestureRecognizers.Add(tapGestureRecognizer);
                                }
                                content.Children.Add(photo);
                            }
                        }
                        break;
                }
            }

            // These gestures are attached to the MR.Gestures container, so they cover the whole ad
            // content.
            if (longPressedCallback != null || doubleClickCallback != null)
            {
                if (longPressedCallback != null)
                {
                    content.LongPressing += (sender, args) =>
                    {
                        longPressedCallback();
                    };
                }

                if (doubleClickCallback != null)
                {
                    content.DoubleTapped += (sender, args) =>
                    {
                        doubleClickCallback();
                    };
                }
            }

            return content;
        }

        private async Task _Open(string url, string title = null, bool external = false)
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                // On Android, Play Store detail URLs over http or https go to _HandleGooglePlay,
                // and every later step is skipped.
                if (url.StartsWith("http://play.google.com/store/apps/details", StringComparison.Ordinal) ||
                    url.StartsWith("https://play.google.com/store/apps/details", StringComparison.Ordinal))
                {
                    await _HandleGooglePlay(url);
                    return;
                }
            }

            // A relative path such as "/offer" becomes Settings.Host + "/offer".
            var link = url.StartsWith("/", StringComparison.Ordinal) ? Settings.Host + url : url;
            // Only ad-host links are authorized here.
            if (Router.IsAdHost(link))
            {
                link = Router.Authorized(Auth.Ident, link, true);
            }

            if (external)
            {
                await _ExternalNavigation(link);
            }
            else
            {
                await _RouteNavigation(link, title);
            }
        }

        private async Task _RouteNavigation(string url, string title)
        {
            // The route is tried in order: an in-app page if one exists, then the external browser
            // if the intent asks for it, and otherwise an authorized WebPage titled with the
            // segment's text.
            var intent = new RouterNavigation(url);
            if (intent.Exists())
            {
                await Navigation.OpenPage(intent.Page());
            }
            else if (intent.External())
            {
                await _ExternalNavigation(url);
            }
            else
            {
                // Image links pass a null title.
                await Navigation.PushAsync(new WebPage(Router.Authorized(Auth.Ident, url, true), title));
            }
        }

        private static async Task _ExternalNavigation(string url)
        {
            // The authorized link is opened, except for URLs containing "openbrowser", which are
            // opened as given. Exceptions from Browser.OpenAsync are caught, so a failed launch
            // has no visible effect.
            var link = Router.Authorized(Auth.Ident, url, true);
            if (url.Contains("openbrowser"))
            {
                var uri = new Uri(url);
                try
                {
                    await Browser.OpenAsync(uri, BrowserLaunchMode.External);
                }
                catch (Exception e)
                {
                }
            }
            else
            {
                try
                {
                    await Browser.OpenAsync(link, BrowserLaunchMode.External);
                }
                catch (Exception e)
                {
                }
            }
        }

        private static async Task _HandleGooglePlay(string url)
        {
            var queries = RouterNavigation.Query(new Uri(url));
            if (queries == null) return;
            if (!queries.ContainsKey("id")) return;
            try
            {
                await Browser.OpenAsync(new Uri("market://details?id=" + queries["id"]), BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception e)
            {
            }
        }

        private static AppImage _Photo(AppImage photo)
        {
            // The height is set after the picture loads, so height = displayed width × original
            // height / original width. For example, a width of 300 with an 800×600 original gives
            // 225. A zero width (not yet laid out) or missing image info leaves the height
            // unchanged.
            photo.Success += (sender, args) => ExtendedMainThread.BeginInvokeOnMainThread(() =>
            {
                if (0.0.Equals(photo.Width)) return;
                if (args?.ImageInformation == null) return;
                var w = args.ImageInformation.OriginalWidth;
                var h = args.ImageInformation.OriginalHeight;
                photo.HeightRequest = photo.Width * h / w;
            });

            return photo;
        }
    }
}
