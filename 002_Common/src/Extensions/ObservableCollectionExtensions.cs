/*
 * Changes ObservableCollection contents by queuing each change through
 * ExtendedMainThread.BeginInvokeOnMainThread, tagged with the calling method's name. Update
 * replaces one item in place; SafeClear empties the collection, item by item on iOS.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Common.Models;
using Xamarin.Forms;

namespace Common.Extensions
{
    public static class ObservableCollectionExtensions
    {
        public static void Update<T>(this ObservableCollection<T> collection, T item)
        {
            if (collection == null || item == null)
                return;

            // IndexOf uses the item's Equals, so the new item replaces the element equal to it.
            // The index is taken now, and the assignment runs later on the main thread.
            var index = collection.IndexOf(item);
            if (index >= 0 && index < collection.Count)
            {
                ExtendedMainThread.BeginInvokeOnMainThread(() =>
                {
                    collection[index] = item;
                }, nameof(ObservableCollectionExtensions.Update));
            }
        }

        public static void SafeClear<T>(this ObservableCollection<T> collection,  CollectionView view)
        {
            // On iOS the bound view is hidden and items are removed from the front one at a time
            // rather than with Clear. An exception caught here ends the method, but the finally
            // block still makes the view visible.
            if (Device.RuntimePlatform == Device.iOS)
            {
                try
                {
                    if (view is not null)
                        view.IsVisible = false;

                    ExtendedMainThread.BeginInvokeOnMainThread(() =>
                    {
                        while (collection.Any())
                        {
                            collection.RemoveAt(0);
                        }
                    }, nameof(ObservableCollectionExtensions.SafeClear));
                }
                catch
                {
                    return;
                }
                finally
                {
                    if (view is not null)
                        view.IsVisible = true;
                }
            }
            else
            {
                ExtendedMainThread.BeginInvokeOnMainThread(() =>
                {
                    collection.Clear();
                }, nameof(ObservableCollectionExtensions.SafeClear));
            }
        }
    }
}
