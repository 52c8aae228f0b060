using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Common.DataModels;
using Xamarin.Forms;

namespace Common.Models
{
    /// <summary>
    /// In-memory store of the badge counts the server sends (one entry per BadgeType) and of the
    /// badge each tab page shows. Update merges new counts and raises BadgeUpdated with them.
    /// </summary>
    public class BadgeStorage
    {
        private static readonly Lazy<BadgeStorage> LazyInstance = new Lazy<BadgeStorage>(() => new BadgeStorage());

        public static BadgeStorage Instance => LazyInstance.Value;

        private readonly object _lock = new object();

        private readonly Dictionary<BadgeType, NotificationItem> _badges = new Dictionary<BadgeType, NotificationItem>();

        /// <summary>
        /// The badge shown on each page; pages that are gone drop out with their entry.
        /// </summary>
        private readonly ConditionalWeakTable<Page, PageBadge> _pageBadges = new ConditionalWeakTable<Page, PageBadge>();

        /// <summary>
        /// Pages whose badge follows one BadgeType on every Update.
        /// </summary>
        private readonly List<KeyValuePair<WeakReference<Page>, BadgeType>> _registered = new List<KeyValuePair<WeakReference<Page>, BadgeType>>();

        private BadgeStorage()
        {
        }

        /// <summary>
        /// Raised after Update with the entries of that update only.
        /// </summary>
        public event Action<Dictionary<BadgeType, NotificationItem>> BadgeUpdated;

        /// <summary>
        /// Calls handler with the owner on every BadgeUpdated while the owner lives: the owner is
        /// held weakly, and the subscription leaves the event at the first update after the owner
        /// is gone. The handler gets the owner as its argument, so it must not capture it.
        /// </summary>
        public void SubscribeWhileAlive<T>(T owner, Action<T, Dictionary<BadgeType, NotificationItem>> handler) where T : class
        {
            var reference = new WeakReference<T>(owner);
            Action<Dictionary<BadgeType, NotificationItem>> updated = null;
            updated = badges =>
            {
                if (!reference.TryGetTarget(out var target))
                {
                    BadgeUpdated -= updated;
                    return;
                }

                handler(target, badges);
            };
            BadgeUpdated += updated;
        }

        /// <summary>
        /// A snapshot of the stored counts.
        /// </summary>
        public IEnumerable<KeyValuePair<BadgeType, NotificationItem>> Badges
        {
            get
            {
                lock (_lock)
                {
                    return _badges.ToList();
                }
            }
        }

        /// <summary>
        /// Stores each entry under its type, replacing the earlier one; types not in the update keep
        /// their counts. Registered pages take their new badge, then BadgeUpdated is raised.
        /// </summary>
        public void Update(Dictionary<BadgeType, NotificationItem> badges)
        {
            if (badges == null)
                return;

            List<KeyValuePair<WeakReference<Page>, BadgeType>> registered;
            lock (_lock)
            {
                foreach (var badge in badges)
                {
                    _badges[badge.Key] = badge.Value;
                }

                _registered.RemoveAll(x => !x.Key.TryGetTarget(out _));
                registered = _registered.ToList();
            }

            foreach (var registration in registered)
            {
                if (!badges.TryGetValue(registration.Value, out var item) || !registration.Key.TryGetTarget(out var page))
                    continue;

                Set(page, item.Value?.ToString(), item.NotificationType == NotificationType.Red ? ColorPalette.Red.Background : ColorPalette.Grey.Background);
            }

            BadgeUpdated?.Invoke(badges);
        }

        /// <summary>
        /// The stored entry of a type; a type the server has not sent yet reads as a count of 0.
        /// </summary>
        public NotificationItem Value(BadgeType type)
        {
            lock (_lock)
            {
                if (_badges.TryGetValue(type, out var item) && item != null)
                    return item;
            }

            return new NotificationItem { Type = type, NotificationType = NotificationType.None, Value = 0, IntValue = 0 };
        }

        /// <summary>
        /// Shows text as the page's badge in the given colour (null: the default colour). Empty
        /// text or "0" removes the badge.
        /// </summary>
        public void Set(Page page, string text, Color? color)
        {
            if (page == null)
                return;

            lock (_lock)
            {
                _pageBadges.Remove(page);

                if (string.IsNullOrEmpty(text) || text == "0")
                    return;

                _pageBadges.Add(page, new PageBadge { Text = text, Color = color });
            }
        }

        /// <summary>
        /// Removes the page's badge.
        /// </summary>
        public void Reset(Page page)
        {
            Set(page, null, null);
        }

        /// <summary>
        /// The page's badge as a number; no badge, or text that is not a number, is 0.
        /// </summary>
        public int NumericValue(Page page)
        {
            if (page == null)
                return 0;

            lock (_lock)
            {
                return _pageBadges.TryGetValue(page, out var badge) && int.TryParse(badge.Text, out var value) ? value : 0;
            }
        }

        /// <summary>
        /// From now on the page's badge follows the count of the type (by default the online friends
        /// count), starting with the stored one.
        /// </summary>
        public void Register(Page page, BadgeType type = BadgeType.FriendshipOnline)
        {
            if (page == null)
                return;

            NotificationItem item;
            lock (_lock)
            {
                _registered.Add(new KeyValuePair<WeakReference<Page>, BadgeType>(new WeakReference<Page>(page), type));
                _badges.TryGetValue(type, out item);
            }

            if (item != null)
                Set(page, item.Value?.ToString(), item.NotificationType == NotificationType.Red ? ColorPalette.Red.Background : ColorPalette.Grey.Background);
        }

        private class PageBadge
        {
            public string Text { get; set; }

            public Color? Color { get; set; }
        }
    }
}
