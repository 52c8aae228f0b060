/*
 * Builds an entry field with a suggestion list below it that fills from a location lookup as the
 * user types. Auth, Search and Choose each pick a lookup and an item type, then hand a handler to
 * _Template, which wires the entry's focus and text events and adds both controls to this layout.
 * Text changes wait 500 ms before the handler runs. The handler clears the list, shows a
 * preloader, awaits the lookup and replaces the preloader with tag buttons or a not-found label.
 * Tapping a button writes the choice into the entry and into _selected, so the text change that
 * follows does not reopen the list.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.DataModels;
using Common.Helpers;
using Common.Models.Locale;
using Common.Models.Service;
using Xamarin.Forms;

namespace Common.Models.Views
{
    public class LocationAutocompleteView : StackLayout
    {
        /// <summary>
        /// Shared by every TextChanged event of this instance. Each change swaps in a fresh source
        /// and cancels the old one, so only the most recent pending delay can finish.
        /// </summary>
        CancellationTokenSource throttleCts = new CancellationTokenSource();
        /// <summary>
        /// Maximum number of suggestion buttons that Search and Choose show. Auth adds a button for
        /// every result.
        /// </summary>
        private const int Limit = 4;
        private const int LayoutPadding = 0;
        /// <summary>
        /// Text last written into the entry by tapping a suggestion. The handlers return early
        /// while the entry still holds it, which keeps that programmatic text change from starting
        /// a new lookup.
        /// </summary>
        private string _selected;
        /// <summary>
        /// Incremented for each Search lookup. A lookup whose number no longer matches when it
        /// returns is discarded.
        /// </summary>
        private int _searchVersion;

        /**
         * Auth
         */
        public LocationAutocompleteView Auth(string text, Action<LocationAuthItem> tappedAction = null, Action<string> textChangedAction = null)
        {
            // The Auth lookup runs only on text changes, because callbackOnFocus keeps its default
            // of false.
            return _Template(text, async (callback) =>
            {
                await _TypeAuth(callback.Layout, callback.Entry, tappedAction);
            }, textChangedAction);
        }

        /**
         * Search
         */
        public LocationAutocompleteView Search(string text, Action<LocationSearchItem> changedAction = null, Action<string> textChangedAction = null)
        {
            // Passing true means that focusing an empty entry runs a search with empty text at
            // once, since _TypeSearch does not skip empty text.
            return _Template(text, async (callback) =>
            {
                await _TypeSearch(callback.Layout, callback.Entry, changedAction);
            }, textChangedAction, true);
        }

        /**
         * Choose
         */
        public LocationAutocompleteView Choose(string text, Action<LocationChooseItem> tappedAction = null, Action<string> textChangedAction = null)
        {
            return _Template(text, async (callback) =>
            {
                await _TypeChoose(callback.Layout, callback.Entry, tappedAction);
            }, textChangedAction, false);
        }

        /**
         * _Template
         */
        private LocationAutocompleteView _Template(string text, Action<LocationTemplateCallback> callback = null, Action<string> textChangedAction = null, bool callbackOnFocus = false)
        {
            Entry entry = new Entry()
            {
                Placeholder = Translation.T("Vietovė"),
                Style = StyleKit.ContentEntryStyle(),
                Text = text
            };

            FlexLayout content = new FlexLayout()
            {
                Direction = FlexDirection.Column,
                Wrap = FlexWrap.Wrap,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = LayoutPadding,
                Margin = new Thickness(0, 10, 0, 0),
                IsVisible = false
            };

            // Does something only when callbackOnFocus is true, which applies to Search. If the
            // entry already has text, focusing it does nothing, and the list waits for the next
            // edit.
            entry.Focused += (sender, e) =>
            {
                if (callbackOnFocus == false) return;
                if (string.IsNullOrEmpty(entry.Text) == false) return;
                textChangedAction?.Invoke(entry.Text);
                callback?.Invoke(new LocationTemplateCallback
                {
                    Layout = content,
                    Entry = entry
                });
            };

            entry.Unfocused += (sender, e) =>
            {
                // The list is cleared only 500 ms after focus leaves the entry, so the suggestion
                // buttons stay in place for that long.
                ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                {
                    await ExtendedTask.Delay(500);
                    if (content.Children.Any())
                        content.Children.Clear();
                    content.IsVisible = false;
                });
            };

            entry.TextChanged += (object sender, TextChangedEventArgs e) =>
            {
                // Cancelling the previous source ends its delay as cancelled, and
                // OnlyOnRanToCompletion then drops that continuation. For example, three
                // keystrokes 200 ms apart start three delays, but only the third reaches 500 ms,
                // so the handler runs once.
                Interlocked.Exchange(ref throttleCts, new CancellationTokenSource()).Cancel();
                // FromCurrentSynchronizationContext runs the continuation on the context of the
                // thread that raised TextChanged, so the layout changes below happen there.
                Task.Delay(TimeSpan.FromMilliseconds(500), throttleCts.Token)
                    .ContinueWith((a) =>
                    {
                        content.IsVisible = true;
                        textChangedAction?.Invoke(entry.Text);
                        callback?.Invoke(new LocationTemplateCallback
                        {
                            Layout = content,
                            Entry = entry
                        });
                    }, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
            };

            // Each call to _Template appends another entry and list to this layout.
            Children.Add(entry);
            Children.Add(content);

            Spacing = 0;
            HorizontalOptions = LayoutOptions.FillAndExpand;


            return this;
        }

        /**
         * _TypeAuth
         */
        private async Task _TypeAuth(FlexLayout content, Entry entry, Action<LocationAuthItem> action = null)
        {
            // The list is cleared before the empty-text check, so erasing the text also empties
            // the list.
            if (content.Children.Any())
                content.Children.Clear();

            if (string.IsNullOrEmpty(entry.Text))
                return;

            if (_selected == entry.Text)
                return;

            content.IsVisible = true;
            content.Children.Add(new PreloaderLayoutView());

            // The preloader stays as the only child until the lookup returns.
            var result = await AuthModel.Location(entry.Text);

            if (content.Children.Any())
                content.Children.Clear();

            if (result == null || result.Any() == false)
            {
                content.Children.Add(_NotFound());
                return;
            }

            foreach (var sub in result)
            {
                // The button shows name and region, but a tap writes only the name into the entry
                // and into _selected.
                var button = AppButton.Tag($"{sub.Name}, {sub.Region}", "travel", false, (s, a) =>
                {
                    ExtendedMainThread.BeginInvokeOnMainThread(() =>
                    {
                        // Setting entry.Text raises TextChanged. When the throttled handler then
                        // runs, it finds the text equal to _selected and returns without a lookup.
                        _selected = entry.Text = sub.Name;

                        if (content.Children.Any())
                            content.Children.Clear();

                        content.IsVisible = false;

                        action?.Invoke(sub);
                    });
                });

                content.Children.Add(button);
            }
        }

        /**
         * _TypeSearch
         */
        private async Task _TypeSearch(FlexLayout content, Entry entry, Action<LocationSearchItem> action = null)
        {
            // The text is read once, so the search and the final auto-selection use the same value
            // even if the entry changes during the await.
            var text = entry.Text;

            if (content.Children.Any())
                content.Children.Clear();

            // Unlike Auth and Choose, empty text is searched. Only non-empty text that matches the
            // last selection returns early.
            if (string.IsNullOrEmpty(text) == false)
                if (_selected == text)
                    return;

            content.IsVisible = true;
            content.Children.Add(new PreloaderLayoutView());

            // Example: typing "ab" starts version 1, then "abc" starts version 2. If the results
            // for version 1 arrive later, 1 != 2, so they are dropped and the preloader or results
            // of version 2 remain.
            var version = ++_searchVersion;
            var results = await LocationModel.Search(text);

            if (version != _searchVersion)
                return;

            if (content.Children.Any())
                content.Children.Clear();

            if (results == null || results.Any() == false)
            {
                content.Children.Add(_NotFound());
                return;
            }

            foreach (var sub in results.Take(Limit))
            {
                var button = AppButton.Tag(sub.Name, "travel", false, (s, a) =>
                {
                    ExtendedMainThread.BeginInvokeOnMainThread(() =>
                    {
                        // The entry receives Display, while the button shows Name.
                        _selected = entry.Text = sub.Display;

                        if (content.Children.Any())
                            content.Children.Clear();

                        content.IsVisible = false;

                        action?.Invoke(sub);
                    });
                });

                content.Children.Add(button);
            }

            // With non-empty text, the first result goes to the action right away, before any tap.
            // The empty-text search on focus only fills the list.
            if (string.IsNullOrEmpty(text) == false)
            {
                var first = results.FirstOrDefault();
                if (first != null)
                    action?.Invoke(first);
            }
        }

        /**
         * _TypeChoose
         */
        private async Task _TypeChoose(FlexLayout content, Entry entry, Action<LocationChooseItem> action = null)
        {
            if (content.Children.Any())
                content.Children.Clear();

            if (string.IsNullOrEmpty(entry.Text))
                return;

            if (_selected == entry.Text)
                return;

            content.IsVisible = true;
            content.Children.Add(new PreloaderLayoutView());

            var results = await LocationModel.Choose(entry.Text);

            if (content.Children.Any())
                content.Children.Clear();

            if (results == null || results.Any() == false)
            {
                content.Children.Add(_NotFound());
                return;
            }

            foreach (var sub in results.Take(Limit))
            {
                // The button shows city, region and country, but a tap writes only City into the
                // entry and into _selected.
                var button = AppButton.Tag($"{sub.City}, {sub.Region}, {sub.Country}", "travel", false, (s, a) =>
                {
                    ExtendedMainThread.BeginInvokeOnMainThread(() =>
                    {
                        _selected = entry.Text = sub.City;

                        if (content.Children.Any())
                            content.Children.Clear();

                        content.IsVisible = false;

                        action?.Invoke(sub);
                    });
                });

                content.Children.Add(button);
            }

            // Same auto-selection as in Search: with text present, the first result is passed to
            // the action without a tap.
            if (string.IsNullOrEmpty(entry.Text) == false)
            {
                var first = results.FirstOrDefault();
                if (first != null)
                    action?.Invoke(first);
            }
        }

        /**
         * _NotFound
         */
        private static Label _NotFound()
        {
            // Shared by all three lookups when the result is null or has no items.
            return new Label
            {
                Text = Translation.T("Vietovė nerasta."),
                Style = StyleKit.ContentLabelStyle()
            };
        }

        /// <summary>
        /// Pairs the entry with its suggestion list for the handler passed to _Template.
        /// </summary>
        private class LocationTemplateCallback
        {
            public FlexLayout Layout { get; set; }
            public Entry Entry { get; set; }
        }
    }
}
