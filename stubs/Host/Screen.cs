// Stands in for the phone's display: the page on screen (MainPage, through navigation, tabs and
// the modal stack) as numbered text lines. "*" marks what a tap acts on, ">" what takes text
// (`type`), "@" a web view (`go`).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Host.Platform;
using Xamarin.Forms;

namespace Host
{
    /// <summary>
    /// Print writes the pages on screen as numbered text lines. It starts from the last modal page,
    /// or MainPage, and goes down through flyout, navigation and tab containers by way of Chain.
    /// Behind each line it keeps the element, or a ListRow, ItemsRow or Tab wrapper, in _targets,
    /// so Target(n) turns a line number from the last Print into what a command acts on. _Walk
    /// recurses through logical children and skips invisible ones. It gives each control its own
    /// line, and a container gets a line only when Tappable. _List and _Items indent list rows and
    /// collection items under their list. The first Print of an ItemsView hooks _ScrollTo to its
    /// ScrollToRequested, and from then on Position reports the index it was scrolled to.
    /// </summary>
    public sealed class Screen
    {
        private readonly List<object> _targets = new List<object>();
        private readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> _itemViews =
            new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();
        private readonly ConditionalWeakTable<ItemsView, StrongBox<int>> _positions =
            new ConditionalWeakTable<ItemsView, StrongBox<int>>();
        private TextWriter _out;
        private int _indent;

        /// <summary>A row of a ListView.</summary>
        public sealed class ListRow
        {
            public ListView List;
            public int Group;
            public int Index;
            public Cell Cell;
        }

        /// <summary>An item of a CollectionView or CarouselView.</summary>
        public sealed class ItemsRow
        {
            public ItemsView View;
            public object Item;
        }

        /// <summary>A tab of a TabbedPage or CarouselPage.</summary>
        public sealed class Tab
        {
            public Page Parent;
            public Page Child;
        }

        /// <summary>The element behind line N of the last print, or null.</summary>
        public object Target(int n) => n >= 1 && n <= _targets.Count ? _targets[n - 1] : null;

        /// <summary>The index of the item a CollectionView or CarouselView was last scrolled to.</summary>
        public int Position(ItemsView view) => _positions.TryGetValue(view, out var position) ? position.Value : 0;

        /// <summary>The page on top: the last modal page, or MainPage.</summary>
        public static Page TopPage()
        {
            var main = Application.Current?.MainPage;
            if (main == null)
                return null;
            var modals = main.Navigation.ModalStack;
            return modals.Count > 0 ? modals[modals.Count - 1] : main;
        }

        /// <summary>The pages on screen, from the top page down to the innermost current page.</summary>
        public static List<Page> Chain()
        {
            var chain = new List<Page>();
            for (var page = TopPage(); page != null && !chain.Contains(page); page = _Inner(page))
                chain.Add(page);
            return chain;
        }

        private static Page _Inner(Page page)
        {
            switch (page)
            {
                case FlyoutPage flyout: return flyout.IsPresented ? flyout.Flyout : flyout.Detail;
                case IPageContainer<Page> container: return container.CurrentPage;
                default: return null;
            }
        }

        public static string Quote(string text) =>
            text == null ? "\"\"" : "\"" + text.Replace("\r", "").Replace("\n", "\\n") + "\"";

        public void Print(TextWriter output, Dialogs dialogs)
        {
            _out = output;
            _targets.Clear();
            _indent = 0;
            output.WriteLine("----");
            foreach (var line in dialogs.Lines())
                output.WriteLine(line);

            var chain = Chain();
            if (chain.Count == 0)
                output.WriteLine("(no page)");
            foreach (var page in chain)
            {
                output.WriteLine($"== {page.GetType().Name}" + (string.IsNullOrEmpty(page.Title) ? "" : " " + Quote(page.Title)));
                // The navigation bar's title view where it takes taps (a thread's: the other member).
                if (page.Parent is NavigationPage && NavigationPage.GetHasNavigationBar(page) && NavigationPage.GetTitleView(page) is View titleView && Tappable(titleView))
                    _Walk(titleView);
                foreach (var item in page.ToolbarItems)
                    _Add($"toolbar {Quote(item.Text)}", '*', item);
                if (page is FlyoutPage flyout)
                    _Add(flyout.IsPresented ? "menu (open)" : "menu", '*', flyout);
                if (page is IPageContainer<Page> container && !(page is NavigationPage))
                    foreach (var child in ((IElementController)page).LogicalChildren.OfType<Page>())
                        _Add($"tab {Quote(child.Title)}" + (child == container.CurrentPage ? " (current)" : "") + _Badge(child), '*', new Tab { Parent = page, Child = child });
                if (page is ContentPage content && content.Content != null)
                    _Walk(content.Content);
            }
            output.WriteLine("----");
            output.Flush();
        }

        private void _Add(string text, char mark, object target)
        {
            _targets.Add(target);
            _out.WriteLine($"{_targets.Count,3}{mark} {new string(' ', _indent * 2)}{text}");
        }

        /// <summary>The tab page's badge (the app's BadgeStorage) as " (N)", or nothing.</summary>
        private static string _Badge(Page page)
        {
            var badge = Common.Models.BadgeStorage.Instance.NumericValue(page);
            return badge > 0 ? $" ({badge})" : "";
        }

        private static string _Source(ImageSource source)
        {
            switch (source)
            {
                case null: return "(none)";
                case UriImageSource uri: return uri.Uri?.ToString();
                case FileImageSource file: return file.File;
                case FontImageSource font: return "font " + Quote(font.Glyph);
                default: return source.GetType().Name;
            }
        }

        /// <summary>
        /// A view with a tap gesture recognizer, or with MR.Gestures' gesture events.
        /// </summary>
        public static bool Tappable(Element element) =>
            element is MR.Gestures.IGestureAwareElement ||
            element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

        private static string _Texts(Element element)
        {
            var texts = new List<string>();
            void Collect(Element e)
            {
                if (e is VisualElement v && !v.IsVisible)
                    return;
                if (e is Label l)
                    texts.Add(_LabelText(l));
                else if (e is Button b)
                    texts.Add(b.Text);
                foreach (var child in ((IElementController)e).LogicalChildren)
                    Collect(child);
            }
            Collect(element);
            return string.Join(" ", texts.Where(t => !string.IsNullOrEmpty(t)));
        }

        private static string _LabelText(Label label) =>
            label.Text ?? (label.FormattedText == null ? null : string.Concat(label.FormattedText.Spans.Select(s => s.Text)));

        private void _Walk(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            // On screen, as when a renderer is made for it.
            if (element is VisualElement shown)
                shown.IsPlatformEnabled = true;
            var tap = Tappable(element) ? '*' : ' ';
            var disabled = element is VisualElement v && !v.IsEnabled ? " (disabled)" : "";
            switch (element)
            {
                case Label label:
                    _Add($"label {Quote(_LabelText(label))}", tap, label);
                    // A span with a tap recognizer (a link in the text) is a line of its own.
                    _indent++;
                    foreach (var span in label.FormattedText?.Spans.Where(x => x.GestureRecognizers.OfType<TapGestureRecognizer>().Any()) ?? Enumerable.Empty<Span>())
                        _Add($"span {Quote(span.Text)}", '*', span);
                    _indent--;
                    return;
                case Button button:
                    _Add($"button {Quote(button.Text)}" + (button.ImageSource != null ? " image " + _Source(button.ImageSource) : "") + disabled, '*', button);
                    return;
                case ImageButton imageButton:
                    _Add($"image-button {_Source(imageButton.Source)}{disabled}", '*', imageButton);
                    return;
                case Entry entry:
                    _Add($"entry {Quote(entry.Placeholder)} = {Quote(entry.Text)}{disabled}", '>', entry);
                    return;
                case Editor editor:
                    _Add($"editor {Quote(editor.Placeholder)} = {Quote(editor.Text)}{disabled}", '>', editor);
                    return;
                case SearchBar search:
                    _Add($"search {Quote(search.Placeholder)} = {Quote(search.Text)}{disabled}", '>', search);
                    return;
                case Switch toggle:
                    _Add($"switch {(toggle.IsToggled ? "on" : "off")}{disabled}", '*', toggle);
                    return;
                case CheckBox check:
                    _Add($"checkbox {(check.IsChecked ? "on" : "off")}{disabled}", '*', check);
                    return;
                case RadioButton radio:
                    _Add($"radio {Quote(radio.Content?.ToString())} {(radio.IsChecked ? "on" : "off")}{disabled}", '*', radio);
                    return;
                case Picker picker:
                    _Add($"picker {Quote(picker.Title)} = {Quote(picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : null)} of [{string.Join(", ", picker.Items.Select(Quote))}]{disabled}", '>', picker);
                    return;
                case DatePicker date:
                    _Add($"date {date.Date:yyyy-MM-dd}{disabled}", '>', date);
                    return;
                case TimePicker time:
                    _Add($"time {time.Time}{disabled}", '>', time);
                    return;
                case Image image:
                    _Add($"image {_Source(image.Source)}", tap, image);
                    return;
                case WebView web:
                    var title = WebBrowser.Of(web)?.Title;
                    _Add($"webview {(web.Source is UrlWebViewSource url ? url.Url : web.Source is HtmlWebViewSource ? "(html)" : "(none)")}" + (title == null ? "" : " title " + Quote(title)), '@', web);
                    return;
                case ActivityIndicator busy:
                    if (busy.IsRunning)
                        _Add("busy", ' ', busy);
                    return;
                case ListView list:
                    _List(list);
                    return;
                case ItemsView items:
                    _Items(items);
                    return;
            }

            // A container: a line of its own only when it takes taps.
            var indented = false;
            if (tap == '*')
            {
                _Add($"{element.GetType().Name} {Quote(_Texts(element))}", tap, element);
                _indent++;
                indented = true;
            }
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                _Walk(child);
            if (indented)
                _indent--;
        }

        private void _List(ListView list)
        {
            if (list.Header is View header)
                _Walk(header);
            ITemplatedItemsList<Cell> items = list.TemplatedItems;
            if (list.IsGroupingEnabled)
            {
                for (var g = 0; g < items.Count; g++)
                {
                    var group = items.GetGroup(g);
                    _Cell(group.HeaderContent, ' ', null);
                    _indent++;
                    for (var i = 0; i < group.Count; i++)
                        _Cell(group[i], '*', new ListRow { List = list, Group = g, Index = i, Cell = group[i] });
                    _indent--;
                }
            }
            else
            {
                for (var i = 0; i < items.Count; i++)
                    _Cell(items[i], '*', new ListRow { List = list, Group = -1, Index = i, Cell = items[i] });
            }
            if (list.Footer is View footer)
                _Walk(footer);
        }

        private void _Cell(Cell cell, char mark, object target)
        {
            switch (cell)
            {
                case TextCell text:
                    _Add($"item {Quote(text.Text)}" + (string.IsNullOrEmpty(text.Detail) ? "" : " " + Quote(text.Detail)), mark, target ?? cell);
                    break;
                case SwitchCell toggle:
                    _Add($"item {Quote(toggle.Text)} {(toggle.On ? "on" : "off")}", mark, target ?? cell);
                    break;
                case EntryCell entry:
                    _Add($"item {Quote(entry.Label)} = {Quote(entry.Text)}", mark, target ?? cell);
                    break;
                case ViewCell view:
                    _Add("item", mark, target ?? cell);
                    _indent++;
                    if (view.View != null)
                        _Walk(view.View);
                    _indent--;
                    break;
                default:
                    _Add($"item {cell.GetType().Name}", mark, target ?? cell);
                    break;
            }
        }

        private void _Items(ItemsView itemsView)
        {
            // On screen: its renderer carries out the app's ScrollTo.
            if (!_positions.TryGetValue(itemsView, out _))
            {
                _positions.Add(itemsView, new StrongBox<int>());
                itemsView.ScrollToRequested += _ScrollTo;
            }
            if (itemsView is StructuredItemsView structured && structured.Header is View header)
                _Walk(header);
            var selectable = itemsView is SelectableItemsView s && s.SelectionMode != SelectionMode.None;
            var grouped = itemsView is GroupableItemsView g && g.IsGrouped;
            var entries = itemsView.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            // No items: the list shows its empty view.
            if (entries.Count == 0 && itemsView.EmptyView is View empty)
                _Walk(empty);
            else if (entries.Count == 0 && itemsView.EmptyView is string emptyText)
                _Add($"label {Quote(emptyText)}", ' ', itemsView);
            foreach (var entry in entries)
            {
                if (!grouped)
                {
                    _Item(itemsView, entry, selectable);
                    continue;
                }
                // A group: its header (GroupHeaderTemplate), then its items.
                _Walk(_ItemView(itemsView, entry, ((GroupableItemsView)itemsView).GroupHeaderTemplate));
                foreach (var item in ((System.Collections.IEnumerable)entry).Cast<object>())
                    _Item(itemsView, item, selectable);
            }
            if (itemsView is StructuredItemsView structuredFooter && structuredFooter.Footer is View footer)
                _Walk(footer);
        }

        /// <summary>
        /// Scrolls to the item (by its index or itself), as the renderer does: a CarouselView's
        /// position and current item follow, then Scrolled is raised with the item in the centre.
        /// </summary>
        private void _ScrollTo(object sender, ScrollToRequestEventArgs e)
        {
            var view = (ItemsView)sender;
            var items = view.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            var index = e.Mode == ScrollToMode.Position ? e.Index : items.IndexOf(e.Item);
            if (index < 0 || index >= items.Count)
                return;
            _positions.GetOrCreateValue(view).Value = index;
            if (view is CarouselView carousel)
            {
                carousel.SetValueFromRenderer(CarouselView.PositionProperty, index);
                carousel.SetValueFromRenderer(CarouselView.CurrentItemProperty, items[index]);
            }
            // Unlike a CollectionView on an Android screen, where several items usually show at
            // once, this stub reports the same scrolled-to index as the first, centre and last
            // visible item. It also ignores the request's IsAnimated and ScrollToPosition, which
            // the platform renderer honours.
            view.SendScrolled(new ItemsViewScrolledEventArgs { FirstVisibleItemIndex = index, CenterItemIndex = index, LastVisibleItemIndex = index });
        }

        private void _Item(ItemsView itemsView, object item, bool selectable)
        {
            var selected = itemsView is SelectableItemsView sv &&
                           (Equals(sv.SelectedItem, item) || (sv.SelectedItems?.Contains(item) ?? false));
            _Add("item" + (selected ? " (selected)" : ""), selectable ? '*' : ' ', new ItemsRow { View = itemsView, Item = item });
            _indent++;
            _Walk(_ItemView(itemsView, item));
            _indent--;
        }

        /// <summary>
        /// The item's view from the ItemTemplate, made once for each item as a renderer would.
        /// </summary>
        private View _ItemView(ItemsView itemsView, object item, DataTemplate template = null)
        {
            var views = _itemViews.GetOrCreateValue(itemsView);
            var key = item ?? itemsView;
            if (views.TryGetValue(key, out var view))
                return view;
            template ??= itemsView.ItemTemplate;
            if (template is DataTemplateSelector selector)
                template = selector.SelectTemplate(item, itemsView);
            view = template?.CreateContent() as View ?? new Label { Text = item?.ToString() };
            view.BindingContext = item;
            view.Parent = itemsView;
            views[key] = view;
            return view;
        }
    }
}
