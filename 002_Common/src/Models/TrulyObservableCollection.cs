/*
 * Extends ObservableCollection so that a PropertyChanged event from an item is raised again as a
 * Replace CollectionChanged at that item's index. The constructor subscribes the collection to its
 * own CollectionChanged event, which hooks items as they are added and unhooks them as they are
 * removed. ClearItems is overridden because a Reset event carries no OldItems, so it copies the
 * items first and unhooks them after clearing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Common.Models
{
    public sealed class TrulyObservableCollection<T> : ObservableCollection<T>
    {
        public TrulyObservableCollection()
            : base()
        {
            CollectionChanged += FullObservableCollectionCollectionChanged;
        }

        public TrulyObservableCollection(IEnumerable<T> list) : this()
        {
            this.AddRange(list);
        }

        /// <summary>
        /// Adds items one at a time, so each item raises its own Add event and gets hooked.
        /// </summary>
        public void AddRange(IEnumerable<T> list)
        {
            foreach (var item in list)
                this.Add(item);
        }

        protected override void ClearItems()
        {
            // The copy is needed because base.ClearItems empties the collection and raises Reset
            // without listing the removed items.
            var removed = new List<T>(this);
            base.ClearItems();
            foreach (var item in removed)
            {
                var notifier = item as INotifyPropertyChanged;
                if (notifier != null)
                    notifier.PropertyChanged -= ItemPropertyChanged;
            }
        }
        /// <summary>
        /// The Replace events raised by ItemPropertyChanged list the same item as both new and old.
        /// The handler then adds a subscription and removes one, so the item stays hooked exactly
        /// once.
        /// </summary>
        private void FullObservableCollectionCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (Object item in e.NewItems)
                {
                    var notifier = item as INotifyPropertyChanged;
                    if (notifier != null)
                        notifier.PropertyChanged += ItemPropertyChanged;
                }
            }
            if (e.OldItems != null)
            {
                foreach (Object item in e.OldItems)
                {
                    var notifier = item as INotifyPropertyChanged;
                    if (notifier != null)
                        notifier.PropertyChanged -= ItemPropertyChanged;
                }
            }
        }
        private void ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            T item;
            // Senders that are not T are ignored.
            if (sender is T)
            {
                item = (T)sender;
            }
            else
            {
                return;
            }
            // IndexOf returns the first equal element, so with duplicate items the event reports
            // the earliest position. An item that is no longer present raises nothing.
            var pos = this.IndexOf(item);
            if (pos < 0)
            {
                return;
            }
            var args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, item, item, pos);
            this.OnCollectionChanged(args);
        }
    }
}
