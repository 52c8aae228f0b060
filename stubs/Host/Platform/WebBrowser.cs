// Stands in for the Android head's web view (its renderer and the phone's web cookie store): when
// a WebView's source is set or changes, or the user follows a link (`go`), it fetches the address
// with the web view's cookies, raising Navigating before each hop (the address and each redirect;
// a handler that cancels stops the load there) and Navigated with the last address and the result.
// Pages are not rendered: the screen shows the address and the HTML title. Scripts find none of a
// page's objects, so EvaluateJavaScriptAsync answers null. With COMMON_SERVER_URL set, every
// http(s) address is fetched from that server, as the app's own addresses are.
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Common.Helpers;
using Xamarin.Forms;

namespace Host.Platform
{
    public sealed class WebBrowser
    {
        private static readonly ConditionalWeakTable<WebView, WebBrowser> Browsers = new ConditionalWeakTable<WebView, WebBrowser>();

        private static readonly Regex TitleRegex = new Regex(@"<title[^>]*>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        /// <summary>
        /// The phone's web cookie store, shared by every web view, as Android's CookieManager is.
        /// </summary>
        private static readonly HttpClient Http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = new CookieContainer() })
        {
            Timeout = TimeSpan.FromSeconds(30)
        };

        private readonly WebView _web;
        private bool _ignoreSource;
        private int _load;

        /// <summary>
        /// Loads under way in all web views.
        /// </summary>
        public static int Loading { get; private set; }

        /// <summary>
        /// The title of the page the web view shows, or null.
        /// </summary>
        public string Title { get; private set; }

        private WebBrowser(WebView web)
        {
            _web = web;
            var controller = (IWebViewController)web;
            controller.EvaluateJavaScriptRequested += script => Task.FromResult<string>(null);
            controller.ReloadRequested += (sender, args) => _Load(_web.Source);
            web.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == WebView.SourceProperty.PropertyName && !_ignoreSource)
                    _Load(_web.Source);
            };
        }

        /// <summary>
        /// The web view's browser, or null when it has none yet.
        /// </summary>
        public static WebBrowser Of(WebView web) => Browsers.TryGetValue(web, out var browser) ? browser : null;

        /// <summary>
        /// Gives each web view under the element a browser, as a renderer is made for a view on
        /// screen, and loads its source. True if any was new.
        /// </summary>
        public static bool Attach(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return false;
            var attached = false;
            if (element is WebView web && Of(web) == null)
            {
                var browser = new WebBrowser(web);
                Browsers.Add(web, browser);
                browser._Load(web.Source);
                attached = true;
            }
            // A copy: a page loading here may navigate the app at once (a caught link), changing them.
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                attached |= Attach(child);
            return attached;
        }

        /// <summary>
        /// The user follows a link in the page to the address (a relative one is on the page's
        /// address).
        /// </summary>
        public void Go(string url)
        {
            if (_web.Source is UrlWebViewSource current && Uri.TryCreate(current.Url, UriKind.Absolute, out var page) && Uri.TryCreate(page, url, out var address))
                url = address.AbsoluteUri;
            _ = _Navigate(url, ++_load);
        }

        private void _Load(WebViewSource source)
        {
            var load = ++_load;
            switch (source)
            {
                case UrlWebViewSource url when !string.IsNullOrEmpty(url.Url):
                    _ = _Navigate(url.Url, load);
                    break;
                case HtmlWebViewSource html:
                    Title = _Title(html.Html);
                    _web.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, html, html.BaseUrl ?? "about:blank", WebNavigationResult.Success));
                    break;
            }
        }

        private async Task _Navigate(string url, int load)
        {
            Loading++;
            try
            {
                var result = WebNavigationResult.Failure;
                string html = null;
                for (var hop = 0; hop < 10; hop++)
                {
                    var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url);
                    _web.SendNavigating(navigating);
                    if (navigating.Cancel || load != _load)
                        return;
                    if (!Uri.TryCreate(url, UriKind.Absolute, out var address) || address.Scheme != Uri.UriSchemeHttp && address.Scheme != Uri.UriSchemeHttps)
                        break;
                    try
                    {
                        using var answer = await Http.GetAsync(_Server(address));
                        if (load != _load)
                            return;
                        if ((int)answer.StatusCode >= 300 && (int)answer.StatusCode < 400 && answer.Headers.Location != null)
                        {
                            url = new Uri(address, answer.Headers.Location).AbsoluteUri;
                            continue;
                        }
                        if (answer.IsSuccessStatusCode)
                        {
                            html = await answer.Content.ReadAsStringAsync();
                            result = WebNavigationResult.Success;
                        }
                    }
                    catch (HttpRequestException)
                    {
                    }
                    catch (TaskCanceledException)
                    {
                    }
                    break;
                }
                if (load != _load)
                    return;
                Title = _Title(html);
                var source = new UrlWebViewSource { Url = url };
                _ignoreSource = true;
                try
                {
                    ((IElementController)_web).SetValueFromRenderer(WebView.SourceProperty, source);
                }
                finally
                {
                    _ignoreSource = false;
                }
                _web.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, source, url, result));
            }
            finally
            {
                Loading--;
            }
        }

        /// <summary>
        /// The address on COMMON_SERVER_URL's server when the setting is there.
        /// </summary>
        private static Uri _Server(Uri address) => new Uri(("//" + address.Authority + address.PathAndQuery).FixSchema(address.Scheme));

        private static string _Title(string html)
        {
            var match = html == null ? null : TitleRegex.Match(html);
            return match != null && match.Success ? WebUtility.HtmlDecode(match.Groups[1].Value.Trim()) : null;
        }
    }
}
