// Stands in for the Android phone: its main loop and platform, the app's lifecycle (start, sleep,
// resume), the screen, and the user's touches and typing as commands read line by line:
// show, tap N, type N TEXT, back, answer ..., go N URL, scroll, swipe N left|right, link URL, push URL,
// network ACCESS, sleep, resume, wait MS, quit.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Host.Platform;
using Xamarin.Forms;

namespace Host
{
    public sealed class Phone
    {
        public const string DataFolderVariable = "HOST_DATA_DIR";

        private readonly Dialogs _dialogs;
        private readonly Screen _screen = new Screen();
        private List<Page> _shown = new List<Page>();
        private readonly HashSet<NavigationPage> _popHooked = new HashSet<NavigationPage>();

        public MainLoop Loop { get; }

        public string DataFolder { get; }

        /// <summary>
        /// Makes the calling thread the phone's main thread and sets up Xamarin.Forms' platform.
        /// The app's files live in the data folder (HOST_DATA_DIR, else "common-host" under the
        /// local application data folder or the temp folder, as the Essentials stand-in takes
        /// it): it is the app's home, as an Android app's files folder is.
        /// </summary>
        public Phone()
        {
            DataFolder = Environment.GetEnvironmentVariable(DataFolderVariable);
            if (string.IsNullOrEmpty(DataFolder))
            {
                var local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                DataFolder = Path.Combine(string.IsNullOrEmpty(local) ? Path.GetTempPath() : local, "common-host");
            }
            Directory.CreateDirectory(DataFolder);
            // The Essentials stand-in keeps Preferences and SecureStorage in the same folder.
            Environment.SetEnvironmentVariable(DataFolderVariable, DataFolder);
            Environment.SetEnvironmentVariable("HOME", DataFolder);
            // Environment.SpecialFolder.MyDocuments, the app's files folder.
            Directory.CreateDirectory(Path.Combine(DataFolder, "Documents"));

            Loop = new MainLoop();
            // Essentials' MainThread takes the loop it first sees on the main thread.
            _ = Xamarin.Essentials.MainThread.IsMainThread;
            FormsPlatform.Init(Loop, DataFolder);
            _dialogs = new Dialogs();
            // Toasts and snackbars are the phone's: it shows them as a line.
            MessagingCenter.Subscribe<VisualElement, string>(this, Xamarin.CommunityToolkit.Extensions.ViewExtensions.ToastMessage, (_, text) => Console.WriteLine("TOAST " + text));
            MessagingCenter.Subscribe<VisualElement, string>(this, Xamarin.CommunityToolkit.Extensions.ViewExtensions.SnackBarMessage, (_, text) => Console.WriteLine("SNACKBAR " + text));
        }

        public Screen Screen => _screen;

        public Dialogs Dialogs => _dialogs;

        /// <summary>
        /// Starts the app as MainActivity does (the app, then its OnStart) and runs the commands
        /// from input until quit or the end of input. Returns the exit code.
        /// </summary>
        public int Run(Func<Application> loadApplication, TextReader input, TextWriter output)
        {
            Start(loadApplication);
            Settle();
            _screen.Print(output, _dialogs);

            var lines = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                string line;
                while ((line = input.ReadLine()) != null)
                    lines.Add(line);
                lines.Add("quit");
            }) { IsBackground = true };
            reader.Start();

            while (true)
            {
                // Between commands the phone keeps running its main loop.
                string line;
                while (!lines.TryTake(out line))
                    Loop.RunOnce(20);
                line = line.Trim();
                if (line.Length == 0)
                    continue;
                output.WriteLine("> " + line);
                if (line == "quit")
                    return 0;
                try
                {
                    Execute(line, output);
                }
                catch (Exception e)
                {
                    output.WriteLine("host: " + e.Message);
                }
                Settle();
                _screen.Print(output, _dialogs);
            }
        }

        public void Start(Func<Application> loadApplication)
        {
            Application.Current = loadApplication();
            Application.Current.SendStart();
        }

        /// <summary>
        /// Runs the main loop until the app is idle, letting pages that came on screen appear and
        /// their web views load.
        /// </summary>
        public void Settle(int idleMs = 400)
        {
            _RunUntilIdle(idleMs);
            for (var i = 0; i < 5 && (_UpdateShown() | Screen.Chain().Aggregate(false, (attached, page) => WebBrowser.Attach(page) | attached)); i++)
                _RunUntilIdle(idleMs);
        }

        private void _RunUntilIdle(int idleMs)
        {
            Loop.RunUntilIdle(idleMs);
            for (var i = 0; i < 500 && WebBrowser.Loading > 0; i++)
                Loop.RunUntilIdle(20);
        }

        /// <summary>
        /// Pages that left the screen disappear, pages that came on it appear and get the screen's
        /// size, as the platform's renderers do. True if anything changed.
        /// </summary>
        private bool _UpdateShown()
        {
            var chain = Screen.Chain();
            // As Android's renderer does, a page popped from a NavigationPage disappears while it
            // is still on the stack.
            foreach (var navigation in chain.OfType<NavigationPage>().Where(_popHooked.Add))
                ((INavigationPageController)navigation).PopRequested += (_, e) => e.Page.SendDisappearing();
            if (chain.SequenceEqual(_shown))
                return false;
            foreach (var page in _shown.AsEnumerable().Reverse().Where(p => !chain.Contains(p)))
                page.SendDisappearing();
            foreach (var page in chain.Where(p => !_shown.Contains(p)))
            {
                page.IsPlatformEnabled = true;
                page.SendAppearing();
                page.Layout(new Rectangle(Point.Zero, FormsPlatform.ScreenSize));
            }
            _shown = chain;
            return true;
        }

        public void Execute(string line, TextWriter output)
        {
            var parts = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            var command = parts[0];
            var rest = line.Length > command.Length ? line.Substring(command.Length + 1) : "";
            switch (command)
            {
                case "show":
                    break;
                case "tap":
                    Tap(_Target(parts));
                    break;
                case "hold":
                    _Gesture(_Target(parts)).RaiseLongPressing();
                    break;
                case "double":
                    _Gesture(_Target(parts)).RaiseDoubleTapped();
                    break;
                case "type":
                    Type(_Target(parts), parts.Length > 2 ? parts[2] : "");
                    break;
                case "back":
                    Back(output);
                    break;
                case "answer":
                    if (!_dialogs.Answer(rest))
                        output.WriteLine("host: no such answer");
                    break;
                case "go":
                    Go(_Target(parts) as WebView ?? throw new ArgumentException("not a web view"), parts.Length > 2 ? parts[2] : "");
                    break;
                case "sleep":
                    Application.Current.SendSleep();
                    break;
                case "resume":
                    Application.Current.SendResume();
                    break;
                case "wait":
                    Loop.RunFor(int.Parse(rest));
                    break;
                case "scroll":
                    Scroll();
                    break;
                case "swipe":
                    Swipe(_Target(parts), parts.Length > 2 ? parts[2] : "");
                    break;
                case "link":
                    // A push notification's tap or a deep link, as the Android head hands it on.
                    Common.Models.Messaging.SendNavigateTo(rest);
                    break;
                case "push":
                    output.WriteLine(Services.Notification.Post(rest));
                    break;
                case "network":
                    // The phone's network changes; Essentials' Connectivity raises its event.
                    Environment.SetEnvironmentVariable(Xamarin.Essentials.Connectivity.NetworkAccessVariable, rest);
                    Loop.RunFor(1500);
                    break;
                default:
                    output.WriteLine("host: commands: show, tap N, hold N, double N, type N TEXT, back, answer ..., go N URL, scroll, swipe N left|right, link URL, push URL, network None|Internet, sleep, resume, wait MS, quit");
                    break;
            }
        }

        /// <summary>
        /// The user scrolls the current page's first scroll view down by one screen; a list
        /// (CollectionView) is scrolled to its end, where it asks for more items.
        /// </summary>
        public void Scroll()
        {
            switch (_FirstScrollable(Screen.Chain().LastOrDefault()))
            {
                case ScrollView scroll:
                    ((IScrollViewController)scroll).SetScrolledPosition(scroll.ScrollX, scroll.ScrollY + FormsPlatform.ScreenSize.Height);
                    break;
                case ItemsView items:
                    var count = items.ItemsSource?.Cast<object>().Count() ?? 0;
                    items.SendScrolled(new ItemsViewScrolledEventArgs { VerticalDelta = FormsPlatform.ScreenSize.Height, FirstVisibleItemIndex = Math.Max(0, count - 1), LastVisibleItemIndex = Math.Max(0, count - 1) });
                    items.SendRemainingItemsThresholdReached();
                    break;
                default:
                    throw new ArgumentException("nothing to scroll");
            }
        }

        /// <summary>
        /// The user swipes the CollectionView or CarouselView on the line (an item, or a view in
        /// one) left, to its next item, or right, to the one before.
        /// </summary>
        public void Swipe(object target, string direction)
        {
            var element = target is Screen.ItemsRow row ? row.View : target as Element;
            while (element != null && !(element is ItemsView))
                element = element.Parent;
            if (!(element is ItemsView items) || (direction != "left" && direction != "right"))
                throw new ArgumentException("swipe N left|right: N on a list's item");
            var index = _screen.Position(items) + (direction == "left" ? 1 : -1);
            if (index >= 0 && index < (items.ItemsSource?.Cast<object>().Count() ?? 0))
                items.ScrollTo(index, position: ScrollToPosition.Center);
        }

        private static Element _FirstScrollable(Element element)
        {
            if (element == null || element is ScrollView || element is ItemsView)
                return element;
            if (element is VisualElement visual && !visual.IsVisible)
                return null;
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                var found = _FirstScrollable(child);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// The view on the line that takes a long press or a double tap.
        /// </summary>
        private static MR.Gestures.IGestureAwareElement _Gesture(object target)
        {
            return target as MR.Gestures.IGestureAwareElement ?? throw new ArgumentException("nothing to hold or double-tap there");
        }

        private object _Target(string[] parts)
        {
            if (parts.Length < 2 || !int.TryParse(parts[1], out var n) || _screen.Target(n) == null)
                throw new ArgumentException("no such line");
            return _screen.Target(n);
        }

        public void Tap(object target)
        {
            if (target is VisualElement visual && !visual.IsEnabled)
                throw new ArgumentException("disabled");
            switch (target)
            {
                case Button button:
                    button.SendClicked();
                    break;
                case ImageButton imageButton:
                    imageButton.SendClicked();
                    break;
                case Switch toggle:
                    toggle.IsToggled = !toggle.IsToggled;
                    break;
                case CheckBox check:
                    check.IsChecked = !check.IsChecked;
                    break;
                case RadioButton radio:
                    radio.IsChecked = true;
                    break;
                case ToolbarItem item:
                    ((IMenuItemController)item).Activate();
                    break;
                case FlyoutPage flyout:
                    flyout.IsPresented = !flyout.IsPresented;
                    break;
                case Screen.Tab tab:
                    if (tab.Parent is TabbedPage tabbed)
                        tabbed.CurrentPage = tab.Child;
                    else if (tab.Parent is CarouselPage carousel)
                        carousel.CurrentPage = (ContentPage)tab.Child;
                    break;
                case Screen.ListRow row:
                    if (row.Group >= 0)
                        row.List.NotifyRowTapped(row.Group, row.Index, row.Cell);
                    else
                        row.List.NotifyRowTapped(row.Index, row.Cell);
                    break;
                case Screen.ItemsRow row when row.View is SelectableItemsView selectable:
                    if (selectable.SelectionMode == SelectionMode.Multiple)
                    {
                        if (!selectable.SelectedItems.Remove(row.Item))
                            selectable.SelectedItems.Add(row.Item);
                    }
                    else
                        selectable.SelectedItem = row.Item;
                    break;
                case SearchBar search:
                    // The keyboard's search key.
                    ((ISearchBarController)search).OnSearchButtonPressed();
                    break;
                case Common.Models.Views.CustomEditor editor when editor.Send != null:
                    // The thread's editor: its send key, which the platform's renderer draws;
                    // it hands the text on and empties the editor.
                    var text = editor.Text;
                    editor.Text = string.Empty;
                    editor.Send(text);
                    break;
                case Span span:
                    foreach (var recognizer in span.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                        recognizer.SendTapped(null);
                    break;
                case View view when Screen.Tappable(view):
                    foreach (var recognizer in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                        recognizer.SendTapped(view);
                    (view as MR.Gestures.IGestureAwareElement)?.RaiseTapped();
                    break;
                default:
                    throw new ArgumentException("nothing to tap there");
            }
        }

        public void Type(object target, string text)
        {
            switch (target)
            {
                case Entry entry:
                    entry.Text = text;
                    break;
                case Editor editor:
                    editor.Text = text;
                    break;
                case SearchBar search:
                    search.Text = text;
                    break;
                case Picker picker:
                    var index = picker.Items.IndexOf(picker.Items.FirstOrDefault(i => string.Equals(i, text, StringComparison.OrdinalIgnoreCase)));
                    picker.SelectedIndex = index >= 0 ? index : int.Parse(text) - 1;
                    break;
                case DatePicker date:
                    date.Date = DateTime.Parse(text);
                    break;
                case TimePicker time:
                    time.Time = TimeSpan.Parse(text);
                    break;
                default:
                    throw new ArgumentException("nothing to type in there");
            }
        }

        /// <summary>
        /// Android's back button: the top modal page or MainPage handles it (a NavigationPage pops);
        /// a modal page that doesn't is popped.
        /// </summary>
        public void Back(TextWriter output)
        {
            var main = Application.Current.MainPage;
            if (main == null)
                return;
            if (main.Navigation.ModalStack.Count > 0)
            {
                if (!Screen.TopPage().SendBackButtonPressed())
                    _ = main.Navigation.PopModalAsync();
                return;
            }
            if (!main.SendBackButtonPressed())
                output.WriteLine("host: back not handled (on a phone the app would go to the background)");
        }

        /// <summary>
        /// The web view navigates to the address as when the user taps a link in it: the app's
        /// Navigating handlers run first and may cancel; then it loads (WebBrowser).
        /// </summary>
        public void Go(WebView web, string url)
        {
            WebBrowser.Attach(web);
            WebBrowser.Of(web).Go(url);
        }
    }
}
