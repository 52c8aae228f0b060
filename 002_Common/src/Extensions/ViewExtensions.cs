/*
 * Finds the first view of type T in a view tree. The search is depth first in the given order,
 * descends only into Layout<View> children and ContentView content, and returns null when nothing
 * matches.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Common.Extensions
{
    public static class ViewExtensions
    {
        public static T FindRecursive<T>(this IEnumerable<View> views) where T : View
        {
            foreach (var view in views)
            {
                // Uses is, so a subclass of T also matches, and a matching container is returned
                // before its own children are searched.
                if (view is T result)
                    return result;

                if (view is Layout<View> layout && layout.Children.Any())
                {
                    var foundView = FindRecursive<T>(layout.Children);
                    if (foundView is not null)
                        return foundView;
                }

                if (view is ContentView contentView && contentView.Content is not null)
                {
                    var foundView = FindRecursive<T>(new List<View> { contentView.Content });
                    if (foundView is not null)
                        return foundView;
                }
            }

            return default(T);
        }
    }
}
